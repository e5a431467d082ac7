/*
 * Holds two player states. Dying fires the death animation, sets IsDying and stops the player,
 * then returns to Idle only when IsDying is cleared elsewhere. Idle decelerates horizontally each
 * physics step and restores the jump on entry. It leaves for walking, jumping, falling or a bubble
 * attack based on input, velocity, ground contact and attack requests. After ten seconds without
 * leaving, it switches on the SecretIdle animation.
 */
using AlriVia.Scripts.Core;
using FSM;
using UnityEngine;

namespace Player
{
public class DyingPlayerState : State
{
    Player _Owner;
    float _timePassed;
    public DyingPlayerState(Player owner)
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
        _Owner.SetTrigger("IsDying");
        _Owner.IsDying = true;
        _Owner.Stop();
        _timePassed = 0;
    }

    public override void OnUpdate()
    {
        // This state never clears IsDying itself, so it holds until other code does.
        if(!_Owner.IsDying)
        {
            _Owner.StateMachine.SetState(ECharacterState.Idle);
        }
    }
}

public class IdleCharacterState : State
{
    Player _Owner;
    float _secretIdleTimer = 0f;
    /// <summary>
    /// Seconds of continuous idling before the SecretIdle bool is set.
    /// </summary>
    float _secretIdleStartTime = 10f;

    public IdleCharacterState(Player owner) { _Owner = owner; }
    public override void OnEnd()
    {
        _Owner.SetBool("SecretIdle", false);
        _secretIdleTimer = 0;

        _Owner.PlayerFlagsSettings.DecelerateAir = false;
        _Owner.PlayerFlagsSettings.WasJumping = false;

    }

    public override void OnFixedUpdate()
    {
        _Owner.HorizontalDeceleration();

    }

    public override void OnStart()
    {
        _secretIdleTimer = 0;
        _Owner.SetTrigger("IsIdle");
        _Owner.PlayerFlagsSettings.JumpAvailable = true;
    }

    public override void OnUpdate()
    {
        _secretIdleTimer += Time.deltaTime;

        if (_Owner.Direction.x > 0 || _Owner.Direction.x < 0)
        {
            _Owner.StateMachine.SetState(ECharacterState.Walking);
            return;
        }
        else if (_Owner.Velocity.y > 0.01f)
        {
            _Owner.StateMachine.SetState(ECharacterState.Jumping);
            return;
        }
        else if (_Owner.Velocity.y < -0.1f)
        {
            _Owner.StateMachine.SetState(ECharacterState.Falling);
            return;
        }
        else if(!_Owner.GroundCheck())
        {
            _Owner.StateMachine.SetState(ECharacterState.Falling);
            return;
        }
        else if (_Owner.PlayerFlagsSettings.AttackSimpleRequest)
        {
            _Owner.StateMachine.SetState(ECharacterState.BubbleAttack);
            return;
        }
        else if(_Owner.PlayerFlagsSettings.AttackSpecialRequest)
        {
            _Owner.StateMachine.SetState(ECharacterState.BubbleSpecial);
            return;
        }

        // Once the threshold is reached the bool is set again every frame, since the timer keeps
        // growing until OnEnd clears both.
        if(_secretIdleStartTime <= _secretIdleTimer)
        {
            _Owner.SetBool("SecretIdle", true);
            return;
        }    
    }  
}
}
