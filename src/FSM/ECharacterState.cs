/*
 * Character states for a finite-state machine, covering movement, loading, attack and bubble
 * actions, numbered by declaration order from Idle = 0.
 */
namespace FSM
{
    public enum ECharacterState
    {
        Idle,
        Walking,
        Jumping,
        Falling,
        Landing,
        Running,
        Interacting,
        Dying,
        DragAndDrop,
        Dashing,
        LoadJump,
        DoubleJump,
        LoadDash,
        LoadAttack,
        UnloadAttack,
        Roll,
        Knockback,
        LongDash,
        BubbleAttack,
        BubbleSpecial
    }
}
