// Stand-in for the Unity engine: rigid bodies, joints and wheel colliders. They hold what is set;
// the simulation is the plainest gravity (see StepGravity): a body falls straight down until it
// rests on a collider, and a resting body on wheels rolls as its wheels drive and brake it (see Roll).
// Nothing else is simulated: no body turns by itself, forces and torques are not applied, joints
// never break and wheels have no grip, slip or suspension.
using System;
using System.Collections.Generic;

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

        // Gravity, after FixedUpdate: a body that is not kinematic falls straight down, its vertical
        // speed growing by gravity's 9.81 m/s² and slowed by its drag as in the engine (v *= 1 - drag·dt), until
        // the box of its colliders (its position when it has none) comes down on a solid collider
        // below it (its own hierarchy and triggers left out); there it rests with no vertical speed.
        // A body whose box already overlaps a solid across its bottom rests as well (one only touching
        // it from above, as a character standing on it, does not hold it up). Sideways velocity is held as set.
        internal static void StepGravity()
        {
            float dt = Time.deltaTime;
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (Object o in Engine.FindObjects(typeof(Rigidbody), false))
                if (!((Rigidbody)o).isKinematic) bodies.Add((Rigidbody)o);
            if (dt <= 0f || bodies.Count == 0) return;
            List<Bounds> solids = new List<Bounds>();
            List<Transform> owners = new List<Transform>();
            foreach (Object o in Engine.FindObjects(typeof(Collider), false))
                if (((Collider)o).enabled && !((Collider)o).isTrigger && ((Collider)o).WorldBox(out Bounds b)) { solids.Add(b); owners.Add(((Collider)o).transform); }
            foreach (Rigidbody rb in bodies)
            {
                Transform t = rb.transform;
                Vector3 min = t.position, max = t.position;
                bool any = false;
                foreach (Collider c in rb.GetComponentsInChildren<Collider>())
                    if (c.enabled && !c.isTrigger && c.WorldBox(out Bounds b))
                    {
                        if (!any) { min = b.min; max = b.max; any = true; }
                        min = new Vector3(Math.Min(min.x, b.min.x), Math.Min(min.y, b.min.y), Math.Min(min.z, b.min.z));
                        max = new Vector3(Math.Max(max.x, b.max.x), Math.Max(max.y, b.max.y), Math.Max(max.z, b.max.z));
                    }
                float rest = float.PositiveInfinity;
                for (int i = 0; i < solids.Count; i++)
                {
                    Bounds b = solids[i];
                    if (owners[i].IsChildOf(t) || b.max.x < min.x || b.min.x > max.x || b.max.z < min.z || b.min.z > max.z) continue;
                    if (b.max.y >= min.y && b.min.y <= min.y) rest = 0f;
                    else if (b.max.y < min.y) rest = Math.Min(rest, min.y - b.max.y);
                }
                Vector3 v = rb.velocity;
                float vy = (v.y + Physics.gravity.y * dt) * Math.Max(0f, 1f - rb.drag * dt);
                if (vy <= 0f && rest <= -vy * dt) { t.position += Vector3.down * rest; vy = 0f; v = Roll(rb, v, dt); }
                else t.position += Vector3.up * (vy * dt);
                rb.velocity = new Vector3(v.x, vy, v.z);
            }
        }

        // A resting body with wheel colliders: each wheel's motor torque pushes it along the wheel's
        // heading (force = torque / radius), each brake torque holds it back down to a stop, and the
        // body moves by its level velocity. A body without wheels keeps its velocity as set.
        static Vector3 Roll(Rigidbody rb, Vector3 v, float dt)
        {
            WheelCollider[] wheels = rb.GetComponentsInChildren<WheelCollider>();
            if (wheels.Length == 0) return v;
            Vector3 level = new Vector3(v.x, 0f, v.z);
            float brake = 0f;
            foreach (WheelCollider w in wheels)
            {
                level += w.transform.rotation * Quaternion.Euler(0f, w.steerAngle, 0f) * Vector3.forward * (w.motorTorque / w.radius / rb.mass * dt);
                brake += w.brakeTorque / w.radius / rb.mass * dt;
            }
            level = level.magnitude <= brake ? Vector3.zero : level - level.normalized * brake;
            rb.transform.position += level * dt;
            return level;
        }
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
