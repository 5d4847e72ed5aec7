/*
 * Each frame it casts a ray one frame's travel ahead and explodes at the hit point when something
 * lies within that step. After 5 s, or at once with bImmediateExplode, it explodes where it is.
 * Otherwise it moves the step and carries myFX along.
 */
using UnityEngine;

// The bazooka's (and tank's) projectile: flies forward until it hits something, then explodes.
public class Rocket : MonoBehaviour {
	public GameObject myFX;
	public bool bImmediateExplode;
	public float speed;
	public Character owner;
	float timeLeft = 5;

	void Update() {
		Ray r = new Ray(transform.position, transform.forward);
		float step = speed * Time.deltaTime;
		RaycastHit rh;
		// Testing the step before moving keeps a fast rocket from passing through objects between
		// frames.
		if(Physics.Raycast(r, out rh, step, Character.shootableMaskInteger)) {
			explode(rh.point, rh.normal);
			return;
		}
		timeLeft -= Time.deltaTime;
		if(bImmediateExplode || timeLeft < 0) {
			// With no surface here, the normal points back along the flight.
			explode(r.origin, -r.direction);
			return;
		}
		transform.position = r.origin + r.direction * step;
		myFX.transform.position = transform.position;
	}

	void explode(Vector3 p, Vector3 n) {
		WeaponManager.Singleton.doFX_Explosion(p, n);
		WeaponManager.Singleton.doExplosion_Interaction(p, owner, true, true);
		CharacterAudio.OnWeaponHit(owner.bLocalPlayer, ItemType.WP_Bazooka, null, p);
		// myFX is destroyed with the rocket, since it is a separate object only moved along each
		// frame.
		Destroy(myFX);
		Destroy(gameObject);
	}
}
