using UnityEngine;

// A thrown grenade: flies under gravity until it hits something, stops there, and explodes when its fuse runs out.
public class ThrownGrenade : MonoBehaviour {
	public Vector3 velocity;
	public Character owner;
	float timeLeft = 3;

	void Update() {
		timeLeft -= Time.deltaTime;
		if(timeLeft < 0) {
			WeaponManager.Singleton.doFX_Explosion(transform.position, Vector3.up);
			WeaponManager.Singleton.doExplosion_Interaction(transform.position, owner, true, true);
			Destroy(gameObject);
			return;
		}
		if(velocity == Vector3.zero) {
			return;
		}
		velocity += Physics.gravity * Time.deltaTime;
		Ray r = new Ray(transform.position, velocity);
		float step = velocity.magnitude * Time.deltaTime;
		RaycastHit rh;
		if(Physics.Raycast(r, out rh, step, Character.shootableMaskInteger)) {
			transform.position = rh.point;
			velocity = Vector3.zero;
			return;
		}
		transform.position = r.origin + r.direction * step;
	}
}
