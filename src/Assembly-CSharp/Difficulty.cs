/// <summary>
/// Error takes zero, so an unset difficulty never looks like Easy.
/// </summary>
public enum Difficulty
{
    Error, // Error must be first!
    Easy,
    Medium,
    Hard,
}
