// Plain stand-in for Unity's physics (not Unity itself): colliders are axis-aligned world boxes,
// rigidbodies fall onto what lies under them, and triggers report who enters and leaves them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;

        internal abstract Vector3 Half { get; }
        internal abstract Vector3 LocalCenter { get; }
        internal Vector3 Center => transform.position + transform.rotation * LocalCenter;
        /// <summary>
        /// Half ignores rotation, so a turned box keeps its world-axis extent. In Unity the box
        /// turns with its transform.
        /// </summary>
        internal Vector3 Min => Center - Half;
        internal Vector3 Max => Center + Half;

        internal bool Under(Vector3 point) => Min.x <= point.x && point.x <= Max.x && Min.z <= point.z && point.z <= Max.z;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal override Vector3 Half => size / 2;
        internal override Vector3 LocalCenter => center;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float height = 2;
        public float radius = 0.5f;
        public int direction = 1;

        internal override Vector3 Half
        {
            get
            {
                // A capsule is bounded by a box here, unlike Unity, where its ends are round.
                float half = Mathf.Max(height / 2, radius);
                return new Vector3(direction == 0 ? half : radius, direction == 1 ? half : radius, direction == 2 ? half : radius);
            }
        }

        internal override Vector3 LocalCenter => center;
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public float angularDamping = 0.05f;
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders(int mask) => Engine.All<Collider>().Where(c => (mask & (1 << c.gameObject.layer)) != 0).ToList();

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            int count = 0;
            foreach (Collider c in Colliders(layerMask))
            {
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, c.Min.x, c.Max.x), Mathf.Clamp(position.y, c.Min.y, c.Max.y), Mathf.Clamp(position.z, c.Min.z, c.Max.z));
                if (count < results.Length && Vector3.Distance(closest, position) <= radius) results[count++] = c;
            }
            return count;
        }

        /// <summary>
        /// The nearest box on the mask that the ray enters within maxDistance; a ray that starts
        /// inside a box does not hit it.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (Collider c in Colliders(layerMask))
            {
                float enter = float.MinValue, exit = float.MaxValue;
                for (int axis = 0; axis < 3; axis++)
                {
                    float o = Get(origin, axis), d = Get(direction, axis), t1 = (Get(c.Min, axis) - o) / d, t2 = (Get(c.Max, axis) - o) / d;
                    if (d == 0 && (o < Get(c.Min, axis) || Get(c.Max, axis) < o)) exit = float.MinValue;
                    if (d == 0) continue;
                    enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (0 <= enter && enter <= exit && enter <= maxDistance && enter < nearest)
                {
                    nearest = enter;
                    hitInfo.point = origin + enter * direction;
                }
            }
            return nearest != float.MaxValue;

            static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<Collider> all = Engine.All<Collider>().ToList();
            foreach (Rigidbody rb in Engine.All<Rigidbody>().Where(rb => !rb.isKinematic))
            {
                Transform t = rb.transform;
                List<Collider> own = all.Where(c => Root(c.transform) == Root(t)).ToList();
                float bottom = own.Count == 0 ? 0 : own.Min(c => c.Min.y) - t.position.y;
                rb.linearVelocity += dt * new Vector3(0, -9.81f, 0);
                Vector3 next = t.position + dt * rb.linearVelocity;
                float ground = all.Where(c => !c.isTrigger && !own.Contains(c) && c.Under(next) && c.Max.y <= t.position.y + bottom + 0.01f)
                    .Select(c => c.Max.y).DefaultIfEmpty(float.MinValue).Max();
                if (next.y + bottom <= ground)
                {
                    next.y = ground - bottom;
                    rb.linearVelocity = rb.angularVelocity = Vector3.zero;
                }
                t.position = next;
                t.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * t.rotation;
                rb.angularVelocity = (1 - rb.angularDamping * dt) * rb.angularVelocity;
            }
            foreach (AI.NavMeshAgent agent in Engine.All<AI.NavMeshAgent>().Where(agent => agent.enabled))
                agent.Move(dt);

            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Vector3 d = a.Center - b.Center, h = a.Half + b.Half;
                    // Neither side needs a Rigidbody here. Unity reports trigger contacts only
                    // when one of the pair has one.
                    if ((a.isTrigger || b.isTrigger) && Root(a.transform) != Root(b.transform) && Mathf.Abs(d.x) <= h.x && Mathf.Abs(d.y) <= h.y && Mathf.Abs(d.z) <= h.z)
                        now.Add((a, b));
                }
            }
            foreach (var (a, b) in now.Where(pair => !touching.Contains(pair)))
                Tell(a, b, "OnTriggerEnter");
            foreach (var (a, b) in touching.Where(pair => !now.Contains(pair) && pair.Item1 && pair.Item2))
                Tell(a, b, "OnTriggerExit");
            touching = now;
        }

        static void Tell(Collider a, Collider b, string message)
        {
            foreach (MonoBehaviour behaviour in a.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (behaviour.onEnabled) Engine.Send(behaviour, message, b);
            foreach (MonoBehaviour behaviour in b.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (behaviour.onEnabled) Engine.Send(behaviour, message, a);
        }

        static Transform Root(Transform t) => t.parent == null ? t : Root(t.parent);
    }
}
