// Part of the stand-in for Unity (not Unity's code): a UI image that keeps its sprite and draws nothing.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Image : MonoBehaviour
    {
        public enum Type { Simple }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
    }
}
