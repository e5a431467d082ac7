/*
 * Runs the player's special attack. OnStart fires the AttackSpecial trigger and sets IsAttacking.
 * OnUpdate waits out a fixed duration and then picks the next movement state from input and
 * velocity, with no chained follow-up. While it runs, the owner's horizontal and vertical
 * acceleration still apply each physics step. OnEnd clears the request, starts the special
 * cooldown and clears IsAttacking.
 */
using FSM;
using UnityEngine;

namespace Player
{
public class AttackSpecialCharacterState : State
{
    public Player _Owner { get; }
    float _timePassed; 
    public AttackSpecialCharacterState(Player owner) { _Owner = owner; }
    public override void OnEnd()
    {
        // Dropping any special-attack press made during the attack keeps Idle, which checks this
        // flag, from going straight into another special.
        _Owner.PlayerFlagsSettings.AttackSpecialRequest = false;
        _Owner.AttackSpecialCoolDown();
        _Owner.PlayerFlagsSettings.IsAttacking = false;
    }

    public override void OnFixedUpdate()
    {
        _Owner.HorizontalAcceleration();
        _Owner.VerticalAcceleration();
    }

    public override void OnStart()
    {
        _Owner.SetTrigger("AttackSpecial");
        _timePassed = 0; 
        _Owner.PlayerFlagsSettings.AttackSpecialRequest = false;
        _Owner.PlayerFlagsSettings.IsAttacking = true;
    }

    public override void OnUpdate()
    {
        _timePassed += Time.deltaTime;

        // The duration comes from TimeAnimationSimpleAttack in the attack settings.
        if (_timePassed >= _Owner.PlayerAttackSettings.TimeAnimationSimpleAttack)
        {
            if (_Owner.GroundCheck())
            {
                _Owner.PlayerFlagsSettings.JumpAvailable = true;
                _Owner.PlayerFlagsSettings.Landed = false;
                _Owner.PlayerFlagsSettings.IsDoubleJumping = false;
                _Owner.PlayerFlagsSettings.IsJumping = false;
                _Owner.PlayerFlagsSettings.WasJumping = false;
            }
        
            // Velocity.y above 0.01 counts as rising and any negative value as falling. The final
            // ground check catches an airborne frame whose vertical speed sits between 0 and 0.01.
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
            else if (_Owner.Velocity.y < 0)
            {
                _Owner.StateMachine.SetState(ECharacterState.Falling);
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
