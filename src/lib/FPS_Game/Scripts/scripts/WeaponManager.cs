/*
 * Scene-wide weapon registry and effects helper. The weapons array is the source of weapon
 * definitions, and a weapon's id is its index there. Lookups by ItemType scan the array and return
 * the first match, or -1, null or 0 when there is none. Random weapon choices follow the bazooka
 * game-mode setting, where 1 allows bazookas and 2 allows only bazookas. The class also spawns
 * bullet-hit and explosion effects, applies explosion damage and ragdoll force, and launches
 * rockets.
 */
using UnityEngine;
public class WeaponManager : MonoBehaviour {

	public static WeaponManager Singleton;
	public Weapon[] weapons;
	


	public GameObject pfb_rocket;
    public GameObject shellsParent;	
	public GameObject pfb_shell;
	
	public GameObject pfb_explosion;
	public GameObject pfb_BImpact_SoftBody;
	public GameObject pfb_BImpact_SoftBody_noDecal;
	public GameObject pfb_muzzleFlash1;
	public ParticleStream stream_blood;
    public MyShellPooler shellsPooler;
	/// <summary>
	/// Set in Awake so other components can use Singleton in their own Start.
	/// </summary>
	void Awake () {
		Singleton = this;
	}
	void Start () {
		shellsParent = new GameObject("shellsParent");
		Singleton = this;
		// Gives each definition an id equal to its array index, which instanceWeaponForId and
		// getWeaponDefForId rely on.
		for(int i = 0; i < weapons.Length; i ++) {
			weapons[i].GetComponent<Weapon>().weaponId = i;
		}
	}
	public bool isBazookaEnabled() {
		return Scene_Play.prefs_singleplayer_gamemode_allow_bazookas == 1;
	}

	public bool isOnlyBazookaGame() {
		return Scene_Play.prefs_singleplayer_gamemode_allow_bazookas == 2;
	}

	public int getIndexForitemType(ItemType v) {
		for(int i = 0; i < weapons.Length; i ++) {
			if(weapons[i].itemType == v) {
				return i;
			}
		}
		return -1;
	}

	public Weapon instanceWeaponForitemType(ItemType v) {
		int index = getIndexForitemType(v);
		if(index == -1) {
			return null;
		}
		return instanceWeaponForId(index);
	}

	internal static ItemType getFirstItemOfClass(WeaponClass wc) {
		for(int i = 0; i < Singleton.weapons.Length; i ++) {
			Weapon w = Singleton.weapons[i];
			if(w.weaponClass == wc) {
				return w.itemType;
			}
		}
		return ItemType.None;
	}

	/// <summary>
	/// Makes up to weapons.Length random probes; for the Bazooka class, a probe hitting WP_Bazooka
	/// wins even if its class differs. It falls back to the first weapon of the class, or None.
	/// </summary>
	internal static ItemType getRandomItemOfClass(WeaponClass wc) {
		if(wc == WeaponClass.RandomWeaponClass) {
			return Singleton.getRandomWeaponItemType();
		}
		for(int i = 0; i < Singleton.weapons.Length; i ++) {
			int index = Random.RandomRange(0, Singleton.weapons.Length); // start here
			index %= Singleton.weapons.Length; // safe guard
			Weapon w = Singleton.weapons[index];
			if(wc == WeaponClass.Bazooka) {
				if(w.itemType == ItemType.WP_Bazooka) {
					return w.itemType;
				}
			}
			if(w.weaponClass != wc) {
				continue;
			}
			return w.itemType;
		}
		return getFirstItemOfClass(wc);
	}

	public int getRandomWeaponId() {

		// In bazooka-only games this returns the bazooka index, or -1 if no definition has that
		// item type.
		if(isOnlyBazookaGame()) {
			return getIndexForitemType(ItemType.WP_Bazooka);
		}

		// Cyclic scan from a random start, skipping rocket-ammo weapons unless bazookas are
		// allowed; it returns 0 if every weapon was skipped.
		int index = Random.RandomRange(0, weapons.Length);
		for(int i = 0; i < weapons.Length; i ++) {
			index ++;
			index %= weapons.Length;
			Weapon w = weapons[index];
			if(w.ammoType == ItemType.Ammo_Rocket && !isBazookaEnabled()) {
				continue;
			}
			return index;
		}
		return 0;
	}

	public ItemType getRandomWeaponItemType() {
	
		int randomWeaponId = getRandomWeaponId();
		if(randomWeaponId < 0) {
			return ItemType.None;
		}
		return weapons[randomWeaponId].itemType;
	}

	public int getRandomGunId() {

		if(isOnlyBazookaGame()) {
			return getIndexForitemType(ItemType.WP_Bazooka);
		}

		// Like getRandomWeaponId but also skips grenades and melee weapons, and starts at the
		// random index itself rather than the next one.
		int index = Random.RandomRange(0, weapons.Length);
		for(int i = 0; i < weapons.Length; i ++) {
			int indexPlusOffset = (index + i) % weapons.Length;
			if(weapons[indexPlusOffset].weaponClass == WeaponClass.Grenade) {
				continue;
			}
			if(weapons[indexPlusOffset].weaponClass == WeaponClass.Melee) {
				continue;
			}
			if(weapons[indexPlusOffset].ammoType == ItemType.Ammo_Rocket && !isBazookaEnabled()) {
				continue;
			}
			return indexPlusOffset;
		}
		return 0;
	}

	public Weapon instanceWeaponForId(int v) {
		if(v < 0) {
			return null;
		}
		if(v >= weapons.Length) {
			return null;
		}
		// The clone is returned inactive; the caller must activate it.
		GameObject obj = weapons[v].gameObject;
		GameObject newGun = GameObject.Instantiate(obj);
		newGun.active = false;
		return newGun.GetComponent<Weapon>();
	}

	public Weapon getWeaponDefForId(int v) {
		if(v < 0) {
			return null;
		}
		if(v >= weapons.Length) {
			return null;
		}
		Weapon w = weapons[v];
		return w;
	}

	public Weapon getWeaponDefForItemType(ItemType t) {
		int id = getIndexForitemType(t);
		return getWeaponDefForId(id);
	}

	/// <summary>
	/// Returns 0 for item types with no weapon definition.
	/// </summary>
	public int getMaxClipSizeForItemType(ItemType t) {
		int id = getIndexForitemType(t);
		if(id == -1) {
			return 0;
		}
		return weapons[id].maxClip;
	}
	
	public void doFX_BulletHit(Vector3 p, Vector3 n, bool bLeaveDecal) {
		GameObject fx;
		
		
		
		// Picks the decal or no-decal impact prefab and returns silently if that prefab is not
		// assigned; the effect faces along the surface normal n.
		if(bLeaveDecal) {

			if(pfb_BImpact_SoftBody == null) {
				return;
			}
			fx = GameObject.Instantiate(pfb_BImpact_SoftBody);
		}else {
			if(pfb_BImpact_SoftBody_noDecal == null) {
				return;
			}
			fx = GameObject.Instantiate(pfb_BImpact_SoftBody_noDecal);
		}

			fx.transform.position = p;
			fx.transform.forward = n;
		
		
	}
	public void doExplosion_Interaction(Vector3 p, Character owner, bool bApplyDamage, bool bApplyForce) {
		// damage area
		float maxDistance = 12;
		for(int i = 0; i < Character.chars.Count; i ++) {
			Character c = Character.chars[i];
			Vector3 offset = (c.transform.position - p);
			float dist = offset.magnitude;
			if(dist > maxDistance) {
				continue;
			}
			float proportionalDist = Mathf.Clamp01((dist/maxDistance));
			proportionalDist = 1-proportionalDist;
			int dmg = (int)(100.0f * proportionalDist * 2.5f);
			if(bApplyDamage) {
			// Damage is applied only when requested; when applyDamage_offline returns true, the
			// owner is credited with a kill.
			if(c.applyDamage_offline(owner, dmg, ItemType.WP_Bazooka)) {
				if(owner != null) {
					owner.addKill();
				}
			}}
			// Force is applied only to characters already dead: the horizontal direction gets a y
			// of 6 and is renormalized, giving a mostly upward push of 1000 times the proximity
			// factor.
			if(bApplyForce) {
				if(!c.isAlive()) {
					Vector3 r = offset;
					r.y = 0;
					r.Normalize();
					r.y = 6;
					r.Normalize();
					c.applyRagdollForce(r * proportionalDist * 1000.0f);
				}
			}
		}
		
	
	}
	public void doFX_Explosion(Vector3 p, Vector3 n) {
		if(pfb_explosion == null) {
			return;
		}
		
		GameObject fx = GameObject.Instantiate(pfb_explosion);
		fx.transform.position = p;
		fx.transform.forward = n;
		// The explosion effect destroys itself after 2 seconds.
		RemoveAfterTime r = fx.AddComponent<RemoveAfterTime>();
		if(r != null) {
			r.timeout = 2;
		}
	}

	/// <summary>
	/// Out-of-range ids return placeholder text instead of throwing.
	/// </summary>
	internal string getNameForId(int itemId) {
		if(itemId < 0) {
			return "negative index";
		}
		if(itemId >= weapons.Length) {
			return "index overflow";
		}
		return weapons[itemId].GetComponent<Weapon>().uiName;
	}

	internal bool isWeapon(ItemType itemType) {
		int index = getIndexForitemType(itemType);
		if(index == -1) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Creates a visual rocket prefab plus a separate "Rocket" object whose Rocket component holds
	/// the visual, the owner and a speed of 40, both aligned with the ray.
	/// </summary>
	internal void doRocketAttack(Ray r, Character character, bool bImmediateExplode) {
		GameObject rocketFX = GameObject.Instantiate(Singleton.pfb_rocket);
		rocketFX.transform.position = r.origin;
		rocketFX.transform.forward = r.direction;

		GameObject rocket = new GameObject("Rocket");
		Rocket rocketScript = rocket.AddComponent<Rocket>();
		rocketScript.myFX = rocketFX;
		rocketScript.bImmediateExplode = bImmediateExplode;
		rocketScript.speed = 40;
		rocket.transform.position = r.origin;
		rocket.transform.forward = r.direction;
		rocketScript.owner = character;

	}

    
}
