/*
 * Pushes the player away on a hit. OnStart fires the Knockback trigger and adds a single impulse
 * of KnockbackDirection times KnockbackPower. No per-step physics is applied afterwards, so the
 * Rigidbody2D carries the push on its own. After KnockbackDuration seconds, OnUpdate picks Idle,
 * Walking or Falling, with Idle as the fallback.
 */
using AlriVia.Scripts.Core;
using FSM;
using UnityEngine;

namespace Player
{
public class KnockbackPlayerState : State
{
    public Player _owner {get; }
    public float KnockbackDuration {get;}
    public float KnockbackPower {get;}
    private float _timepassed;
    public KnockbackPlayerState(Player player, float knockbackDuration, float knockbackPower)
    {
        _owner = player;
        KnockbackDuration = knockbackDuration;
        KnockbackPower = knockbackPower;
    }
    public override void OnEnd()
    {
        
    }

    public override void OnFixedUpdate()
    {
       
    }

    public override void OnStart()
    {
        _owner.SetTrigger("Knockback");
        _timepassed = 0;
        // Direction (1, 0.5) with power 10 adds an impulse of (10, 5) in one step.
        _owner.Rigidbody.AddForce(_owner.KnockbackDirection * KnockbackPower, ForceMode2D.Impulse);
    }

    public override void OnUpdate()
    {
       _timepassed += Time.deltaTime;
       
       if(_timepassed >= KnockbackDuration)   
       {
            if(_owner.Direction == Vector2.zero)
            {
                _owner.DirectionInterruptedOnDash = false;
                _owner.StateMachine.SetState(ECharacterState.Idle);
                return;
            }
            else if (_owner.Velocity.x != 0 && _owner.Velocity.y == 0)
            {
                _owner.StateMachine.SetState(ECharacterState.Walking);            
                return;
            }
            else if(!_owner.GroundCheck() || _owner.Velocity.y < 0)
            {
                _owner.StateMachine.SetState(FSM.ECharacterState.Falling);
                return;
            }
            // Grounded with input held but no horizontal speed: Idle picks the next state.
            _owner.StateMachine.SetState(ECharacterState.Idle);
       }
    }
}
}
