// Part of the stand-in for Unity (not Unity's code): keeps the group's alpha; renders nothing.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;

        public float alpha { get => m_Alpha; set => m_Alpha = value; }
    }
}
