/// <summary>
/// Weapon states of a character, from NoWeapon through raise, aim, reload and melee.
/// </summary>
public enum CharWeaponState
{
    NoWeapon,
    Raise,
    Idle,
    Aim,
    Lower,
    ThrowGrenade,
    Reload,
    Melee,
    MeleeMirrored,
}
