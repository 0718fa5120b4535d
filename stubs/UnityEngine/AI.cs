// Stand-in for the Unity engine (see the README): the navmesh is the top of the static colliders, and an agent
// walks straight to its destination on it. No path finding and no avoidance.
using System;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // The nearest point of the walkable surface within the distance.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            bool found = false;
            foreach (Collider c in Engine.Live<Collider>())
            {
                if (!c.gameObject.isStatic || c.isTrigger)
                {
                    continue;
                }
                Vector3 point = new Vector3(Math.Clamp(sourcePosition.x, c.min.x, c.max.x), c.max.y, Math.Clamp(sourcePosition.z, c.min.z, c.max.z));
                if (Vector3.Distance(point, sourcePosition) <= maxDistance)
                {
                    maxDistance = Vector3.Distance(point, sourcePosition);
                    hit.position = point;
                    found = true;
                }
            }
            return found;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;

        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public Vector3 velocity { get; private set; }
        public Vector3 destination { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            hasPath = NavMesh.SamplePosition(target, out NavMeshHit hit, Mathf.Infinity, NavMesh.AllAreas);
            destination = hit.position;
            return hasPath;
        }

        // Each frame: toward the destination at its speed; on arrival the path is cleared.
        internal void Move()
        {
            velocity = Vector3.zero;
            if (!hasPath)
            {
                return;
            }
            Vector3 offset = destination - transform.position;
            if (offset.magnitude <= speed * Time.deltaTime)
            {
                transform.position = destination;
                hasPath = false;
                return;
            }
            velocity = offset.normalized * speed;
            transform.position += velocity * Time.deltaTime;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}
