// Stand-in for UnityStandardAssets.Water.WaterBase (the Standard Assets' Water4): the component
// that Displace and GerstnerDisplace require. The scripts only name its type; no water is drawn.
namespace UnityStandardAssets.Water
{
    public class WaterBase : UnityEngine.MonoBehaviour
    {
    }
}
