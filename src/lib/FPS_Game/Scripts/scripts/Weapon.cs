/*
 * Data component for a weapon prefab: display name, damage, clip size, item and ammo types,
 * seconds between shots, fire mode and sounds.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
	[HideInInspector]
	public int weaponId;
	public WeaponClass weaponClass;

	public string uiName = "Unknown weapon";
	public int damage = 10;
	public int maxClip = 30;
	public ItemType itemType;
	public ItemType ammoType = ItemType.Ammo_9mm;
	public float fireRate = 0.25f; // time between 2 bullets
	public bool bSemiAuto;
	public AudioClip soundShoot;
	public AudioClip soundReload;
}
