/*
 * Lets a hinged part break off: its collider is disabled, breaking is armed after one second, and
 * on breaking the part is detached from its parent while keeping its world position.
 */
using UnityEngine;

public class VehicleBreakableJoint : MonoBehaviour
{
    private Transform originalParent;

	// Use this for initialization
	void Start () {
		Invoke("EnableBreaking", 1f);
		Collider c = GetComponent<Collider>();
		c.enabled = false;
	}

	public void EnableBreaking() {
		HingeJoint h = GetComponent<HingeJoint>();
		h.breakForce = 1500f;
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnJointBreak(float breakForce) {
		Core.DebugLog("OnJointBreak: Force " + breakForce + " on obj " + gameObject.name + "!");
        originalParent = this.transform.parent;
        transform.SetParent(null, true);
	}
}
