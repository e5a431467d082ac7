// Part of the stand-in for TextMeshPro (not its code): UI text that keeps its string and draws nothing.
using UnityEngine;

namespace TMPro
{
    [RequireComponent(typeof(RectTransform))]
    public class TextMeshProUGUI : MonoBehaviour
    {
        [SerializeField] string m_text = "";

        public string text { get => m_text; set => m_text = value; }
    }
}
