// Stand-in for UnityEngine.UI (Unity UI layout): layout groups, ContentSizeFitter and CanvasScaler hold their
// settings; nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment = TextAnchor.UpperLeft;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing = Vector2.zero;
        public Constraint constraint;
        public int constraintCount = 2;

        // The height the grid's active children need: rows of cells with spacing, plus the padding.
        public float minHeight
        {
            get
            {
                int count = 0;
                for (int i = 0; i < transform.childCount; i++)
                    if (transform.GetChild(i).gameObject.activeInHierarchy) count++;
                int rows;
                if (constraint == Constraint.FixedRowCount) rows = constraintCount;
                else
                {
                    int columns = constraintCount;
                    if (constraint == Constraint.Flexible)
                    {
                        float width = ((RectTransform)transform).rect.width - padding.left - padding.right;
                        columns = Mathf.Max(1, Mathf.FloorToInt((width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
                    }
                    rows = Mathf.CeilToInt(count / (float)columns);
                }
                return padding.top + padding.bottom + (cellSize.y + spacing.y) * rows - spacing.y;
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        public FitMode horizontalFit;
        public FitMode verticalFit;
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }
}
