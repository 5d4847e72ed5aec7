// Stand-in for the Unity engine: UI components hold their values and raise their events;
// nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}
