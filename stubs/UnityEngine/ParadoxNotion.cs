// Stand-in for ParadoxNotion.Design, the editor attributes of ParadoxNotion's assets. The scripts
// import the namespace (local_multiplayer_room.cs) and use none of it; one attribute lets it exist.
namespace ParadoxNotion.Design
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : System.Attribute
    {
    }
}
