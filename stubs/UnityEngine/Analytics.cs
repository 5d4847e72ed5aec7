// Stand-in for the Unity engine: the namespace UnityEngine.Analytics, which the scripts import
// (System_AutoQualityChooser, System_AirDrop, System_AI) and do not call; nothing is sent.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
    }
}
