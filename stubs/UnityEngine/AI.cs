// Stand-in for the Unity engine: UnityEngine.AI (navigation). No navigation mesh is baked here, so
// all of space counts as walkable: the nearest point on the mesh is the point itself, an enabled agent
// is on the mesh where it stands, its path is the straight line to its destination (had at once), and
// obstacles and query filters hold what is set without changing any path.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public struct NavMeshQueryFilter
    {
        float[] costs;
        public int areaMask { get; set; }
        public void SetAreaCost(int areaIndex, float cost)
        {
            if (costs == null) costs = new float[32];
            costs[areaIndex] = cost;
        }
    }

    public enum NavMeshObstacleShape { Capsule = 0 }

    public class NavMeshObstacle : Behaviour
    {
        public NavMeshObstacleShape shape { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool carving { get; set; }
    }

    // Each frame an enabled agent with a path, not stopped, goes straight toward its destination at its
    // speed until it is within its stopping distance. It does not turn: its rotation is left to the code.
    // It keeps to the level where it was placed: a destination counts at the agent's own height (the
    // point of the mesh below or above it), so an agent walks and never climbs into the air.
    // Stop() stops it for good, as in the engine (Resume is not called by the scripts).
    public class NavMeshAgent : Behaviour
    {
        Vector3 destination;
        bool stopped;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public Vector3 velocity { get; set; }
        public bool hasPath { get; private set; }
        public bool pathPending { get { return false; } }
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, destination) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            destination = new Vector3(target.x, transform.position.y, target.z);
            hasPath = true;
            return true;
        }
        public void Stop()
        {
            stopped = true;
            velocity = Vector3.zero;
        }
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            return true;
        }

        // The stand-in's frame loop updates MonoBehaviours only, so the agent gets a hidden stepper that
        // the loop updates with its object; it is not among the object's components.
        void Awake() { Engine.ComponentAdded(new Stepper { agent = this, gameObjectRef = gameObject }); }

        sealed class Stepper : MonoBehaviour
        {
            internal NavMeshAgent agent;
            void Update()
            {
                if (agent == null) Destroy(this);
                else if (agent.enabled) agent.Step();
            }
        }

        void Step()
        {
            Vector3 to = destination - transform.position;
            if (!hasPath || stopped || to.magnitude <= stoppingDistance || Time.deltaTime <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 step = Vector3.MoveTowards(Vector3.zero, to, speed * Time.deltaTime);
            transform.position += step;
            velocity = step / Time.deltaTime;
        }
    }
}
