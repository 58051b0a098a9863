// Stand-in for UnityEngine.UI.ScrollRect and CanvasScaler: the scroll position and the width/height match, held as set.
namespace UnityEngine.UI
{
    /// <summary>Without layout, the normalized scroll positions are plain values (0 = left/bottom, 1 = right/top).</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        float m_HorizontalNormalizedPosition;
        float m_VerticalNormalizedPosition;

        public float horizontalNormalizedPosition
        {
            get => m_HorizontalNormalizedPosition;
            set => m_HorizontalNormalizedPosition = value;
        }

        public float verticalNormalizedPosition
        {
            get => m_VerticalNormalizedPosition;
            set => m_VerticalNormalizedPosition = value;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class CanvasScaler : MonoBehaviour
    {
        float m_MatchWidthOrHeight;

        /// <summary>0 matches the reference width, 1 the reference height.</summary>
        public float matchWidthOrHeight
        {
            get => m_MatchWidthOrHeight;
            set => m_MatchWidthOrHeight = value;
        }
    }
}
