// Stand-in for the Unity engine: rigid bodies, joints and wheel colliders. They hold what is set;
// nothing is simulated: no body falls, moves or turns by itself, forces and torques are not applied,
// velocity is what was last set, joints never break and wheels touch no ground.
namespace UnityEngine
{
    public enum ForceMode { VelocityChange = 2, Acceleration = 5 }
    public enum CollisionDetectionMode { Continuous = 1, ContinuousDynamic = 2 }
    public enum RigidbodyConstraints { FreezeRotation = 112 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public Vector3 centerOfMass { get; set; }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public void AddForce(Vector3 force) { }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { }
        public void AddTorque(Vector3 torque, ForceMode mode) { }
    }

    public enum JointProjectionMode { PositionAndRotation = 1 }

    public class Joint : Component
    {
        public bool enablePreprocessing { get; set; } = true;
        public float breakForce { get; set; } = float.PositiveInfinity;
    }
    public class HingeJoint : Joint { }
    public class CharacterJoint : Joint
    {
        public bool enableProjection { get; set; }
    }
    public class ConfigurableJoint : Joint
    {
        public JointProjectionMode projectionMode { get; set; }
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip { get; set; }
        public float extremumValue { get; set; }
        public float asymptoteSlip { get; set; }
        public float asymptoteValue { get; set; }
        public float stiffness { get; set; }
    }

    public struct WheelHit
    {
        public float forwardSlip { get; }
        public float sidewaysSlip { get; }
    }

    // A wheel is no solid for rays (it has no box), as in the engine. It never turns (rpm 0) and finds
    // no ground; its pose is at the end of its suspension, turned by its steer angle.
    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float mass { get; set; } = 20f;
        public float wheelDampingRate { get; set; } = 0.25f;
        public float suspensionDistance { get; set; } = 0.3f;
        public float forceAppPointDistance { get; set; }
        public JointSpring suspensionSpring { get; set; }
        public WheelFrictionCurve forwardFriction { get; set; }
        public WheelFrictionCurve sidewaysFriction { get; set; }
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        public float rpm { get { return 0f; } }

        // Sub-steps only tune a simulation, which there is none of.
        public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold) { }
        public bool GetGroundHit(out WheelHit hit) { hit = default(WheelHit); return false; }
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.TransformPoint(center) - transform.up * suspensionDistance;
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }
    }
}
