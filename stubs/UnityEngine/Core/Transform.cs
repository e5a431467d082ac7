// Part of the stand-in for Unity (not Unity's code): Transform and RectTransform, written from
// Unity's documented behaviour.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Transform parent => m_Parent;
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        internal Transform Root
        {
            get
            {
                var t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        // Approximate, as in Unity: the product of the local scales up the hierarchy.
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        internal Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // In self space: along the object's own axes.
        public void Translate(Vector3 translation) => position += rotation * translation;

        // Keeps the world position, rotation and scale, as Unity's SetParent(parent) does.
        public void SetParent(Transform parent)
        {
            if (parent == m_Parent) return;
            for (var t = parent; t != null; t = t.m_Parent)
            {
                if (t != this) continue;
                Debug.LogError($"Can't make '{name}' a child of its own descendant.");
                return;
            }
            bool wasActive = m_GameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            // An object taken out of a hierarchy stays in the scene of its former root.
            if (parent == null) m_GameObject.m_Scene = Root.m_GameObject.m_Scene;
            AttachTo(parent);
            position = pos;
            rotation = rot;
            Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
            m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            Lifecycle.ActivityChanged(m_GameObject, wasActive);
        }

        // Moves this transform under parent without keeping anything or sending messages.
        internal void AttachTo(Transform parent)
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
        }
    }

    // A Transform for UI; anchors and pivot sit at the centre of the parent, so anchoredPosition is
    // the local position's x and y, and rect is centred on the pivot.
    public class RectTransform : Transform
    {
        [SerializeField] internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        public Rect rect => new Rect(-m_SizeDelta.x * 0.5f, -m_SizeDelta.y * 0.5f, m_SizeDelta.x, m_SizeDelta.y);
    }
}
