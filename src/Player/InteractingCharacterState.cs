/*
 * Freezes the player during an interaction: OnStart sets Interacting and stops the player, and
 * OnUpdate returns to Idle once other code clears the flag.
 */
using AlriVia.Scripts.Core;
using FSM;
using UnityEngine;

namespace Player
{
public class InteractingCharacterState : State
{
    Player _Owner;
    public InteractingCharacterState(Player owner)
    {
        _Owner = owner;
    }
    public override void OnEnd()
    {
       
    }

    public override void OnFixedUpdate()
    {
       
    }

    public override void OnStart()
    {
        _Owner.PlayerFlagsSettings.Interacting = true;
        _Owner.Stop();
    }

    public override void OnUpdate()
    {
        if(!_Owner.PlayerFlagsSettings.Interacting)
        {
            _Owner.StateMachine.SetState(ECharacterState.Idle);
        }
    }
}
}
