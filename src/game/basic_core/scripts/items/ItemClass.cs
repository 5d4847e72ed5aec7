/// <summary>
/// Item categories, with Any at zero ahead of the specific classes.
/// </summary>
public enum ItemClass
{
 Any = 0,
 Standard,
 Gun,
 MeleeWeapon,
 Throwable,
 Ammo,
 Helmet,
 Vest,
 Consumable
}
