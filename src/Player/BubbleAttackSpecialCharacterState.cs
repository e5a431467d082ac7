/*
 * Runs the bubble special attack. OnStart fires the BubbleSpecial trigger, sets IsAttacking and
 * launches the attack through AttackSpecial. OnUpdate counts time and, once the duration passes,
 * moves to Idle, Walking, Jumping or Falling. Idle is the fallback when no case matches. OnEnd
 * clears the special request, starts the special cooldown and clears IsAttacking, while the
 * owner's acceleration methods run every physics step.
 */
using FSM;
using UnityEngine;

namespace Player
{
public class BubbleAttackSpecialCharacterState : State
{
    float _timePassed;
    public Player _Owner { get; }
    public BubbleAttackSpecialCharacterState(Player owner) { _Owner = owner; }
    public override void OnStart()
    {
       _Owner.SetTrigger("BubbleSpecial");
        _timePassed = 0;
        // A pending simple-attack press is discarded when the special starts.
        _Owner.PlayerFlagsSettings.AttackSimpleRequest = false;
        _Owner.PlayerFlagsSettings.IsAttacking = true;
        // Fires the special attack once, on entry; nothing later in the state calls it again.
        _Owner.AttackSpecial();
    }

    public override void OnUpdate()
    {
       _timePassed += Time.deltaTime;

        // The wait uses TimeAnimationSimpleAttack from the attack settings. With 0.5, the exit
        // checks begin on the first frame where the summed deltaTime reaches 0.5.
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
        // Clearing the special request here keeps Idle, Falling and Jumping, which all check it,
        // from restarting the special right away.
        _Owner.PlayerFlagsSettings.AttackSpecialRequest = false;
        _Owner.AttackSpecialCoolDown();
        _Owner.PlayerFlagsSettings.IsAttacking = false;
    }

    public override void OnFixedUpdate()
    {
        _Owner.HorizontalAcceleration();
        _Owner.VerticalAcceleration();
    }
}
}
