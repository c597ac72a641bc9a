// Stand-in for UnityEngine's UI types (RectTransform, CanvasGroup, UnityEngine.UI graphics): plain holders
// of the values the game sets. A RectTransform's pivot is its centre and its anchored position is its
// local position; screen points are tested against its box in world (screen) space.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);
        /// <summary>Sizes the rect along one axis and places it inset from that edge of the parent's rect.</summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            var p = parent as RectTransform;
            Vector2 s = sizeDelta, half = p != null ? p.sizeDelta * 0.5f : new Vector2();
            Vector3 l = localPosition;
            if (edge == Edge.Left || edge == Edge.Right) { s.x = size; l.x = edge == Edge.Left ? inset + size * 0.5f - half.x : half.x - inset - size * 0.5f; }
            else { s.y = size; l.y = edge == Edge.Bottom ? inset + size * 0.5f - half.y : half.y - inset - size * 0.5f; }
            sizeDelta = s; localPosition = l;
        }
    }
    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
    }
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector3 p = rect.position, s = rect.lossyScale;
            return Mathf.Abs(screenPoint.x - p.x) <= Mathf.Abs(rect.sizeDelta.x * s.x) * 0.5f && Mathf.Abs(screenPoint.y - p.y) <= Mathf.Abs(rect.sizeDelta.y * s.y) * 0.5f;
        }
    }
}
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
    public class RawImage : Graphic { public Texture texture; }
}
namespace UnityEngine
{
    /// <summary>Immediate-mode GUI: nothing is drawn; a slider keeps its value.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;
    }
}
