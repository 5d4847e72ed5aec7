/*
 * Drives a player-controlled armed vehicle. Start builds the wheel list and a looping engine
 * sound, hands physics to an added VehiclePhysics component, and registers with the interaction
 * system so the local player can enter through the driver's door. Each frame, Update checks for
 * drowning or falling out of the world and parents the vehicle to tagged platforms below it. While
 * an owner is seated, it also turns the turret toward targetTurretRot, raises or lowers the gun
 * toward the point under the screen centre, and counts down the reload timer that onAttackHeld
 * sets. Damage goes through applyDamage_offline; reaching zero starts an explosion coroutine that
 * ejects the owner and swaps to the damaged material, which repairTank reverses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Pairs a wheel's collider with its visible mesh. alignment is a flag set, so the Is* properties
/// test single bits and one wheel can be both Left and Front.
/// </summary>
public class VehicleWheel {
	public WheelAlignment alignment;
	public GameObject renderWheel;
	public WheelCollider collider;
	public bool IsLeftHand { get { return (alignment & WheelAlignment.Left) == WheelAlignment.Left; } }
	public bool IsRightHand { get { return (alignment & WheelAlignment.Right) == WheelAlignment.Right; } }
	public bool IsFront { get { return (alignment & WheelAlignment.Front) == WheelAlignment.Front; } }
	public bool IsMid { get { return (alignment & WheelAlignment.Mid) == WheelAlignment.Mid; } }
	public bool IsRear { get { return (alignment & WheelAlignment.Rear) == WheelAlignment.Rear; } }
}

public class Vehicle : MonoBehaviour, Interactionable  {
	public TankDef td;
	public Transform ped_frontseat;
	public Transform ped_backseat;
	/// <summary>
	/// Each entry holds an intact object (ok), an optional damaged object (dam), a type and a name.
	/// Door entries are looked up by name prefix when placing a character beside a seat.
	/// </summary>
	public List<VehicleComponent> components = new List<VehicleComponent> ();
	public List<VehicleWheel> wheels = new List<VehicleWheel> ();
	public Character owner;
	/// <summary>
	/// Shared maximum used for the starting health, repairTank and getHealthFrac. Changing it later
	/// does not alter a curHealth that is already set.
	/// </summary>
	public static int TANK_HEALTH = 2500;
	public int curHealth = TANK_HEALTH;
	public Transform turret;
	public Transform gun;
	public float turretSpeed = 30f;
	public float gunSpeed = 120f;
	public Transform tag_muzzle;
	/// <summary>
	/// Read as a world-space yaw in degrees; Update subtracts the hull's yaw to turn it into the
	/// turret's local yaw.
	/// </summary>
	public float targetTurretRot;
	public float targetGunRot;
	/// <summary>
	/// Seconds until the next shot. onAttackHeld sets it to 1, and Update lowers it only while an
	/// owner is seated.
	/// </summary>
	public float reloadTimeLeft;
	AudioSource source;
	Rigidbody rb;
	/// <summary>
	/// Fires at most once per reload: a positive timer returns early, otherwise a rocket ray leaves
	/// the muzzle along its forward axis. The timer is reset even when there is no muzzle, so
	/// holding the button still paces attempts.
	/// </summary>
	public void onAttackHeld() {
		if (reloadTimeLeft > 0f)  {
			return;
		}
		if (tag_muzzle != null) {
			Ray ray = new Ray ();
			ray.origin = tag_muzzle.transform.position;
			ray.direction = tag_muzzle.transform.forward;
			WeaponManager.Singleton.doRocketAttack (ray, owner, false);
			if (owner != null) {
				owner.chrAudio.OnTankShoot ();
			}
		}

		reloadTimeLeft = 1f;
	}

	public void RemoveAllComponentsNameStartsWith(string name) {
		// Walks backwards so RemoveAt does not shift entries still to be visited. Matching uses
		// the ok object's name, and entries whose ok object is already gone are kept.
		for(int i=components.Count-1; i>=0; i--) {
			VehicleComponent go = components [i];
			if (go.ok != null) {
				if (go.ok.name.StartsWith (name)) {
					UnityEngine.Object.Destroy (go.ok);
					if (go.dam != null) {
						UnityEngine.Object.Destroy (go.dam);
					}
					components.RemoveAt (i);
				}
			}
		}
	}

	private Vector3 GetNearVehiclePosition() {
		return gameObject.transform.position + new Vector3(0, 2, 0);
	}

	private void Start()
	{
		td = GetComponent<TankDef>();

		source = gameObject.AddComponent<AudioSource>();
		source.loop = true;
		source.spatialBlend = 1f;
		source.reverbZoneMix = 1f;
		source.dopplerLevel = 0f;
		source.maxDistance = 50f;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.clip = GetComponent<Handling>().engineSound;
		source.Play();

		// the wheels of the model: each WheelCollider with its mesh, aligned by where it stands
		foreach (WheelCollider wc in GetComponentsInChildren<WheelCollider> ()) {
			// The sign of local x picks Left or Right and the sign of local z picks Front or Rear.
			// For example, a collider at local (-0.8, 0, 1.4) becomes Left|Front. An x of exactly
			// 0 counts as Right and a z of 0 as Rear; Mid is never set here.
			Vector3 p = transform.InverseTransformPoint (wc.transform.position);
			VehicleWheel wheel = new VehicleWheel ();
			wheel.alignment = (p.x < 0 ? WheelAlignment.Left : WheelAlignment.Right) | (p.z > 0 ? WheelAlignment.Front : WheelAlignment.Rear);
			wheel.collider = wc;
			// Expects a MeshFilter on the collider or one of its children; the first one found
			// becomes the rendered wheel.
			wheel.renderWheel = wc.GetComponentInChildren<MeshFilter> ().gameObject;
			wheels.Add (wheel);
		}
		// Placed after the wheel loop, so wheels is complete when this vehicle is handed to
		// VehiclePhysics.
		gameObject.AddComponent<VehiclePhysics> ().InitializePhysics (this, GetComponent<Handling> ());

		// Paired with the unregister in OnDestroy; both are skipped when no interaction system
		// exists.
		if (System_Interaction.singleton != null) {
			System_Interaction.singleton.RegisterInteraction (this);
		}
	}

	void OnDestroy() {
		if (System_Interaction.singleton != null) {
			System_Interaction.singleton.UnregisterInteraction (this);
		}
	}

	public GameObject GetTarget() {
		return gameObject;
	}

	public Vector3 GetInteractionablePosition() {
		// The interaction point is the driver's door position for seat 0, or 2 units above the
		// origin when no left-front door is found.
		return GetNearVehiclePositionForSeat (0);
	}

	public string GetHint() {
		return "ENTER";
	}

	public InteractionIconType GetInteractionIcoType() {
		return InteractionIconType.Door;
	}

	// a vehicle without a driver takes the local player into the driver's seat
	public bool GetState() {
		return owner == null;
	}

	public void OnLocalPlayerInteraction() {
		PlayerCharacter.Singleton.ch.warpToVehicle (this, 0);
	}

    /// <summary>
    /// Seats 0–3 map to the door prefixes door_lf, door_rf, door_lr and door_rr. The result is 0.9
    /// units outside that door along its right axis, subtracted for left doors and added for right
    /// ones. The first matching door decides: if its intact object is missing, the loop stops. Any
    /// other seat number or a missing door falls back to 2 units above the vehicle's origin.
    /// </summary>
    public Vector3 GetNearVehiclePositionForSeat(int seat)
    {
        float dist = 0.9f;
        foreach (VehicleComponent com in components)
		{
            if (com.type == VehicleComponentType.Door)
			{
                if (seat == 0) // FL
                {
                    if (com.name.StartsWith("door_lf"))
                    {
                        if (com.ok == null)
                        {
                            break;
                        }

                        Vector3 pos = com.ok.transform.position;
						pos -= com.ok.transform.right * dist;

						return pos;
                    }
                }
                else
                if (seat == 1)
                {
                    if (com.name.StartsWith("door_rf"))
                    {
                        if (com.ok == null)
                        {
                            break;
                        }

                        Vector3 pos = com.ok.transform.position;
						pos += com.ok.transform.right * dist;

						return pos;
                    }
                }
                else
                if (seat == 2)
                {
                    if (com.name.StartsWith("door_lr"))
                    {
                        if (com.ok == null)
                        {
                            break;
                        }

                        Vector3 pos = com.ok.transform.position;
						pos -= com.ok.transform.right * dist;

						return pos;
                    }
                }
                else
                if (seat == 3)
                {
                    if (com.name.StartsWith("door_rr"))
                    {
                        if (com.ok == null)
                        {
                            break;
                        }

                        Vector3 pos = com.ok.transform.position;
						pos += com.ok.transform.right * dist;

						return pos;
                    }
                }
            }
		}
		return GetNearVehiclePosition();
    }

    /// <summary>
    /// Only two seat markers exist, and left seats mirror the marker's local x. A front marker at
    /// (0.5, 0.6, 0.2) gives seat 0 at (-0.5, 0.6, 0.2) and leaves seat 1 unchanged. Negative
    /// seats, seats above 3 and missing markers all give Vector3.zero.
    /// </summary>
    public Vector3 GetSeatLocalPosition(int seat)
    {
        if (seat < 2)
        { // front row
            if (ped_frontseat == null)
            {
                return Vector3.zero;
            }
            if (seat == 0) {
                
                Vector3 pos = ped_frontseat.localPosition;
                pos.x = -pos.x; // left seat
                return pos;
            }
            else if (seat == 1)
            {
                Vector3 pos = ped_frontseat.localPosition;
                return pos;
            }
        }
        if (seat >= 2)
        { // back row
            if (ped_backseat == null)
            {
                return Vector3.zero;
            }
            if (seat == 2)
            {
                Vector3 pos = ped_backseat.localPosition;
                pos.x = -pos.x; // left seat
                return pos;
            }
            else if (seat == 3)
            {
                Vector3 pos = ped_backseat.localPosition;
                return pos;
            }
        }
        return Vector3.zero;
    }

	public void OnTriggerEnter(Collider other) {
		// Forwards trigger contacts to the seated owner's player controller; nothing happens when
		// the owner has no controller.
		if (owner != null && owner.myPC != null) {
			owner.myPC.OnTriggerEnter (other);
		}
	}

	/// <summary>
	/// Scales gun speed by how far off the aim is. Absolute values up to 3 give a linear fraction
	/// (1.5 gives 0.5), and anything above 3 gives 1.
	/// </summary>
	public static float calcMult(float a){
		float angleLimit = 3f;
		a = Mathf.Abs (a);
		if (a > angleLimit) {
			return 1f;
		}
		float mult = a / angleLimit;
		return mult;
	}

	public void Update() {
		// A near-zero game speed counts as paused and skips the whole frame, camera update
		// included.
		if (System_Main.gameSpeed< 0.01f) {
			return;
		}

		if (rb == null) {
			rb = this.GetComponent<Rigidbody>();
		}

		if (rb != null) {
			// Engine pitch rises with speed: 1 at rest and 2.5 at 60 units per second.
			source.pitch = 1f + 1.5f * (rb.velocity.magnitude / 60f);
		}

		if (System_Water.isWaterEnabled ()) {
			// Sinking one unit below the water surface, or dropping below y = -100 when there is
			// no water, deals 1000 fall damage every frame. The default 2500 health reaches zero
			// on the third frame (1500, 500, -500). In water, the owner is also removed.
			float waterLevel = System_Water.singleton.waterManager.waterLevel - 1f;
			if (waterLevel > transform.position.y) {
				// kill player here
				applyDamage_offline (null, 1000, ItemType.Fall);
				if (owner != null) {
					owner.removeFromVehicle ();
				}
			}
		} else {
			Vector3 p = transform.position;
			if (p.y < -100f) {
				// kill player here
				applyDamage_offline(null, 1000, ItemType.Fall);
			}
		}
		// raycast down
		Ray checkRay = new Ray(this.transform.position + Vector3.up, -Vector3.up);
		RaycastHit hitInfo;
		// Casts 2 units down from 1 unit above the origin, against layer mask 1. A hit tagged
		// Platform parents the vehicle to it so it rides along; any other hit, or no hit, detaches
		// it.
		if (Physics.Raycast(checkRay, out hitInfo, 2f, 1))
		{
			// artifical platform (for moving objects, elevators etc) making
			if (hitInfo.collider.gameObject.CompareTag("Platform"))
			{
				transform.SetParent(hitInfo.collider.gameObject.transform);
			}
			else
			{
				transform.SetParent(null);
			}
		}
		else
		{
			transform.SetParent(null);
		}


		if (owner != null) {
			// A dead owner is removed, and the rest of the frame is skipped, including the reload
			// countdown and the camera.
			if (!owner.isAlive ()) {
				owner.removeFromVehicle ();
				return;
			}

			owner.updateSpecialConditions ();
			owner.recalcEyes ();

			if (turret != null) {
				Vector3 rot = turret.localEulerAngles;
				// MoveTowardsAngle takes the shortest way round and limits the turn to turretSpeed
				// degrees per second, 30 by default.
				float target = targetTurretRot - transform.eulerAngles.y;
				float newAngle = Mathf.MoveTowardsAngle (
					rot.y,
					target,
					Time.deltaTime * turretSpeed
				);

				rot.y = newAngle;
				turret.localEulerAngles = rot;
			}

			if (gun != null && owner != null && owner.myPC != null) {
				// Aims at whatever lies under the screen centre within 1000 units, using mask 513.
				// With no hit, the gun keeps its current elevation.
				Ray ray = UnityEngine.Camera.main.ViewportPointToRay (new Vector3 (0.5f, 0.5f, 0.5f));
				RaycastHit hit;
				Physics.Raycast (ray, out hit, 1000, 513);

				// target rot magic
				if (hit.collider != null) {

					Vector3 targetDir = hit.point - tag_muzzle.transform.position;
					targetDir.Normalize ();

					Vector3 forward = tag_muzzle.transform.forward;

					// Compares the y components of the target direction and the muzzle's forward.
					// Asin turns the gap into degrees, and subtracting it from local x tilts the
					// gun up toward a higher target, since a negative x rotation lifts the forward
					// axis.
					float dotY = targetDir.y - forward.y;

					Vector3 rot = gun.localEulerAngles;

					// dotY lies between -2 and 2, so the multiplier never reaches 1. For example,
					// a dotY of 0.3 moves the gun at 10% of gunSpeed.
					float localMult = calcMult(dotY);
					float changer = Mathf.Asin (dotY) * Mathf.Rad2Deg;
					rot.x = Mathf.MoveTowardsAngle (rot.x, rot.x -
					changer, Time.deltaTime * gunSpeed * localMult);

					// Local Euler angles come back in 0–360, so they are mapped to -180..180
					// before clamping to ±25 degrees. Without this step, 350 (that is, -10) would
					// be clamped to 25.
					if (rot.x < -180) {
						rot.x += 360;
					}
					if (rot.x > 180) {
						rot.x -= 360;
					}
					float padUp = 25f;
					float padDown = -25f;
					if (rot.x < padDown) {
						rot.x = padDown;
					}
					if (rot.x > padUp) {
						rot.x = padUp;
					}
					gun.localEulerAngles = rot;
				}
			}
			// The timer may overshoot below zero by one frame; onAttackHeld only checks for a
			// value above 0.
			if (reloadTimeLeft >= 0) {
				reloadTimeLeft -= Time.deltaTime;
			}
		}
		if (owner != null && owner.myPC != null) {
			// The player camera is updated after all vehicle transforms for this frame are set.
			owner.myPC.updatePlayerCam ();
		}
	}

	public GameObject GetWheel(int i) {
		return new GameObject();
	}

	public int GetWheelCount() {
		return wheels.Count;
	}

	internal Ray getMuzzleRay()
	{
		Ray r = new Ray ();
		// Uses Unity's object-to-bool test, so a destroyed muzzle also falls back to the hull's
		// position and forward axis.
		if (tag_muzzle) {
			r.origin = tag_muzzle.transform.position;
			r.direction = tag_muzzle.transform.forward;
			return r;
		}
		r.origin = transform.position;
		r.direction = transform.forward;
		return r;
	}

	internal bool isArmed()
	{
		// Only a vehicle with a turret counts as armed, whether or not a muzzle exists.
		if (turret != null) {
			return true;
		}
		return false;
	}

	public bool isDestroyed() {
		return curHealth <= 0;
	}

	/// <summary>
	/// Only bazooka and fall damage apply; other item types, and any hit on a vehicle already at
	/// zero, are ignored. Crossing zero starts the explosion once and clamps health to 0, so later
	/// hits return early. The owner is told of every applied change.
	/// </summary>
	internal void applyDamage_offline(Character oh, int dmg, ItemType atkWpn)
	{
		if (curHealth <= 0)
			return;

		switch (atkWpn) {			
		
			case ItemType.WP_Bazooka:
			case ItemType.Fall:
				curHealth -= dmg;
				if (curHealth <= 0) {
					doTankExplosion ();
					if (atkWpn == ItemType.Fall) {
						System_UINotification.SafeShow ("Your has fallen outside the world!");
					} else {
						System_UINotification.SafeShow ("Your tank has been damaged! You can repair it in Extras menu (tap GREEN ICON at the bottom of the screen).");
					}

					curHealth = 0;
				}
				if (owner != null) {
					owner.onHealthChange ();
				}
				break;
		}
	}

	public void doTankExplosion() {
		StartCoroutine ("doExplosionAnimation");
	}

	/// <summary>
	/// Spawns two explosion effects every 0.25 s for ten rounds: one centred, one jittered up to 1
	/// unit forward or back and 0.5 sideways. It waits out pauses and stops early if the vehicle is
	/// destroyed or repaired. Only a full run ejects the owner and applies the damaged material.
	/// </summary>
	public IEnumerator doExplosionAnimation() {
		for(int i = 0; i < 10; i++) {
			WeaponManager.Singleton.doFX_Explosion (transform.position + Vector3.up, Vector3.up);
			float front = UnityEngine.Random.RandomRange (-1f, 1f);
			float side = UnityEngine.Random.RandomRange (-0.5f, 0.5f);
			WeaponManager.Singleton.doFX_Explosion (transform.position + Vector3.up + transform.right * side + transform.forward * front, Vector3.up);

			if (this == null || gameObject == null) {
				yield break;
			}
			yield return new WaitForSeconds (0.25f);

			while (System_Main.gameSpeed<0.01f)
						{
							yield return new WaitForEndOfFrame ();
						}

			if (curHealth > 0) {
				Debug.Log("Player fixed tank during explosion!");
				yield break;
			}
		}

		if (owner != null) {
			owner.removeFromVehicle ();
		}

		if (td != null) {
			setMaterial (td.mat_damaged);
		}
	}

	void setMaterial(Material mat) {
		MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer> ();
		foreach(MeshRenderer r in renderers) {
			// Only renderers on the Vehicle layer are recoloured. Assigning sharedMaterial swaps
			// the asset reference instead of creating a per-renderer copy.
			if (r.gameObject.layer != LayerMask.NameToLayer ("Vehicle")) {
				continue;
			}
			r.sharedMaterial = mat;
		}
	}

	public void repairTank() {
		// Restores full health. If this runs during the explosion coroutine, its health check ends
		// that coroutine before the damaged material is applied.
		curHealth = TANK_HEALTH;
		if (td != null) {
			setMaterial (td.mat_working);
		}
		if (owner != null) {
			owner.onHealthChange ();
		}
	}

	internal float getHealthFrac()
	{
		// Converting to float before dividing avoids integer division: 1250 / 2500 gives 0.5
		// instead of 0.
		float ret = curHealth;
		ret = ret / TANK_HEALTH;
		return ret;
	}

	internal Vector3 GetTankTurretCommanderLocalPos()
	{
		return Vector3.up * 0f;
	}
}
