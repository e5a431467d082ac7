/*
 * Plays the landing. OnStart spawns the land effect, plays a random landing sound and fires the
 * IsLanding trigger. OnUpdate waits until the Landed flag is set elsewhere, then restores the jump
 * and picks the next state. OnEnd clears Landed and the jump flags, so the next jump starts from a
 * clean state.
 */
using FSM;
using UnityEngine;

namespace Player
{
public class LandedCharacterState : State
{
    Player _Owner;
    public LandedCharacterState(Player owner) { _Owner = owner; }
    public override void OnEnd()
    {
        _Owner.PlayerFlagsSettings.Landed = false;
        _Owner.PlayerFlagsSettings.IsDoubleJumping = false;
        _Owner.PlayerFlagsSettings.IsJumping = false;
        _Owner.PlayerFlagsSettings. WasJumping =false;
    }

    public override void OnFixedUpdate()
    {
        _Owner.HorizontalAcceleration();
        _Owner.VerticalAcceleration();
    }

    public override void OnStart()
    {
        _Owner.SpawnLandEffect();
        _Owner.PlaySoundEffect(_Owner.GetRandomAudioClip(_Owner.PlayerSFXSettings.LandSounds)); 
        _Owner.SetTrigger("IsLanding");
    }

    public override void OnUpdate()
    {
        // Nothing in this class sets Landed, so the state holds until it becomes true from
        // outside.
        if(_Owner.PlayerFlagsSettings.Landed)
        {
            _Owner.PlayerFlagsSettings.JumpAvailable = true;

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
            else if(_Owner.GroundCheck())
            {
                _Owner.StateMachine.SetState(ECharacterState.Idle);
                return;
            }
            else if (_Owner.Velocity.y < 0)
            {
                _Owner.StateMachine.SetState(FSM.ECharacterState.Falling);
                return;
            }
            else if(!_Owner.GroundCheck())
            {
                _Owner.StateMachine.SetState(FSM.ECharacterState.Falling);
                return;
            }
        }
        
        
    }
}
}
