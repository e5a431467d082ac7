/*
 * Runs the player's grounded walk in the FSM. Each physics step applies horizontal acceleration,
 * and each frame picks the next state from input, vertical velocity, ground contact and attack
 * requests. Entering fires the walking trigger and gives the jump back; leaving clears the
 * air-deceleration and was-jumping flags.
 */
using FSM;

namespace Player
{
/// <summary>
/// Grounded movement with horizontal input; without input it returns to Idle.
/// </summary>
public class WalkingCharacterState : State
{
    Player _Owner;
    public WalkingCharacterState(Player owner) { _Owner = owner; }
    public override void OnEnd()
    {
        _Owner.PlayerFlagsSettings.DecelerateAir = false;
        _Owner.PlayerFlagsSettings.WasJumping = false;
    }

    public override void OnFixedUpdate()
    {
        _Owner.HorizontalAcceleration();
    }

    public override void OnStart()
    {
        _Owner.SetTrigger("IsWalking");
        // Walking on the ground gives back the jump, as in Idle.
        _Owner.PlayerFlagsSettings.JumpAvailable = true;
    }

    public override void OnUpdate()
    {
        // First match wins: with no horizontal input the state goes to Idle even while rising or
        // off the ground, and an upward speed above 0.01 counts as a jump before the ground check
        // is made.
        if (_Owner.Direction.x == 0f)
        {
            _Owner.StateMachine.SetState(ECharacterState.Idle);
            return;
        }
        else if (_Owner.Velocity.y > 0.01f)
        {
            _Owner.StateMachine.SetState(ECharacterState.Jumping);
            return;
        }
        else if (_Owner.Velocity.y < -0.1f || !_Owner.GroundCheck())
        {
            _Owner.StateMachine.SetState(ECharacterState.Falling);
            return;
        }
        else if (_Owner.PlayerFlagsSettings.AttackSimpleRequest)
        {
            _Owner.StateMachine.SetState(ECharacterState.BubbleAttack);
            return;
        }
        else if (_Owner.PlayerFlagsSettings.AttackSpecialRequest)
        {
            _Owner.StateMachine.SetState(ECharacterState.BubbleSpecial);
            return;
        }
    }
}
}
