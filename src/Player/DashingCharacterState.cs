/*
 * Performs the dash. OnStart fires the dash animation, applies dash acceleration, impulse and wind
 * effect, plays the dash sound, saves the current gravity scale and sets gravity to zero. Each
 * physics step zeroes vertical velocity so the dash stays level. After _dashTime seconds, OnUpdate
 * picks Idle, Walking or Falling. OnEnd restores gravity, zeroes the dash speed and starts the
 * dash cooldown.
 */
using AlriVia.Scripts.Core;
using FSM;
using UnityEngine;

namespace Player
{
public class DashingCharacterState : State
{
    Player _Owner;
    /// <summary>
    /// _dashTime is fixed at construction; _currentTime restarts from zero on each OnStart.
    /// </summary>
    float _dashTime, _currentTime;

    /// <summary>
    /// Saved in OnStart and written back in OnEnd. OnStart must run first, or OnEnd writes the
    /// default 0 to the Rigidbody.
    /// </summary>
    float _gravityScale;
    public DashingCharacterState(Player owner, float dashTime)
    {
        _Owner = owner;
        _dashTime = dashTime;
    }

    public override void OnEnd()
    {
        _Owner.PlayerFlagsSettings.IsDashing = false;
        _Owner.CurrentDashingSpeed = 0;
        _Owner.CoolDownDash();
        _Owner.Rigidbody.gravityScale = _gravityScale;
        _Owner.PlayerFlagsSettings.DecelerateAir = false;
    }

    public override void OnFixedUpdate()
    {
       // Only the vertical component is cleared, keeping the horizontal speed the dash set up on
       // start.
       _Owner.Rigidbody.linearVelocity = new Vector2(_Owner.Rigidbody.linearVelocity.x, 0);
    }

    public override void OnStart()
    {
        _Owner.PlayerFlagsSettings.IsDashing = true;
        _Owner.SetTrigger("IsDashing");
        _Owner.DashHorizontalAcceleration();
        _Owner.GenerateImpulse();
        _Owner.WindEffect();
        _currentTime = 0;
        _gravityScale = _Owner.Rigidbody.gravityScale;
        _Owner.Rigidbody.gravityScale = 0;
        _Owner.PlaySoundEffect(_Owner.PlayerSFXSettings.DashSound);
    }

    public override void OnUpdate()
    {
       _currentTime += Time.deltaTime;

        // On the ground with vertical or diagonal input no branch below matches, so the dash ends in
        // Idle, which picks the next state from there.
        if(_currentTime >= _dashTime)
        {
            if(_Owner.Direction == Vector2.zero)
            {
                _Owner.DirectionInterruptedOnDash = false;
                _Owner.StateMachine.SetState(ECharacterState.Idle);
                return;
            }
            else if (_Owner.Direction.x != 0 && _Owner.Direction.y == 0)
            {
                _Owner.StateMachine.SetState(ECharacterState.Walking);            
                return;
            }
            else if(!_Owner.GroundCheck())
            {
                _Owner.StateMachine.SetState(FSM.ECharacterState.Falling);
                return;
            }

            _Owner.StateMachine.SetState(ECharacterState.Idle);
        }
    }
}
}
