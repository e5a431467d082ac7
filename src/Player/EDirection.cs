/*
 * Eight directions plus None, numbered by declaration order, so Up is 0 and None is 8.
 */
namespace Player
{
    public enum EDirection
    {
        Up,
        
        Down,
        
        Left,

        Right,

        UpRight,
        
        UpLeft,
        
        DownRight,
        
        DownLeft,
        
        None
    }
}
