/*
 * Handles falling. OnStart sets the falling and air-deceleration flags, keeps a jump available and
 * picks a coyote window based on whether the fall followed a jump. OnUpdate goes to Landing on
 * ground contact. While airborne it counts the window down and removes the jump once the window
 * expires. It switches to a bubble attack when one is requested.
 */
using AlriVia.Scripts.Core;
using FSM;
using UnityEngine;

namespace Player
{
public class FallingCharacterState : State
{
    Player _Owner;
    float _coyoteTimeFalling;
    float _coyoteTimeDoubleJump;
    float _timePassed;
    float _coyote;
    public FallingCharacterState(Player owner, float coyoteTime, float coyoteTimeDoubleJump) 
    { 
        _Owner = owner;
        _coyoteTimeFalling = coyoteTime;
         _coyoteTimeDoubleJump = coyoteTimeDoubleJump;

    }
    public override void OnEnd()
    {
        _Owner.PlayerFlagsSettings.IsFalling = false;
        _Owner.PlayerFlagsSettings.DecelerateAir = false;
    }

    public override void OnFixedUpdate()
    {
        // With no horizontal input the player slows in the air; any input keeps accelerating
        // instead.
        if(_Owner.Direction.x == 0)
        {
            _Owner.HorizontalDeceleration();
            return;
        }
        _Owner.HorizontalAcceleration();
    }

    public override void OnStart()
    {
        _Owner.SetTrigger("IsFalling");
        _Owner.PlayerFlagsSettings.Landed = false;
        _Owner.PlayerFlagsSettings.IsFalling = true;
        _Owner.PlayerFlagsSettings.DecelerateAir = true; 
        _Owner.PlayerFlagsSettings.JumpAvailable = true;
        _timePassed = 0;
        // WasJumping picks the window: walking off a ledge uses coyoteTime, while a fall after a
        // jump uses coyoteTimeDoubleJump.
        _coyote = _Owner.PlayerFlagsSettings.WasJumping ? _coyoteTimeDoubleJump : _coyoteTimeFalling;
    }

    public override void OnUpdate()
    {
        if(_Owner.GroundCheck())
        {
            _Owner.StateMachine.SetState(ECharacterState.Landing);
            return; 
        } 
        else if(_Owner.PlayerFlagsSettings.JumpAvailable)
        {
            // The timer only advances while a jump is still available. Once it reaches _coyote,
            // the jump is gone for the rest of this fall.
            _timePassed += Time.deltaTime;

            if(_timePassed >= _coyote)
            {
                _Owner.PlayerFlagsSettings.JumpAvailable = false;
            }
        }

        if(_Owner.PlayerFlagsSettings.AttackSimpleRequest) 
        {
            _Owner.StateMachine.SetState(ECharacterState.BubbleAttack); 
            return;
        }
        else if(_Owner.PlayerFlagsSettings.AttackSpecialRequest)
        {
            _Owner.StateMachine.SetState(ECharacterState.BubbleSpecial); 
            return;
        }

    }
}
}
