/*
 * Weapon categories and the equipment slots that items can occupy.
 */
using UnityEngine;

public enum WeaponClass
{
	Pistol,
	Rifle,
	Grenade,
	Bazooka,
	RandomWeaponClass,
	Melee
}

public enum SlotType
{
	Any,
	Backpack,
	Head,
	Chest,
	Weapon1,
	Weapon2,
	Weapon3,
	Throwable,
	Consumable,
	Fists
}
