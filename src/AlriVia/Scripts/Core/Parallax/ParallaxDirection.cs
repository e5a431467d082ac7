/*
 * Axes along which an infinite parallax can scroll: either one alone, or both.
 */
namespace AlriVia.Scripts.Core.Parallax
{
    public enum ParallaxDirection
    {
        Horizontal,
        Vertical,
        Both
    }
}
