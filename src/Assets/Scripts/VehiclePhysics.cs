/*
 * Drives a vehicle's Rigidbody and WheelColliders from a Handling record. InitializePhysics adds
 * the Rigidbody and runs UpdateValues, which sets mass, drag, suspension, wheel size and friction
 * curves; both must run before FixedUpdate, which reads rb and handlingData. Each physics step
 * runs in a fixed order. ProcessEngine sets currentAccelPower and ProcessTranssmision sets
 * pedalThrottle and pedalBrake. Downforce follows, and each wheel then gets steering, motor
 * torque, brake torque and friction stiffness from those values. Update moves the rendered wheels
 * and track links to match the colliders.
 */
using UnityEngine;

public class VehiclePhysics : MonoBehaviour
{
	static public float SlipLimit = 0.1f;
	static public float ConstWheelDampingRate = 0.25f;
	static public float ConstApplyForceAtWheelOffset = 0.1f;
	static public float ConstMaxLowSpeed = 30;
	static public float ConstAccelerationDelta = 1;

	// links
	public Vehicle vehicle;
	public Rigidbody rb;

	// settings
	public Handling handlingData;

	// input
	public float controlHorizontal, controlVertical, controlHandbrake;
	public bool bDriftMode;

	Transform chain_left;
	Transform chain_right;

	bool bIsTank;

	public void InitializePhysics(Vehicle veh, Handling handling)
	{
		vehicle = veh;

		rb = veh.gameObject.AddComponent<Rigidbody>();
		handlingData = handling;
		UpdateValues();
	}

	void DoGearChangeEffect()
	{

	}

	public void UpdateValues()
	{
		if(handlingData == null)
			return;

		chain_left = transform.FindDeepChild("left_chain");
		chain_right = transform.FindDeepChild("right_chain");
		bIsTank = handlingData.handlingName == "Tank";

		// Drag is the handling value minus one, so a handling drag of 1 gives the Rigidbody zero
		// drag.
		rb.drag = handlingData.drag - 1;
		rb.mass = handlingData.mass;
		rb.centerOfMass = handlingData.centreOfMass;
		// Scales the tensor the Rigidbody currently holds, so each call to UpdateValues multiplies
		// it by these factors again.
		rb.inertiaTensor = new Vector3(
			rb.inertiaTensor.x * handlingData.inertiaTensorScale.x * handlingData.driveInertia,
			rb.inertiaTensor.y * handlingData.inertiaTensorScale.y * handlingData.driveInertia,
			rb.inertiaTensor.z * handlingData.inertiaTensorScale.z * handlingData.driveInertia
			);
		rb.angularDrag = handlingData.angularDrag;

		foreach (VehicleWheel wheel in vehicle.wheels)
		{
			wheel.collider.mass = handlingData.wheelMass;
			wheel.collider.wheelDampingRate = ConstWheelDampingRate;
			wheel.collider.suspensionDistance = handlingData.suspensionDistance;
			wheel.collider.forceAppPointDistance = 0;
			wheel.collider.center = Vector3.up * handlingData.wheelDistance;

			MeshFilter wheelMeshFilter = wheel.renderWheel.GetComponent<MeshFilter>();

			float wheelRadius;

			var renderBounds = wheelMeshFilter.sharedMesh.bounds;
			// Wheel radius is half the mesh height, scaled below: a 0.8 m tall mesh with
			// wheelHeightScale 1.2 gives a collider radius of 0.48 m.
			wheelRadius = renderBounds.size.y/2f;


			Vector3 s = new Vector3(handlingData.wheelWidthScale,
				handlingData.wheelHeightScale,
				handlingData.wheelHeightScale);

			wheel.renderWheel.transform.localScale = s;

			wheel.collider.radius = wheelRadius * handlingData.wheelHeightScale;

			JointSpring sp = wheel.collider.suspensionSpring;
			float a = 0;

			// Front and rear split suspensionBias: with bias 0.6, front wheels get 0.4 of
			// suspensionTargetPosition and rear wheels get 0.6.
			if(wheel.IsFront)
				a = 1 - handlingData.suspensionBias;
			else
				a = handlingData.suspensionBias;

			sp.targetPosition = handlingData.suspensionTargetPosition * a;
			sp.damper = handlingData.suspensionDamper;
			sp.spring = handlingData.suspensionSpring;
			wheel.collider.suspensionSpring = sp;

			// Both friction curves share one shape with stiffness 1; ProcessWheelTraction rewrites
			// the stiffness on every physics step.
			WheelFrictionCurve fs = wheel.collider.sidewaysFriction;
			fs.extremumSlip = 0.18f;
			fs.extremumValue = 1;
			fs.asymptoteSlip = 49.99762f;
			fs.asymptoteValue = 0.1564344f;
			fs.stiffness = 1;
			wheel.collider.sidewaysFriction = fs;

			fs.extremumSlip = 0.18f;
			fs.extremumValue = 1;
			fs.asymptoteSlip = 49.99762f;
			fs.asymptoteValue = 0.1564344f;
			fs.stiffness = 1;
			wheel.collider.forwardFriction = fs;

			// Unity substeps: a speed threshold of 5, with 4 substeps below it and 4 above it.
			wheel.collider.ConfigureVehicleSubsteps(5, 4, 4);
		}
	}

	bool ShouldSteer(VehicleWheel wheel)
	{
		return wheel.IsFront;
	}

	public float GetWheelTorque(WheelCollider wheel)
	{
		// Derived from rpm divided by the fixed timestep, scaled by the wheel's radius and mass.
		return wheel.rpm / Time.fixedDeltaTime * wheel.radius * wheel.mass;
	}

	public float FullBrakeTorque;

	public void OnStartUseBrake()
	{
		FullBrakeTorque = 0;
		foreach (VehicleWheel wheel in vehicle.wheels)
		{
			FullBrakeTorque += GetWheelTorque(wheel.collider);
		}
		// Averages over the wheels and keeps the magnitude. With no wheels, 0/0 yields NaN.
		FullBrakeTorque /= vehicle.wheels.Count;
		FullBrakeTorque = Mathf.Abs(FullBrakeTorque);
	}

	public float GetSpeedKmh()
	{
		return rb.velocity.magnitude * 3.6f;
	}

	public float GetHorizontalSpeedKmh()
	{
		Vector3 v = rb.velocity;
		v.y = 0;
		return v.magnitude * 3.6f;
	}

	int lastGear;
	int currentGear;
	float currentAccelPower;
	Vector3 baseInertiaTensor;
	/// <summary>
	/// Forward speed within ±0.1 m/s counts as stopped (0); otherwise the sign of the forward
	/// velocity component.
	/// </summary>
	public int GetMoveDirection()
	{
		float v = Vector3.Dot(rb.velocity, rb.transform.forward);

		float sens = 0.1f;

		if(Mathf.Abs(v) < sens)
			return 0;

		if(v > 0)
			return 1;
		else
			return -1;
	}

	public void ProcessEngine()
	{
		// estimate gear ratio
		float vMax = handlingData.maxVelocity;
		float vMaxMs = vMax / 3.6f;

		int gears = handlingData.gears;
		float gearKmh = vMax /gears;
		float gearSwitch = gearKmh*handlingData.gearSwitchPoint;

		float v = GetSpeedKmh();

		// Gear from speed: vMax 160, 4 gears and switch point 0.9 give 36 km/h per gear, so 80
		// km/h gives floor(2.22)+1 = gear 3, capped at the gear count.
		currentGear = (int)Mathf.Floor(v / gearSwitch);
		currentGear += 1;
		if(currentGear > gears) currentGear = gears;

		// gear change effect on upshift
		if(currentGear != lastGear)
		{
			if(currentGear > lastGear)
				DoGearChangeEffect();
		}
		lastGear = currentGear;

		// do power
		currentAccelPower = (handlingData.driveForce * 10.0f) / (currentGear) * 10;

		// apply velocity limiters
		Vector3 vv = rb.velocity;

		// Caps total speed at maxVelocity, converted from km/h to m/s, keeping the direction.
		if(vv.magnitude > vMaxMs)
		{
			rb.velocity = rb.velocity.normalized *vMaxMs;
		}
	}

	float pedalThrottle = 0;
	float pedalBrake = 0;
	public void ProcessTranssmision()
	{
		int dir = GetMoveDirection();

		// Pedals are reset every step, so zero input leaves both at 0, which ProcessWheelBrake
		// treats as coasting.
		pedalBrake = 0;
		pedalThrottle = 0;
		if(controlVertical == 0)
		{

		}
		else if(controlVertical > 0)
		{
			// Pressing toward the current direction of travel, or from a stop, is throttle;
			// pressing against it is brake. Reverse throttle is -1.
			if (dir == 1 || dir == 0)
			{
				pedalThrottle = 1;
			}
			else
			{	
				pedalBrake = 1;
			}
		}
		if(controlVertical < 0)
		{
			if(dir == -1 || dir == 0)
			{
				pedalThrottle = -1;
			}
			else
			{
				pedalBrake = 1;
			}
		}
	}

	public float GetRealSpeedKmh()
	{
		return GetSpeedKmh() * 0.7f;
	}

	float dbgRearFriction;
	float dbgFrontFriction;
	float dbgRearFrictionX;
	float dbgFrontFrictionX;

	void ProcessWheelSteer(VehicleWheel wheel)
	{
	if(ShouldSteer(wheel))
		{
			float steerDivider = 1;
			// While steering right, the left-front wheel turns to 0.6 of the angle. Otherwise the
			// right-front wheel does, including at zero input, where the product is zero anyway.
			if(controlHorizontal > 0)
			{
				if(wheel.alignment == WheelAlignment.LeftFront)
				{
					steerDivider = 0.6f;
				}
				else
				{
					steerDivider = 1.0f;
				}
			}
			else
			{
				if(wheel.alignment == WheelAlignment.RightFront)
				{
					steerDivider = 0.6f;
				}
				else
				{
					steerDivider = 1.0f;
				}
			}

			// simulate Car manier
			float absoluteMaxSteer = 90;
			float normalSteerAngle = Mathf.Min(absoluteMaxSteer, handlingData.steeringLock);

			float steerLimiter = 10;
			float speedLimiter = 200;

			float speed = GetSpeedKmh();

			// anglePower reaches 1 at 133.3 km/h. With a lock of 35 at 100 km/h it is 0.75, so the
			// usable angle is 35 + (10 - 35)*0.75 = 16.25 degrees.
			float anglePower = speed/speedLimiter;
			anglePower *= 1.5f;
			anglePower = Mathf.Clamp(anglePower, 0, 1);

			float normalUse = Mathf.LerpAngle(normalSteerAngle, steerLimiter, anglePower);

			// at low speed the full steering lock can be used
			if(speed <= ConstMaxLowSpeed || controlHandbrake > 0)
			{
				normalUse = handlingData.steeringLock;
			}

			float lerp = 0;

			// Each step moves 40% of the way toward the target when centering and 10% when
			// steering, so the wheels return faster than they turn in.
			if(controlHorizontal == 0)
				lerp = 0.4f;
			else
				lerp = 0.1f;

			// Drift mode and the handbrake override both limits above with the lock capped at 90.
			if(bDriftMode || controlHandbrake > 0)
			{
				normalUse = normalSteerAngle;
			}

			wheel.collider.steerAngle = Mathf.Lerp(wheel.collider.steerAngle, normalUse * controlHorizontal * steerDivider, lerp);
		}
	}

	void ProcessWheelMotor(VehicleWheel wheel)
	{
		float power = 0;
		// driveBias is the front share: with 0.3, front wheels get 30% of currentAccelPower and
		// rear wheels 70%, signed by pedalThrottle.
		if(wheel.IsFront)
			power = handlingData.driveBias;
		else
			power = (1 - handlingData.driveBias);

		if(pedalBrake > 0 || controlHandbrake > 0)
		{
			wheel.collider.motorTorque = 0;
		}
		else
		wheel.collider.motorTorque = currentAccelPower * power * pedalThrottle;
	}

	void ProcessWheelBrake(VehicleWheel wheel)
	{
		// Cleared every step so braking stops as soon as its condition ends.
		wheel.collider.brakeTorque = 0;
		if(pedalBrake > 0 || controlHandbrake > 0)
		{
			float power = 0;

			if(wheel.IsFront)
				power = handlingData.brakeBias;
			else
				power = (1 - handlingData.brakeBias);

			// With only the handbrake held, pedalBrake is 0, so front wheels get 0 and rear wheels
			// get controlHandbrake * 10000 alone.
			float f = pedalBrake * power * handlingData.brakeForce * 20000;
			
			// handbrake
			if(wheel.IsRear)
			{
				f += controlHandbrake * 10000;
			}

			wheel.collider.brakeTorque = f;
		}
		else
		{
			// With no pedal in use, every wheel gets a fixed 2000 brake torque, so the vehicle
			// slows when coasting.
			if(pedalBrake == 0 && pedalThrottle == 0)
			{
				wheel.collider.brakeTorque = 200 * 10;
			}
		}
	}

	void ProcessDownforce()
	{
		// Pushes along the body's down axis in proportion to speed (linear, not squared).
		rb.AddForce(-transform.up * handlingData.downForce * rb.velocity.magnitude);
	}

	float oldRotation ;
	void AutoSteer()
	{
		// Rotates the velocity by a share of this step's yaw change. Jumps of 10 degrees or more
		// are skipped, which includes the wrap between 359 and 0.
		float yRotChange = oldRotation - transform.eulerAngles.y;
		if(Mathf.Abs(yRotChange) < 10)
			rb.velocity = Quaternion.AngleAxis(yRotChange * autoSteerAmount, Vector3.up) * rb.velocity;
		oldRotation = transform.eulerAngles.y;

	}

	public float brakeDrag = 1;
	public float autoSteerAmount = 0.5f;

	public float frontWheelStiffDelta = 0.8f;
	public float frontTracDelta = 0.6f;

	public float xStifnessConst = 1;
	public float yStifnessConst = 1;

	float traveled = 0;
	void ProcessWheelTraction(VehicleWheel wheel)
	{
		float x = handlingData.tractionMultiplier;

		float traction = handlingData.tractionLoss;

		if(wheel.IsRear)
		{
			Vector3 pos = wheel.renderWheel.transform.position;
			Vector3 basePos = transform.position;
			// The force point sits at the wheel's horizontal position but at the body's height.
			pos.y = basePos.y;

			if(controlHandbrake > 0)
			{
				float sign;
				// Yaw rates under 0.1 rad/s give no handbrake force. Above that, the force pushes
				// sideways against the yaw direction, scaled by speed/100: 500*10 at 50 km/h gives
				// 2500.
				if(Mathf.Abs(rb.angularVelocity.y) < 0.1f)
				{
					sign = 0;
				}
				else
				{
					sign = Mathf.Sign(rb.angularVelocity.y);
				}

				float v = GetSpeedKmh();
				float maxSpeed = 100;
				float pow = v / maxSpeed;


				rb.AddForceAtPosition(transform.right * -(handbrakePower*10) * sign * pow * controlHandbrake, pos);
			}
			else
			{
				if(handlingData.handlingName == "Tank")
				{
					// - low speed
					if(GetSpeedKmh() < 10)
					{
						// Below 10 km/h a tank turns by setting its rotation directly, 0.5 degrees
						// per step at full input, and advances traveled so the tracks animate.
						lowSpeedTankRot.x = rb.transform.eulerAngles.x;
						lowSpeedTankRot.y = rb.transform.eulerAngles.y + controlHorizontal * 0.5f;
						lowSpeedTankRot.z = rb.transform.eulerAngles.z;
						rb.transform.eulerAngles = lowSpeedTankRot;

						traveled += controlHorizontal * Time.deltaTime * 45;
					}
					else
					{
						// Runs once per rear wheel, so the steering force is applied that many
						// times per step.
						rb.AddForceAtPosition(transform.right * -(handlingData.steerForce *10) * controlHorizontal, pos);
					}
				}
				else
				{
					rb.AddForceAtPosition(transform.right * -(handlingData.steerForce *10) * controlHorizontal, pos);
				}
			}
		}
		WheelHit hit;
		wheel.collider.GetGroundHit(out hit);

		float f = xStifnessConst;
		float f2 = yStifnessConst;

		float bias = handlingData.tractionBias;

		float normalRange = 0.05f;
		// tractionBias shifts by 0.05 against the driven axle. tractionBias 0.5 with driveBias 0.6
		// gives 0.45: front 0.45, rear 0.55, so stiffness is 0.9 and 1.1 with multiplier 1.
		if(handlingData.driveBias > 0.5f)
		{
			bias -= normalRange;
		}
		else if(handlingData.driveBias < 0.5f)
		{
			bias += normalRange;
		}

		if(wheel.IsFront)
			bias = bias;
		else
			bias = 1 - bias;

		bias = Mathf.Clamp(bias, 0, 1);

		f *= bias;
		f2 *= bias;

		f *= 2 * x;
		f2 *= 2 * x;

		// Stiffness drops by the tractionLoss factor once either slip reaches SlipLimit.
		if (Mathf.Abs(hit.forwardSlip) >= SlipLimit ||
		    Mathf.Abs(hit.sidewaysSlip) >= SlipLimit)
		{
			f *= traction;
			f2 *= traction;
		}
		
		WheelFrictionCurve curve = wheel.collider.sidewaysFriction;
		
		curve.extremumSlip = 0.18f;
		curve.extremumValue = 1;
		curve.asymptoteSlip = 49.99762f;
		curve.asymptoteValue = 0.1564344f;
		curve.stiffness = f2;
		wheel.collider.sidewaysFriction = curve;

		curve.extremumSlip = 0.18f;
		curve.extremumValue = 1;
		curve.asymptoteSlip = 49.99762f;
		curve.asymptoteValue = 0.1564344f;
		curve.stiffness = f;
		wheel.collider.forwardFriction = curve;
	
		// rear
		if(wheel.IsRear)
		{
			// Keeps the last stiffness values computed for each axle.
			dbgRearFriction = f2;
			dbgRearFrictionX = f;
		}
		else
		{
			dbgFrontFriction = f2;
			dbgFrontFrictionX = f;
		}
	}

	void FixedUpdate()
	{
		// Order matters: the wheel methods read currentAccelPower and the pedals set by the first
		// two calls on this same step.
		ProcessEngine();
		ProcessTranssmision();

		ProcessDownforce();

		foreach (VehicleWheel wheel in vehicle.wheels)
		{
			ProcessWheelSteer(wheel);
			ProcessWheelMotor(wheel);
			ProcessWheelBrake(wheel);
			ProcessWheelTraction(wheel);
		}
	}

	Vector3 lowSpeedTankRot = Vector3.zero;

	public float handbrakePower = 500;

	public float lerpSpeed = 0.1f;

	void Update()
	{
		if(vehicle.wheels.Count > 0)
			traveled += vehicle.wheels[0].collider.rpm * Time.deltaTime;

		Quaternion q = Quaternion.identity;

		foreach (VehicleWheel wheel in vehicle.wheels)
		{
			if (wheel.renderWheel != null)
			{
				// Rear wheels keep their pose while the handbrake is held.
				if(wheel.IsRear && controlHandbrake > 0)
				{
					// rear wheels keep their pose while the handbrake is held
				}
				else if(bIsTank)
				{
					Vector3 p;
					wheel.collider.GetWorldPose(out p, out q);

					q = Quaternion.Euler(traveled, 0, 0);

					wheel.renderWheel.transform.position = p;
					wheel.renderWheel.transform.localRotation = q;
				}
				else
				{
					Vector3 rightWheelOffset = Vector3.zero;
					if(wheel.IsLeftHand)
					{
						rightWheelOffset *= -1;
					}

					Vector3 p;
					wheel.collider.GetWorldPose(out p, out q);

					wheel.renderWheel.transform.position = p + rightWheelOffset;
				
					if(wheel.IsLeftHand)
					{
						// Left-hand wheel meshes are turned 180 degrees about Y.
						q *= Quaternion.Euler(0, 180, 0);
					}
				
					wheel.renderWheel.transform.rotation = q;
				}
			}

			// Runs inside the wheel loop, so leaf track links end the frame with the last rotation
			// read; q stays identity until a pose is read.
			if(chain_left != null)
			{
				for(int i = 0; i < chain_left.childCount; i++)
				{
					var t = chain_left.GetChild(i);
					if(t.childCount != 0)
						continue;
					t.localRotation = q;
				}
			}
			if(chain_right != null)
			{
				for(int i = 0; i < chain_right.childCount; i++)
				{
					var t = chain_right.GetChild(i);
					if(t.childCount != 0)
						continue;
					t.localRotation = q;
				}
			}
		}
	}
}
