// Stand-in for UnityEngine.AI: a NavMeshAgent that moves straight to its destination, and the NavMeshSurface component.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour, ITick
    {
        public float speed = 3.5f;
        public float acceleration = 8f;
        public float angularSpeed = 120f;
        public float stoppingDistance;
        public bool updateRotation = true;
        public bool isStopped;
        bool hasPath;
        Vector3 target;
        public Vector3 destination { get => hasPath ? target : transform.position; set => SetDestination(value); }
        public Vector3 velocity { get; private set; }
        public float remainingDistance { get; private set; }
        public Vector3 nextPosition => transform.position;

        Vector3 Flat(Vector3 p) => new Vector3(p.x, transform.position.y, p.z);

        /// <summary>
        /// Moves in a straight line at the agent's height, with no path search and with
        /// acceleration ignored, and always returns true. Unity plans a route over the NavMesh and
        /// can return false.
        /// </summary>
        public bool SetDestination(Vector3 point)
        {
            target = point;
            hasPath = true;
            remainingDistance = Vector3.Distance(transform.position, Flat(point));
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            return true;
        }

        void ITick.Tick(float deltaTime)
        {
            velocity = Vector3.zero;
            if (!enabled || !hasPath) return;
            Vector3 pos = transform.position, goal = Flat(target);
            float distance = Vector3.Distance(pos, goal);
            if (!isStopped && distance > stoppingDistance && deltaTime > 0)
            {
                Vector3 next = Vector3.MoveTowards(pos, goal, System.Math.Min(speed * deltaTime, distance - stoppingDistance));
                velocity = (next - pos) / deltaTime;
                transform.position = next;
                if (updateRotation)
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(goal - pos), angularSpeed * deltaTime);
                distance = Vector3.Distance(next, goal);
            }
            remainingDistance = distance;
        }
    }

    public enum NavMeshCollectGeometry { RenderMeshes, PhysicsColliders }

    /// <summary>Only records that it was built.</summary>
    public class NavMeshSurface : Behaviour
    {
        public NavMeshCollectGeometry useGeometry;
        public LayerMask layerMask = -1;
        public int buildCount;
        public void BuildNavMesh() => buildCount++;
    }
}
