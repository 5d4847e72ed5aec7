// Stand-in for the Unity engine: physics queries, colliders, rays, bounds and layers.
// Nothing is simulated: colliders do not push each other and no contact or trigger message is sent.
// Rays test against the axis-aligned world bounds of the enabled colliders of active objects on the
// masked layers, nearest first; as in the engine, a ray that starts inside a collider does not hit it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 dir;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
        public Vector3 GetPoint(float distance) { return origin + dir * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 min { get { return center - size * 0.5f; } }
        public Vector3 max { get { return center + size * 0.5f; } }
        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        }
    }

    // The project's layer names live in its settings, which the repo does not hold. Two are pinned by
    // the scripts, which use them by number as well: "GhostPlaneLayer" 19 (BuildSystem casts 1 << 19 at
    // what it puts on it) and "Hitboxes" 20 (Character takes a hit on layer 20 as a hit on what it puts
    // on "Hitboxes"). Any other name takes the next free user layer, from 8, when first asked for.
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "GhostPlaneLayer", 19 }, { "Hitboxes", 20 },
        };

        public static int NameToLayer(string layerName)
        {
            if (!layers.TryGetValue(layerName, out int layer))
            {
                for (layer = 8; layers.ContainsValue(layer); layer++) { }
                layers[layerName] = layer;
            }
            return layer;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) mask |= 1 << NameToLayer(n);
            return mask;
        }
    }

    public static class Physics
    {
        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        // Trigger messages, after FixedUpdate: a trigger collider and another collider whose world
        // boxes overlap, one of them moved by a Rigidbody or a CharacterController, send
        // OnTriggerEnter(other) to both objects when the overlap begins and OnTriggerExit when it ends.
        internal static void StepTriggers()
        {
            List<Collider> all = new List<Collider>();
            foreach (Object o in Engine.FindObjects(typeof(Collider), false))
                if (((Collider)o).enabled && ((Collider)o).WorldBox(out Bounds unused)) all.Add((Collider)o);
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider a in all)
                foreach (Collider b in all)
                {
                    if (!a.isTrigger || a == b || (b.isTrigger && b.GetInstanceID() < a.GetInstanceID())) continue;
                    if (!Moved(a) && !Moved(b)) continue;
                    a.WorldBox(out Bounds ba); b.WorldBox(out Bounds bb);
                    if (ba.Intersects(bb)) now.Add(new KeyValuePair<Collider, Collider>(a, b));
                }
            foreach (KeyValuePair<Collider, Collider> p in now)
                if (!touching.Contains(p)) Send(p, "OnTriggerEnter");
            foreach (KeyValuePair<Collider, Collider> p in new List<KeyValuePair<Collider, Collider>>(touching))
                if (!now.Contains(p) && p.Key && p.Value) Send(p, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }
        static bool Moved(Collider c) { return c is CharacterController || c.GetComponentInParent<Rigidbody>() != null; }
        static void Send(KeyValuePair<Collider, Collider> p, string message)
        {
            Engine.SendMessage(p.Key.gameObject, message, p.Value);
            if (p.Key && p.Value) Engine.SendMessage(p.Value.gameObject, message, p.Key);
        }
        internal static void ClearTriggers() { touching.Clear(); }

        const int DefaultRaycastLayers = ~(1 << 2);

        // The engine's default gravity, as the project's physics settings leave it.
        public static Vector3 gravity { get { return new Vector3(0f, -9.81f, 0f); } }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Hits(ray, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Hits(ray, maxDistance, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        internal static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Object o in Engine.FindObjects(typeof(Collider), false))
            {
                Collider c = (Collider)o;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.WorldBox(out Bounds b)) continue;
                if (Enter(ray, b, out float d, out Vector3 n) && d <= maxDistance)
                    hits.Add(new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        // Where the ray enters the box (slab test); false when it misses, or starts inside the box.
        static bool Enter(Ray ray, Bounds b, out float distance, out Vector3 normal)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) { distance = 0f; normal = Vector3.zero; return false; }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
            }
            distance = tmin;
            normal = Vector3.zero;
            if (axis < 0 || tmin < 0f || tmin > tmax) return false;
            normal[axis] = d[axis] > 0f ? -1f : 1f;
            return true;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds { get { WorldBox(out Bounds b); return b; } }

        // The collider's shape as a box in its transform's space; false when it has none.
        internal virtual bool LocalBox(out Vector3 center, out Vector3 size) { center = size = Vector3.zero; return false; }

        // The world axis-aligned box around the local box's eight corners.
        internal bool WorldBox(out Bounds b)
        {
            b = new Bounds(transform.position, Vector3.zero);
            if (!LocalBox(out Vector3 c, out Vector3 s)) return false;
            Vector3 min = Vector3.one * float.PositiveInfinity, max = Vector3.one * float.NegativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = transform.TransformPoint(c + Vector3.Scale(s * 0.5f, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f)));
                for (int k = 0; k < 3; k++) { min[k] = Math.Min(min[k], p[k]); max[k] = Math.Max(max[k], p[k]); }
            }
            b = new Bounds((min + max) * 0.5f, max - min);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; return true; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (2f * radius); return true; }
    }

    // The box around the mesh's vertices.
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            Bounds b = sharedMesh == null ? default(Bounds) : sharedMesh.bounds;
            c = b.center; s = b.size;
            return sharedMesh != null;
        }
    }

    // Move moves the transform by the motion with one plain collision: a downward motion stops on the
    // nearest collider found straight below the controller's middle (its own hierarchy left out), and
    // the controller is grounded when it comes to rest on one. Sideways and upward it goes freely.
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = new Vector3(2f * radius, Math.Max(height, 2f * radius), 2f * radius); return true; }

        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            Vector3 start = transform.position;
            transform.position = start + new Vector3(motion.x, 0f, motion.z);
            Vector3 mid = transform.TransformPoint(center);
            float foot = Math.Max(height * 0.5f, radius) * Math.Abs(transform.lossyScale.y);
            isGrounded = false;
            if (motion.y <= 0f)
            {
                foreach (RaycastHit h in Physics.Hits(new Ray(mid, Vector3.down), foot - motion.y + 1e-4f, ~0))
                {
                    if (h.collider.transform.IsChildOf(transform)) continue;
                    transform.position += Vector3.up * (h.point.y + foot - mid.y);
                    isGrounded = true;
                    break;
                }
            }
            if (!isGrounded) transform.position += Vector3.up * motion.y;
            velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
        }
    }
}
