using UnityEngine;

namespace AlriVia.Scripts.Core.Parallax
{
    /// <summary>
    /// Moves a world-space Transform in X/Y; Z is always kept so sprite depth ordering is
    /// unchanged.
    /// </summary>
    public class TransformParallaxMover : IParallaxMover
    {
        private readonly Transform _transform;
        private readonly SpriteRenderer _spriteRenderer;

        public TransformParallaxMover(Transform transform)
        {
            _transform = transform;
            _spriteRenderer = transform.GetComponent<SpriteRenderer>();
        }

        public Vector2 Position
        {
            // Returns the world position, so a parented layer's start position is in world space,
            // not local space.
            get => _transform.position;
            set => _transform.position = new Vector3(value.x, value.y, _transform.position.z);
        }

        public Vector2 Size
        {
            get
            {
                // Size comes from the sprite rect, so a sprite from an atlas reports its own part.
                // Example: 256 px at 32 ppu gives 8 units.
                if (_spriteRenderer != null && _spriteRenderer.sprite != null)
                {
                    return new Vector2(
                        _spriteRenderer.sprite.rect.width / _spriteRenderer.sprite.pixelsPerUnit,
                        _spriteRenderer.sprite.rect.height / _spriteRenderer.sprite.pixelsPerUnit
                    );
                }
                // A layer without a sprite wraps on a one-unit tile.
                return Vector2.one;
            }
        }

        public void SetupInfiniteParallax(ParallaxDirection direction)
        {
            if (_spriteRenderer == null) return;

            // Two copies for one axis, eight for both, one per neighbouring tile around the
            // original, in tile units: left and right, below and above, or the eight around.
            var tiles = direction switch
            {
                ParallaxDirection.Horizontal => new[] { new Vector2(-1, 0), new Vector2(1, 0) },
                ParallaxDirection.Vertical => new[] { new Vector2(0, -1), new Vector2(0, 1) },
                ParallaxDirection.Both => new[]
                {
                    new Vector2(-1, -1), new Vector2(0, -1), new Vector2(1, -1), new Vector2(-1, 0),
                    new Vector2(1, 0), new Vector2(-1, 1), new Vector2(0, 1), new Vector2(1, 1)
                },
                _ => new Vector2[0]
            };
            var size = Size;

            for (var i = 0; i < tiles.Length; i++)
            {
                var copy = new GameObject($"SpriteCopy_{i}");
                copy.transform.SetParent(_transform);
                // Each copy sits one Size away on its own tile, with the original's sorting.
                copy.transform.localPosition = new Vector3(tiles[i].x * size.x, tiles[i].y * size.y, 0f);
                copy.transform.localScale = Vector3.one;

                var copyRenderer = copy.AddComponent<SpriteRenderer>();
                copyRenderer.sprite = _spriteRenderer.sprite;
                copyRenderer.sortingOrder = _spriteRenderer.sortingOrder;
                copyRenderer.sortingLayerID = _spriteRenderer.sortingLayerID;
            }
        }
    }
}
