// Stand-in for the Unity engine: RectTransform, the Transform of UI objects; Rect and
// RectTransformUtility. Anchors and pivot keep the engine's defaults (the parent's centre, the
// rect's centre): the anchored position is the local position, the rect is sizeDelta around it.
// Canvases count as screen-space overlay: world positions are screen pixels.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }

        internal bool ContainsScreenPoint(Vector2 screenPoint)
        {
            Vector3 p = InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, position.z));
            Rect r = rect;
            return p.x >= r.x && p.x <= r.x + r.width && p.y >= r.y && p.y <= r.y + r.height;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class RectTransformUtility
    {
        // The camera is not used: with an overlay canvas the engine ignores it too.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }
}
