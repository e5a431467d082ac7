// Part of the stand-in for Unity (not Unity's code): textures, sprites and renderers without pixels.
namespace UnityEngine
{
    // Holds no pixels; a sprite's size comes from its rect.
    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit;

        // pivot is normalized: (0.5, 0.5) is the centre of rect.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit };

        public Rect rect => m_Rect;
        public float pixelsPerUnit => m_PixelsPerUnit;

        // In the sprite's own units, around its pivot.
        internal Bounds LocalBounds
        {
            get
            {
                var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                var center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        [SerializeField] internal Material m_Material;
        [SerializeField] internal int m_SortingOrder;
        [SerializeField] internal int m_SortingLayerID;

        public Material material { get => m_Material; set => m_Material = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }

        // World axis-aligned box; a renderer without a shape is a point at its position.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] internal Sprite m_Sprite;
        [SerializeField] internal Color m_Color = Color.white;
        [SerializeField] internal bool m_FlipX;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }

        // The sprite's box put through the transform (position, rotation, lossy scale).
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return base.bounds;
                Bounds local = m_Sprite.LocalBounds;
                var box = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (int i = 1; i < 4; i++)
                {
                    var corner = new Vector3(i % 2 == 0 ? local.min.x : local.max.x, i < 2 ? local.min.y : local.max.y, 0f);
                    box.Encapsulate(transform.TransformPoint(corner));
                }
                return box;
            }
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] internal bool m_Loop = true;

        public MainModule main => new MainModule(this);

        // Like Unity's module: a handle whose setters change the particle system itself.
        public struct MainModule
        {
            private readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public bool loop { get => m_System.m_Loop; set => m_System.m_Loop = value; }
        }
    }
}
