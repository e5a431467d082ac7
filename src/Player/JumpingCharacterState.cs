/*
 * Handles the rising part of a jump. OnStart spawns the jump effect, applies the jump impulse,
 * plays a random jump sound and sets the jump and air flags. OnUpdate compares height with the
 * previous frame and switches to Falling as soon as the player is lower. Otherwise it goes to a
 * bubble attack on request.
 */
using FSM;
using UnityEngine;

namespace Player
{
public class JumpingCharacterState : State
{
    Player _Owner;
    /// <summary>
    /// Position from the previous frame, used to detect the moment the player starts to descend.
    /// </summary>
    Vector3 _lastPosition;
    
    public JumpingCharacterState(Player owner)
    {
        _Owner = owner;
    }
    public override void OnEnd()
    {
        _Owner.PlayerFlagsSettings.IsJumping = false;
        _Owner.PlayerFlagsSettings.DecelerateAir = false;
    }

    public override void OnFixedUpdate()
    {
        
        _Owner.HorizontalAcceleration();
        _Owner.VerticalAcceleration();
    }

    public override void OnStart()
    {
        _Owner.SpawnJumpEffect();
        _Owner.JumpImpulse();
        _Owner.SetTrigger("IsJumping");
        _Owner.PlayerFlagsSettings.Landed = false;
        _Owner.PlaySoundEffect(_Owner.GetRandomAudioClip(_Owner.PlayerSFXSettings.JumpSounds));
        _lastPosition = _Owner.transform.position;
        _Owner.PlayerFlagsSettings.IsJumping = true;
        _Owner.PlayerFlagsSettings.JumpAvailable = true;
        // Falling reads this to choose the coyote window for a fall that follows a jump.
        _Owner.PlayerFlagsSettings.WasJumping = true;
        _Owner.PlayerFlagsSettings.DecelerateAir = true;
    }

    public override void OnUpdate()
    {
        if(_Owner.transform.position.y < _lastPosition.y)
        {
            _Owner.GroundCheck();
            _Owner.StateMachine.SetState(FSM.ECharacterState.Falling);
            return;
        }
        _Owner.GroundCheck();
        _lastPosition = _Owner.transform.position;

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
