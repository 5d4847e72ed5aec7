// Stand-in for the Unity engine: the namespace Unity.Collections, which testhover.cs imports and
// does not call; one attribute lets it exist.
namespace Unity.Collections
{
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : System.Attribute
    {
    }
}
