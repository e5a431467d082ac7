/*
 * Starts a jump wind-up: OnStart fires the IsLoadingJump trigger and calls JumpImpulseCoroutined,
 * physics keeps horizontal acceleration running, and OnUpdate is empty, so leaving this state is
 * left to other code.
 */
using AlriVia.Scripts.Core;
using FSM;
using UnityEngine;

namespace Player
{
public class LoadJumpCharacterState : State
{
    Player _Owner;
    
    public LoadJumpCharacterState(Player player)
    {
        _Owner = player;
    }
    public override void OnEnd()
    {
        
    }

    public override void OnFixedUpdate()
    {
        _Owner.HorizontalAcceleration();
    }

    public override void OnStart()
    {
        _Owner.SetTrigger("IsLoadingJump");
        _Owner.JumpImpulseCoroutined();
    }

    public override void OnUpdate()
    {
        
    }
}
}
