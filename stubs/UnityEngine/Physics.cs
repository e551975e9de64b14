// Stand-in for UnityEngine's physics: colliders as world boxes and spheres, triggers, overlap queries and the character controller.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        static int counter;
        internal readonly int id = ++counter;
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        internal virtual bool HasBox => true;
        internal abstract Vector3 HalfSize { get; }

        /// <summary>The world box: rotated and scaled half size around the transformed center.</summary>
        internal Bounds BoundsAt(Vector3 position)
        {
            Vector3 s = transform.lossyScale, h = Vector3.Scale(HalfSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            Quaternion r = transform.rotation;
            Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
            Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds { center = position + r * Vector3.Scale(s, center), extents = ext };
        }
        public Bounds bounds => BoundsAt(transform.position);
        /// <summary>
        /// Uses the world box for every shape, so a sphere or capsule gives a point on its box,
        /// unlike Unity, which uses the collider's own shape.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        internal bool Live => enabled && !destroyed && go.live && HasBox;
        bool? moving;
        /// <summary>Has a body of its own: a Rigidbody on it or above it, or a character controller.</summary>
        internal bool Moving => moving ??= this is CharacterController || GetComponentInParent<Rigidbody>() != null;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 HalfSize => size * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Vector3 HalfSize => new Vector3(radius, radius, radius);
        /// <summary>The radius in the world, scaled by the largest axis.</summary>
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>
        /// Every shape here is tested as its world box, or for spheres as a ball, so a capsule's
        /// rounded ends fill the box corners, unlike Unity.
        /// </summary>
        internal override Vector3 HalfSize => new Vector3(radius, Math.Max(height * 0.5f, radius), radius);
    }

    /// <summary>Has no box: meshes take part in nothing.</summary>
    public class MeshCollider : Collider
    {
        internal override bool HasBox => false;
        internal override Vector3 HalfSize => Vector3.zero;
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    /// <summary>Moves on a flat floor at height 0 up to the first solid collider on its way, which it reports as a hit.</summary>
    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        internal override Vector3 HalfSize => new Vector3(radius, height * 0.5f, radius);

        /// <summary>
        /// Returns nothing and stops at the first blocker instead of sliding along it, unlike
        /// Unity, whose Move slides and returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion)
        {
            Vector3 from = transform.position, to = from + motion;
            if (to.y < 0) to.y = 0;
            var blockers = Physics.Blocking(this, from, ref to);
            transform.position = to;
            foreach (var b in blockers)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                    Engine.Call(mb, "OnControllerColliderHit", new ControllerColliderHit { collider = b });
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public const int AllLayers = ~0;
        internal static List<Collider> colliders = new List<Collider>();
        static HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static List<(Collider a, Collider b)> touching = new List<(Collider, Collider)>();

        internal static void Reset() { colliders.Clear(); ignored.Clear(); touching.Clear(); }

        static (int, int) Key(Collider a, Collider b) => a.id < b.id ? (a.id, b.id) : (b.id, a.id);
        static bool SameBody(Collider a, Collider b) => a.transform.root == b.transform.root;

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) ignored.Add(Key(a, b)); else ignored.Remove(Key(a, b));
        }

        /// <summary>
        /// The solid colliders that the move from one point to the other meets first; `to` is cut
        /// back to just short of them. Colliders it already overlaps do not stop it.
        /// </summary>
        internal static List<Collider> Blocking(CharacterController mover, Vector3 from, ref Vector3 to)
        {
            Bounds before = mover.BoundsAt(from);
            Vector3 motion = to - from;
            var entries = colliders.Where(c => c.Live && !c.isTrigger && c != mover && !SameBody(c, mover) && !ignored.Contains(Key(c, mover)))
                .Select(c => (collider: c, box: c.bounds)).Where(c => !c.box.Intersects(before))
                .Select(c => (c.collider, time: EntryTime(before, motion, c.box))).Where(e => e.time <= 1).ToList();
            if (entries.Count == 0) return new List<Collider>();
            float first = entries.Min(e => e.time), length = motion.magnitude;
            to = from + motion * Math.Max(0, first - (length > 0 ? 0.001f / length : 0));
            return entries.Where(e => e.time <= first + 1e-5f).Select(e => e.collider).ToList();
        }

        /// <summary>The share of the motion (0..1) at which the moving box first touches the still one, above 1 if never.</summary>
        static float EntryTime(Bounds moving, Vector3 motion, Bounds still)
        {
            float[] c = { moving.center.x, moving.center.y, moving.center.z }, m = { motion.x, motion.y, motion.z };
            Vector3 lo = still.min - moving.extents, hi = still.max + moving.extents;
            float[] min = { lo.x, lo.y, lo.z }, max = { hi.x, hi.y, hi.z };
            float enter = 0, exit = 1;
            for (int k = 0; k < 3; k++)
            {
                if (m[k] == 0)
                {
                    if (c[k] < min[k] || c[k] > max[k]) return 2;
                    continue;
                }
                float a = (min[k] - c[k]) / m[k], b = (max[k] - c[k]) / m[k];
                enter = Math.Max(enter, Math.Min(a, b));
                exit = Math.Min(exit, Math.Max(a, b));
                if (enter > exit) return 2;
            }
            return enter;
        }

        /// <summary>A sphere meets a collider where its centre lies within its radius of the collider's box, or of the other sphere.</summary>
        static bool Touches(Collider c, Vector3 centre, float radius)
        {
            if (c is SphereCollider s) return (s.bounds.center - centre).magnitude <= s.WorldRadius + radius;
            return (c.bounds.ClosestPoint(centre) - centre).sqrMagnitude <= radius * radius;
        }

        static bool Meet(Collider a, Collider b) =>
            a is SphereCollider s ? Touches(b, s.bounds.center, s.WorldRadius) : b is SphereCollider t ? Touches(a, t.bounds.center, t.WorldRadius) : true;

        /// <summary>
        /// After each fixed step: pairs with a trigger that start or stop overlapping. As in Unity,
        /// one side needs a Rigidbody or a CharacterController, and colliders of one body never pair.
        /// </summary>
        internal static void Step()
        {
            var live = colliders.Where(c => c.Live).ToList();
            int n = live.Count;
            var box = new Bounds?[n];
            var root = new Transform[n];
            for (int i = 0; i < n; i++) root[i] = live[i].transform.root;
            Bounds Box(int k) => box[k] ??= live[k].bounds;
            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < n; i++)
            {
                if (!live[i].Moving) continue;
                for (int j = 0; j < n; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (i == j || !(a.isTrigger || b.isTrigger) || (b.Moving && j < i) || root[i] == root[j] || ignored.Contains(Key(a, b))) continue;
                    if (Box(i).Intersects(Box(j)) && Meet(a, b)) now.Add(a.isTrigger ? (a, b) : (b, a));
                }
            }
            var before = new HashSet<(int, int)>(touching.Select(p => Key(p.a, p.b)));
            var after = new HashSet<(int, int)>(now.Select(p => Key(p.Item1, p.Item2)));
            var exits = touching.Where(p => !after.Contains(Key(p.a, p.b)) && p.a.Live && p.b.Live).ToList();
            var enters = now.Where(p => !before.Contains(Key(p.Item1, p.Item2))).ToList();
            touching = now;
            // Only enter and exit are sent; no OnTriggerStay fires for pairs that keep touching,
            // unlike Unity.
            foreach (var (a, b) in exits) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
            foreach (var (a, b) in enters) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
        }

        static void Send(Collider to, string message, Collider other)
        {
            if (!to.Live || !other.Live) return;
            foreach (var mb in to.go.components.OfType<MonoBehaviour>().ToList())
                Engine.Call(mb, message, other);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return colliders.Where(c => c.Live && (layerMask & (1 << c.go.layer)) != 0 && Touches(c, position, radius)).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask = AllLayers)
        {
            var hits = new Dictionary<Collider, RaycastHit>();
            Vector3 dir = direction.normalized;
            // Samples overlap spheres along the path instead of sweeping, with spacing of half the
            // radius but at least 0.05: maxDistance 2 and radius 0.5 give 8 steps and 9 samples,
            // so a thin collider between samples can be missed. Each hit carries only its
            // collider, with no point, normal or distance, unlike Unity.
            int steps = Math.Max(1, (int)Math.Ceiling(maxDistance / Math.Max(radius * 0.5f, 0.05f)));
            for (int i = 0; i <= steps; i++)
            {
                float d = maxDistance * i / steps;
                foreach (var c in OverlapSphere(origin + dir * d, radius, layerMask))
                    if (!hits.ContainsKey(c)) hits[c] = new RaycastHit { collider = c };
            }
            return hits.Values.ToArray();
        }
    }
}
