/*
 * Builds a static lookup table of item descriptions indexed by the integer value of each ItemType.
 * Load fills the table entry by entry and only then publishes the instance as the singleton.
 * GetItemInfo reads from the same static array, so entries outlive Unload, which clears only the
 * singleton.
 */
using System;
using UnityEngine;

public class System_Items : ISystem
{
	public static System_Items singleton;

	/// <summary>
	/// Sized by the count of ItemType values; because entries are addressed by the cast enum value,
	/// this only fits when those values run contiguously from zero.
	/// </summary>
	public static ItemInfo[] ItemInfos = new ItemInfo[Enum.GetValues(typeof(ItemType)).Length];

	public System_Items()
	{
	}

	public ItemInfo GetItemInfo(ItemType item)
	{
		// Values at or past the array length yield null instead of throwing, and entries never set
		// in Load are also null.
		if ((int)item < System_Items.ItemInfos.Length)
		{
			return System_Items.ItemInfos[(int)item];
		}
		return null;
	}

	private void SetItemDesc(ItemType itemType, ItemInfo desc)
	{
		// A later call for the same item type overwrites the earlier description.
		System_Items.ItemInfos[(int)itemType] = desc;
	}

	public override void Load()
	{
		base.Load();
        // Each description takes a display name, a text (empty for many items), a class, a flag
        // and a count. In this table the flag is true exactly for guns, melee weapons, the vest,
        // helmets and Zone, and every such entry has a count of 1. The other items have counts
        // from 5 to 500, for example 6 for Grenade and 500 for ammo and gold.
        SetItemDesc(ItemType.WP_Makarov, new ItemInfo("Pistol", string.Empty, ItemClass.Gun, true, 1));
        SetItemDesc(ItemType.WP_Ak47, new ItemInfo("AKM", string.Empty, ItemClass.Gun, true, 1));
        SetItemDesc(ItemType.WP_Revolver, new ItemInfo("Revolver", string.Empty, ItemClass.Gun, true, 1));
        SetItemDesc(ItemType.WP_HeavyMachineGun, new ItemInfo("Machine Gun", string.Empty, ItemClass.Gun, true, 1));
        SetItemDesc(ItemType.WP_G36, new ItemInfo("GKM", string.Empty, ItemClass.Gun, true, 1));
        SetItemDesc(ItemType.WP_Bazooka, new ItemInfo("Bazooka", string.Empty, ItemClass.Gun, true, 1));
        SetItemDesc(ItemType.Grenade, new ItemInfo("Grenade", string.Empty, ItemClass.Throwable, false, 6));
        SetItemDesc(ItemType.Crowbar, new ItemInfo("Crowbar", string.Empty, ItemClass.MeleeWeapon, true, 1));
        SetItemDesc(ItemType.Axe, new ItemInfo("Axe", string.Empty, ItemClass.MeleeWeapon, true, 1));
        SetItemDesc(ItemType.Hammer, new ItemInfo("Hammer", string.Empty, ItemClass.MeleeWeapon, true, 1));
        SetItemDesc(ItemType.Adrenaline, new ItemInfo("Adrenaline", "Use to regenerate health and energy", ItemClass.Consumable, false, 10));
        SetItemDesc(ItemType.Pills, new ItemInfo("Pills", "Use to regenerate health and energy", ItemClass.Consumable, false, 10));
        SetItemDesc(ItemType.Bandage, new ItemInfo("Bandage", "Use to regenerate health", ItemClass.Consumable, false, 5));
        SetItemDesc(ItemType.FirstAidKit, new ItemInfo("FirstAidKit", "Use to regenerate health", ItemClass.Consumable, false, 5));
        SetItemDesc(ItemType.BottleOfWater, new ItemInfo("Bottle of water", "Use to regenerate health and energy", ItemClass.Consumable, false, 5));
        SetItemDesc(ItemType.EnergyDrink, new ItemInfo("Energy Drink", "Use to regenerate health and energy", ItemClass.Consumable, false, 5));
        SetItemDesc(ItemType.ColaDrink, new ItemInfo("Cola Drink", "Use to regenerate health and energy", ItemClass.Consumable, false, 5));
        SetItemDesc(ItemType.Potato, new ItemInfo("Potato", string.Empty, ItemClass.Consumable, false, 5));
        SetItemDesc(ItemType.Fish, new ItemInfo("Fish", string.Empty, ItemClass.Consumable, false, 5));
        SetItemDesc(ItemType.Plank, new ItemInfo("Plank", "Useful for crafting new items", ItemClass.Standard, false, 20));
        SetItemDesc(ItemType.Scrap, new ItemInfo("Scrap", "Useful for crafting new items", ItemClass.Standard, false, 20));
        SetItemDesc(ItemType.Vest1, new ItemInfo("Vest", string.Empty, ItemClass.Vest, true, 1));
        SetItemDesc(ItemType.Helmet_M88, new ItemInfo("Assault Helmet", "Protects your head", ItemClass.Helmet, true, 1));
        SetItemDesc(ItemType.Helmet_rx7gp, new ItemInfo("Biker Helmet", "Protects your head", ItemClass.Helmet, true, 1));
        SetItemDesc(ItemType.Helmet_Stanhelm, new ItemInfo("War Helmet", "Protects your head", ItemClass.Helmet, true, 1));
        SetItemDesc(ItemType.Helmet_AmericanFootball, new ItemInfo("Helmet American Football", "Protects your head", ItemClass.Helmet, true, 1));
        SetItemDesc(ItemType.Helmet_Barbute, new ItemInfo("Barbute Helmet", "Protects your head", ItemClass.Helmet, true, 1));
        SetItemDesc(ItemType.Helmet_Spartan, new ItemInfo("Spartan Helmet", "Protects your head", ItemClass.Helmet, true, 1));
        SetItemDesc(ItemType.Helmet_Bust, new ItemInfo("Bust Helmet", "Protects your head", ItemClass.Helmet, true, 1));
        SetItemDesc(ItemType.Ammo_9mm, new ItemInfo("Ammo", string.Empty, ItemClass.Ammo, false, 500));
        SetItemDesc(ItemType.Ammo_Rocket, new ItemInfo("Rocket", string.Empty, ItemClass.Ammo, false, 500));
        SetItemDesc(ItemType.Ammo3, new ItemInfo("Ammo 3", string.Empty, ItemClass.Ammo, false, 500));
        SetItemDesc(ItemType.GoldBar, new ItemInfo("Gold", string.Empty, ItemClass.Standard, false, 500));
        SetItemDesc(ItemType.Zone, new ItemInfo("Zone", string.Empty, ItemClass.Standard, true, 1));
        // Assigned after the table is filled, so code that reaches items through the singleton
        // sees complete entries.
        singleton = this;
    }

	public override void Unload()
	{
		base.Unload();
		System_Items.singleton = null;
	}
}
