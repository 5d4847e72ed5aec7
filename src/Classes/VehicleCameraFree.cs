/*
 * Orbits the main camera around this object. A click locks the cursor, and mouse movement then
 * changes yaw and pitch relative to this object's heading. The camera sits CarCameraDistance back
 * along its view direction, and the scroll wheel adjusts that distance.
 */
using UnityEngine;

public class VehicleCameraFree : MonoBehaviour {
	private bool _lockedCursor;
	public Camera Camera;
	public Vector2 CursorSensitivity = new Vector2(2f, 2f);

	public float CarCameraDistance = 6f;
	public float PlayerCameraDistance = 3f;
	public Vector2 PitchClamp = new Vector2(-89f, 89f);
	private float _pitch;
	public float Pitch {
		get { return this._pitch; }
		set {
			// Clamped to PitchClamp, ±89 by default, so the camera never points straight up or
			// down.
			this._pitch = Mathf.Clamp (value, this.PitchClamp.x, this.PitchClamp.y);
			var localEulerAngles = this.Camera.transform.localEulerAngles;
			localEulerAngles.x = this._pitch;
			this.Camera.transform.localEulerAngles = localEulerAngles;
		}
	}
	private float _yaw;
	public float Yaw {
		get { return this._yaw; }
		set {
			// Wraps into 0–360: 370 gives 10 and -30 gives 330.
			this._yaw = (value % 360f) + (value < 0 ? 360 : 0);
			var camT = this.Camera.transform;
			var localEulerAngles = camT.localEulerAngles;
			localEulerAngles.y = this._yaw;
			camT.localEulerAngles = localEulerAngles;
		}
	}
	private void Awake() {
	}


	private void Update() {
		if (this.Camera == null)
			this.Camera = Camera.main;

		// lock cursor on click, release on escape
		if (!this._lockedCursor && (Input.GetMouseButtonDown (0))) {
			this._lockedCursor = true;
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		} else if (this._lockedCursor && Input.GetKeyDown (KeyCode.Escape)) {
			this._lockedCursor = false;
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}

		var aimInput = new Vector2 (Input.GetAxisRaw ("Mouse X"), Input.GetAxisRaw ("Mouse Y"));
		if (this._lockedCursor) {
			this.Yaw += aimInput.x * this.CursorSensitivity.x;
			this.Pitch -= aimInput.y * this.CursorSensitivity.y;
		}

		// move camera
		float yaw = transform.eulerAngles.y;
		// Overrides the local angles the setters wrote: the object's world yaw plus the Yaw
		// offset, then Pitch.
		this.Camera.transform.rotation = Quaternion.AngleAxis (yaw + this.Yaw, Vector3.up) * Quaternion.AngleAxis (this.Pitch, Vector3.right);


		// Scrolling up brings the camera closer, within 2 to 32 units.
		CarCameraDistance = Mathf.Clamp (CarCameraDistance - Input.mouseScrollDelta.y, 2, 32);
		Vector3 fromPos = transform.gameObject.transform.position;
		// Stepping back along the reversed forward axis keeps the camera looking at this object's
		// origin.
		Ray r = new Ray (fromPos, -Camera.transform.forward);
		Camera.transform.position = r.GetPoint (CarCameraDistance);
	}
}
