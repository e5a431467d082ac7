/*
 * Two audio categories, music and effect, numbered 0 and 1 by declaration order.
 */
namespace Managers
{
    public enum AudioType
    {
        Music,
        Effect,
    }
}
