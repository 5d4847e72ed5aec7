/// <summary>
/// Match modes; MaxGameModes counts them and serves as the range end, not as a mode.
/// </summary>
public enum AIGameMode
{
    Deathmatch,
    AllVsPlayer,
    TeamDeathMatch,
    Zombie1vsAll,
    ZombieTDM,
    DefendBeach,
    MazeGame,
    DropOutGame,
    TankAttack,
    Arena,
    MaxGameModes
}
