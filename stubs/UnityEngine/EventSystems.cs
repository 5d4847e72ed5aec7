// Stand-in for the Unity engine: UnityEngine.EventSystems. The EventSystem keeps track of the
// current one and raycasts the UI; pointer events are not produced here (no input module), the
// handlers are called by whoever drives them.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        void OnEnable() { systems.Add(this); }
        void OnDisable() { systems.Remove(this); }

        // The graphic raycaster: each active, enabled Graphic with raycastTarget whose rect holds the
        // pointer, topmost (last in hierarchy order) first; a CanvasGroup with blocksRaycasts off
        // takes its subtree out.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.transform.parent == null) Collect(go.transform, eventData.position, raycastResults);
            raycastResults.Reverse();
        }

        static void Collect(Transform t, Vector2 point, List<RaycastResult> results)
        {
            if (!t.gameObject.activeSelf) return;
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && !group.blocksRaycasts) return;
            Graphic g = t.GetComponent<Graphic>();
            if (g != null && g.enabled && g.raycastTarget && t is RectTransform rt && rt.ContainsScreenPoint(point))
                results.Add(new RaycastResult { gameObject = t.gameObject });
            foreach (Transform c in t) Collect(c, point, results);
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public int pointerId = -1;
        public Camera pressEventCamera;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    // Its entries are wired in the editor and call the scripts' methods; code only looks it up.
    public class EventTrigger : MonoBehaviour
    {
    }
}
