// Part of the stand-in for Unity (not Unity's code): keeps the grid settings; lays nothing out.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : MonoBehaviour
    {
        /// <summary>
        /// Unity's Corner and Constraint enums have more values, such as LowerRight and
        /// FixedColumnCount; only the first is kept here.
        /// </summary>
        public enum Corner { UpperLeft }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible }

        [SerializeField] Corner m_StartCorner;
        [SerializeField] Axis m_StartAxis;
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing;
        [SerializeField] Constraint m_Constraint;

        public Corner startCorner { get => m_StartCorner; set => m_StartCorner = value; }
        public Axis startAxis { get => m_StartAxis; set => m_StartAxis = value; }
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
    }
}
