/// <summary>
/// Upper-body poses: unarmed, pistol, rifle, throwing and melee, with reloads and rifle
/// transitions.
/// </summary>
public enum CharacterTorsoState
{
    Unarmed,
    UnarmedRunForward,
    ScaryWalk,
    PistolIdle,
    PistolAim,
    PistolReload,
    RifleIdle,
    RifleAim,
    RifleReload,
    RifleRaiseFromShoulderToLowerHold,
    RiflePutBackToShoulderFromLower,
    Throw,
    MeleePunch,
    MeleePunchMirrored
}
