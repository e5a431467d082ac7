/*
 * Player states as bit flags, so that several can hold at once.
 */
using System;

namespace AlriVia.Scripts.Core._2DController
{
    [Flags]
    public enum PlayerState
    {
        /// <summary>
        /// Each value is a distinct bit, so states combine, for example Grounded | Running is 64 +
        /// 2 = 66.
        /// </summary>
        None        = 0,
        Idle        = 1 << 0,
        Running     = 1 << 1,
        Jumping     = 1 << 2,
        WallJumping = 1 << 3,
        WallSliding = 1 << 4,
        Dashing     = 1 << 5,
        Grounded    = 1 << 6,
        Falling     = 1 << 7
    }
}
