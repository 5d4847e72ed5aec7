/// <summary>
/// Kinds of buildable pieces, with Bad at zero and Ladder last.
/// </summary>
public enum BuildableType
{
    Bad,
    Floor,
    Stairs,
    Wall,
    Floor_Catcher,

    WallBalustrade,
    WallWithWindow,
    Door,

    Pillar,
    PillarHorizontal,

    Ladder,
}
