/// <summary>
/// Team identifiers used to group spawn points, with None as zero.
/// </summary>
public enum AITeam
{
    None = 0,
    Blues = 1,
    Reds = 2,
    Zombies = 3,
    Survivors = 4,
}
