// Stand-in for the Unity engine: the namespace UnityEngine.Profiling, which the scripts import
// and do not call; the engine's Profiler records nothing here.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}
