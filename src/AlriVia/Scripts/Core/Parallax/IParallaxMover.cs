/*
 * Contract for a parallax element with a settable 2D position, a read-only size and
 * infinite-scroll setup.
 */
using UnityEngine;

namespace AlriVia.Scripts.Core.Parallax
{
    public interface IParallaxMover
    {
        public Vector2 Position { get; set; }
        public Vector2 Size { get; }
        
        public void SetupInfiniteParallax(ParallaxDirection direction);
    }
}
