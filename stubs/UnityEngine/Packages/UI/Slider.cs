// Part of the stand-in for Unity (not Unity's code): written from Unity's documented behaviour.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Slider : MonoBehaviour
    {
        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;

        // Kept within minValue..maxValue.
        public float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue);
        }
    }
}
