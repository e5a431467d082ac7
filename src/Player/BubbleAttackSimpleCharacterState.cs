/*
 * Runs the bubble attack. OnStart triggers the BubbleAttack animation, clears the simple-attack
 * request, marks the player as attacking and fires the attack through AttackSimple at once.
 * OnUpdate waits TimeAnimationSimpleAttack seconds and then chooses the next movement state from
 * input, velocity and ground contact. If no case matches, the state falls back to Idle. OnEnd
 * clears the request again, starts the simple-attack cooldown and clears IsAttacking.
 */
using FSM;
using UnityEngine;

namespace Player
{
internal class BubbleAttackSimpleCharacterState : State
{
    public Player _Owner { get; }
    /// <summary>
    /// Seconds since OnStart; compared each frame against TimeAnimationSimpleAttack.
    /// </summary>
    float _timePassed;
    public BubbleAttackSimpleCharacterState(Player owner) { _Owner = owner; }
    public override void OnStart()
    {
        _Owner.SetTrigger("BubbleAttack");
        _timePassed = 0; 
        _Owner.PlayerFlagsSettings.AttackSimpleRequest = false;
        _Owner.PlayerFlagsSettings.IsAttacking = true;
        // The attack launches once on entry; OnUpdate only times the state and never repeats it.
        _Owner.AttackSimple();
    }

    public override void OnUpdate()
    {
        _timePassed += Time.deltaTime;

        if (_timePassed >= _Owner.PlayerAttackSettings.TimeAnimationSimpleAttack)
        {
            // Reaching ground at the end of the attack skips Landing, so the jump flags that
            // Landing would reset are cleared here.
            if (_Owner.GroundCheck())
            {
                _Owner.PlayerFlagsSettings.JumpAvailable = true;
                _Owner.PlayerFlagsSettings.Landed = false;
                _Owner.PlayerFlagsSettings.IsDoubleJumping = false;
                _Owner.PlayerFlagsSettings.IsJumping = false;
                _Owner.PlayerFlagsSettings.WasJumping = false;
            }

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
            // Grounded with only vertical input held: Idle picks the next state.
            _Owner.StateMachine.SetState(ECharacterState.Idle);
        }
    }

    public override void OnEnd()
    {
        _Owner.PlayerFlagsSettings.AttackSimpleRequest = false;
        _Owner.AttackSimpleCoolDown();
        _Owner.PlayerFlagsSettings.IsAttacking = false;
    }

    public override void OnFixedUpdate()
    {
        // Horizontal and vertical acceleration keep being applied every physics step while the
        // attack animation plays.
        _Owner.HorizontalAcceleration();
        _Owner.VerticalAcceleration();
    }
}
}
