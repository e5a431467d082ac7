/*
 * Runs the player's basic attack. OnStart fires the Attack trigger, clears the pending request and
 * resets the timer and chain flag, so it must run before the first OnUpdate. OnUpdate allows one
 * chained follow-up attack, then hands control to a movement state chosen from input and velocity.
 * Each physics step keeps applying the owner's horizontal and vertical acceleration, so the player
 * keeps moving while attacking. OnEnd clears the chain animation bool and the flags, and starts
 * the simple-attack cooldown.
 */
using FSM;
using UnityEngine;

namespace Player
{
public class AttackSimpleCharacterState : State
{
    public Player _Owner { get; }
    float _timePassed; 
    /// <summary>
    /// Limits chaining to one follow-up per attack; OnStart clears it so every new attack may chain
    /// again.
    /// </summary>
    private bool _concatenatedDone = false;
    public AttackSimpleCharacterState(Player owner) { _Owner = owner; }
    public override void OnEnd()
    {
        _Owner.SetBool("AttackConcatenated", false);
        _Owner.PlayerFlagsSettings.AttackSimpleRequest = false;
        _Owner.AttackSimpleCoolDown();
        _Owner.PlayerFlagsSettings.IsAttacking = false;
    }

    public override void OnFixedUpdate()
    {
        _Owner.HorizontalAcceleration();
        _Owner.VerticalAcceleration();
    }

    public override void OnStart()
    {
        _Owner.SetTrigger("Attack");
        _timePassed = 0; 
        _Owner.PlayerFlagsSettings.AttackSimpleRequest = false;
        _concatenatedDone = false;
        _Owner.PlayerFlagsSettings.IsAttacking = true;
    }

    public override void OnUpdate()
    {
        _timePassed += Time.deltaTime;

        if(!_concatenatedDone)
        {
            // A new press only chains once TimeForConcatenatedAttack has passed, and nothing in
            // this state clears the request meanwhile. With 0.3, a press at 0.1 s waits until the
            // timer reaches 0.3 and chains on that frame.
            if(_Owner.PlayerFlagsSettings.AttackSimpleRequest && _timePassed >= _Owner.PlayerAttackSettings.TimeForConcatenatedAttack)
            {
                // Resetting the timer restarts the exit countdown, so the chained attack gets a
                // full TimeAnimationSimpleAttack before the state leaves.
                _timePassed = 0;
                _concatenatedDone = true;
                _Owner.SetBool("AttackConcatenated", true);
                return;
            }
        }

        if (_timePassed >= _Owner.PlayerAttackSettings.TimeAnimationSimpleAttack)
        {
            // Touching ground when the attack ends bypasses the Landing state, so the jump flags
            // that Landing would reset are reset here.
            if (_Owner.GroundCheck())
            {
                _Owner.PlayerFlagsSettings.JumpAvailable = true;
                _Owner.PlayerFlagsSettings.Landed = false;
                _Owner.PlayerFlagsSettings.IsDoubleJumping = false;
                _Owner.PlayerFlagsSettings.IsJumping = false;
                _Owner.PlayerFlagsSettings.WasJumping = false;
            }

            // Exit order is no input to Idle, then horizontal input to Walking, then rising,
            // falling or airborne. Grounded with only vertical input and near-zero vertical speed
            // matches no branch, so the check simply repeats next frame.
            if(_Owner.Direction.x == 0f && _Owner.Direction.y == 0f)
            {
                _Owner.StateMachine.SetState(ECharacterState.Idle);
                return;
            }
            else if (_Owner.Direction.x > 0 || _Owner.Direction.x < 0)
            {
                _Owner.StateMachine.SetState(ECharacterState.Walking);
                return;
            }
            else if (_Owner.Velocity.y > 0.01f)
            {
                _Owner.StateMachine.SetState(ECharacterState.Jumping);
                return;
            }
            else if(_Owner.Velocity.y < 0)
            {
                _Owner.StateMachine.SetState(ECharacterState.Falling);
                return;
            }
            else if(!_Owner.GroundCheck())
            {
                _Owner.StateMachine.SetState(ECharacterState.Falling);
                return;
            }
        }
    }

}
}
