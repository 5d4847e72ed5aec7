using UnityEngine;

// handling data of a vehicle model (after GTA handling lines), read by VehiclePhysics and Vehicle
public class Handling : MonoBehaviour
{
	public string handlingName;
	public AudioClip engineSound;

	// body
	public float mass;
	public float drag;
	public float angularDrag;
	public Vector3 centreOfMass;
	public Vector3 inertiaTensorScale = Vector3.one;
	public float driveInertia = 1;
	public float downForce;

	// wheels and suspension
	public float wheelMass;
	public float wheelDistance;
	public float wheelWidthScale = 1;
	public float wheelHeightScale = 1;
	public float suspensionDistance;
	public float suspensionSpring;
	public float suspensionDamper;
	public float suspensionTargetPosition;
	public float suspensionBias;

	// engine and transmission
	public float maxVelocity;
	public int gears;
	public float gearSwitchPoint;
	public float driveForce;
	public float driveBias;

	// brakes, steering, traction
	public float brakeForce;
	public float brakeBias;
	public float steeringLock;
	public float steerForce;
	public float tractionMultiplier = 1;
	public float tractionLoss;
	public float tractionBias;
}
