// Plain stand-in for Unity's navigation (not Unity itself): an agent walks in a straight line to
// its destination on its own level, and the navmesh is the top of every solid collider.
using System.Linq;

namespace UnityEngine.AI
{
    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            Collider ground = Engine.All<Collider>().Where(c => !c.isTrigger && c.Under(sourcePosition) && c.Max.y <= sourcePosition.y + 0.01f && sourcePosition.y - c.Max.y <= maxDistance)
                .OrderByDescending(c => c.Max.y).FirstOrDefault();
            hit = new NavMeshHit { position = ground ? new Vector3(sourcePosition.x, ground.Max.y, sourcePosition.z) : sourcePosition };
            return ground;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 velocity;
        public NavMeshPath path = new NavMeshPath();

        public bool SetDestination(Vector3 target)
        {
            path = new NavMeshPath { corners = new[] { transform.position, target } };
            return true;
        }

        public bool SetPath(NavMeshPath newPath)
        {
            path = newPath;
            return true;
        }

        internal void Move(float dt)
        {
            if (path.corners.Length == 0) return;
            Vector3 to = path.corners[path.corners.Length - 1] - transform.position;
            to.y = 0;
            float step = speed * dt;
            velocity = to.magnitude > step ? speed * to.normalized : Vector3.zero;
            transform.position += to.magnitude > step ? step * to.normalized : to;
        }
    }
}
