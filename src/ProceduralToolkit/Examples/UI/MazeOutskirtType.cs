/*
 * Two choices for a maze's outskirts: none or simple.
 */
namespace ProceduralToolkit.Examples.UI
{
    public enum MazeOutskirtType
    {
        None,
        Simple
    }
}
