// Stand-in for the Unity engine: not Unity's code. Plain physics: every collider is an axis-aligned
// box in world space; rays, overlaps, a character controller, falling bodies and triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, this stub gives ForceMode the values 0 to 3 in order; Unity numbers
    /// Acceleration 5, Impulse 1 and VelocityChange 2.
    /// </summary>
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        internal abstract Vector3 half { get; }
        internal virtual Vector3 middle => transform.position;
        internal Vector3 min => middle - half;
        internal Vector3 max => middle + half;
        internal bool live => enabled && gameObject.active && !destroyed && gameObject.inScene;
        internal bool moving => gameObject.GetComponent<Rigidbody>() != null || this is CharacterController;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
        internal override Vector3 half => size / 2;
        internal override Vector3 middle => transform.position + center;
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        /// <summary>
        /// Here a character controller is an axis-aligned box, radius wide and height tall, where
        /// Unity uses a capsule.
        /// </summary>
        internal override Vector3 half => new Vector3(radius, height / 2, radius);

        public CollisionFlags Move(Vector3 motion)
        {
            var hits = new List<Collider>();
            var flags = Physics.Sweep(this, motion, hits);
            foreach (var c in hits.Distinct().ToList())
                if (c) gameObject.Notify("OnControllerColliderHit", new ControllerColliderHit { collider = c });
            return flags;
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Rigidbody rigidbody => collider.rigidbody;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        /// <summary>
        /// Adds force times the frame time straight to velocity and takes no mass into account,
        /// where Unity's default force mode divides by the body's mass.
        /// </summary>
        public void AddForce(Vector3 force) { velocity += force * Time.deltaTime; }
        /// <summary>
        /// The position and mode are ignored, so a hit never sets a body spinning and an impulse
        /// acts like a force; Unity adds torque about the point and honours the mode.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force); }
        public void AddExplosionForce(float force, Vector3 position, float radius, float upwards)
        {
            var d = transform.position - (position - new Vector3(0, upwards, 0));
            float fall = 1 - Vector3.Distance(transform.position, position) / radius;
            if (fall > 0) AddForce(d.normalized * force * fall);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider.rigidbody;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        internal static void Reset() { ignored.Clear(); ignoredLayers.Clear(); }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
            else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }

        public static void IgnoreLayerCollision(int a, int b, bool ignore)
        {
            if (ignore) { ignoredLayers.Add((a, b)); ignoredLayers.Add((b, a)); }
            else { ignoredLayers.Remove((a, b)); ignoredLayers.Remove((b, a)); }
        }

        static bool Collide(Collider a, Collider b) =>
            a != b && !ignored.Contains((a, b)) && !ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer));

        /// <summary>The live colliders in the mask with their boxes, worked out once.</summary>
        static List<(Collider c, Vector3 lo, Vector3 hi)> Boxes(Peer peer, int mask) => peer.objects
            .Where(o => o.active && (mask & (1 << o.layer)) != 0)
            .SelectMany(o => o.components).OfType<Collider>().Where(c => c.live)
            .Select(c => { var m = c.middle; var h = c.half; return (c, m - h, m + h); }).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int mask) =>
            Raycast(ray.origin, ray.direction, out hit, distance, mask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int mask)
        {
            hit = default;
            var dir = direction.normalized;
            float best = distance;
            bool found = false;
            foreach (var (c, lo, hi) in Boxes(Peer.Current, mask))
            {
                if (Inside(origin, lo, hi)) continue;
                float near = 0, far = best;
                int axis = -1;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-8f) { miss = origin[i] < lo[i] || origin[i] > hi[i]; continue; }
                    float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > near) { near = t1; axis = i; }
                    far = Math.Min(far, t2);
                    miss = near > far;
                }
                if (miss || axis < 0 || near > best) continue;
                best = near;
                found = true;
                var normal = Vector3.zero;
                normal[axis] = dir[axis] > 0 ? -1 : 1;
                hit = new RaycastHit { point = origin + dir * near, normal = normal, distance = near, collider = c };
            }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int mask) => Linecast(start, end, out _, mask);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int mask) =>
            Raycast(start, end - start, out hit, (end - start).magnitude, mask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int mask) =>
            Boxes(Peer.Current, mask).Where(b =>
            {
                var p = position;
                for (int i = 0; i < 3; i++) p[i] = Math.Clamp(p[i], b.lo[i], b.hi[i]);
                return (p - position).sqrMagnitude <= radius * radius;
            }).Select(b => b.c).ToArray();

        static bool Inside(Vector3 p, Vector3 lo, Vector3 hi) =>
            p.x > lo.x && p.x < hi.x && p.y > lo.y && p.y < hi.y && p.z > lo.z && p.z < hi.z;

        static bool Overlap(Vector3 alo, Vector3 ahi, Vector3 blo, Vector3 bhi, int skip = -1)
        {
            for (int i = 0; i < 3; i++)
                if (i != skip && (alo[i] >= bhi[i] - 1e-4f || ahi[i] <= blo[i] + 1e-4f)) return false;
            return true;
        }

        /// <summary>Moves a collider's object axis by axis, stopping at solid colliders in the way.</summary>
        internal static CollisionFlags Sweep(Collider self, Vector3 motion, List<Collider> hits)
        {
            var flags = CollisionFlags.None;
            var solid = Boxes(self.gameObject.peer, -1).Where(b => !b.c.isTrigger && Collide(self, b.c)).ToList();
            // The motion goes x, then z, then y, and each axis just stops at the nearest box;
            // Unity's controller sweeps its capsule along the whole motion and slides along what
            // it meets.
            foreach (int axis in new[] { 0, 2, 1 })
            {
                float m = motion[axis];
                if (Math.Abs(m) < 1e-7f) continue;
                Vector3 lo = self.min, hi = self.max;
                float Gap((Collider c, Vector3 lo, Vector3 hi) b) => motion[axis] > 0 ? b.lo[axis] - hi[axis] : b.hi[axis] - lo[axis];
                var beside = solid.Where(b => Overlap(lo, hi, b.lo, b.hi, axis)).ToList();
                bool stop = false;
                foreach (var b in beside)
                {
                    float gap = Gap(b);
                    if (m > 0 ? gap >= -1e-3f && gap < m : gap <= 1e-3f && gap > m)
                    {
                        m = m > 0 ? Math.Max(0, gap) : Math.Min(0, gap);
                        stop = true;
                    }
                }
                var p = self.transform.position;
                p[axis] += m;
                self.transform.position = p;
                if (!stop) continue;
                hits.AddRange(beside.Where(b => Math.Abs(Gap(b) - m) < 1e-3f).Select(b => b.c));
                flags |= axis != 1 ? CollisionFlags.Sides : motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
            }
            return flags;
        }

        /// <summary>One physics step: bodies fall and move, then trigger enter and exit messages.</summary>
        internal static void Step(Peer peer)
        {
            foreach (var body in peer.objects.Where(o => o.active).Select(o => o.GetComponent<Rigidbody>()).Where(b => b && !b.isKinematic).ToList())
            {
                // each body moves by itself: the free bodies below it in the hierarchy keep their place
                var below = body.gameObject.GetComponentsInChildren<Rigidbody>().Where(b => b != body && !b.isKinematic).Select(b => (b.transform, b.transform.position)).ToList();
                // Gravity reaches every non-kinematic body; this stub has no useGravity switch
                // like Unity's Rigidbody.
                body.velocity += gravity * Time.deltaTime;
                var c = body.collider;
                if (c == null || !c.live) body.transform.position += body.velocity * Time.deltaTime;
                else
                {
                    var flags = Sweep(c, body.velocity * Time.deltaTime, new List<Collider>());
                    var v = body.velocity;
                    if ((flags & CollisionFlags.Sides) != 0) { v.x = 0; v.z = 0; }
                    if ((flags & (CollisionFlags.Below | CollisionFlags.Above)) != 0)
                    {
                        v.y = 0;
                        v.x *= 0.9f; v.z *= 0.9f;
                    }
                    body.velocity = v;
                }
                foreach (var (t, p) in below) t.position = p;
            }
            var all = Boxes(peer, -1);
            var moving = all.Select(b => b.c.moving).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    var (a, b) = (all[i], all[j]);
                    if ((a.c.isTrigger || b.c.isTrigger) && (moving[i] || moving[j]) && Overlap(a.lo, a.hi, b.lo, b.hi) && Collide(a.c, b.c)) now.Add((a.c, b.c));
                }
            // Only enter and exit messages are sent; Unity also sends OnTriggerStay each step
            // while a pair keeps overlapping.
            foreach (var (a, b) in now.Where(p => !peer.touching.Contains(p)).ToList())
            {
                if (a.live && b.live) a.gameObject.Notify("OnTriggerEnter", b);
                if (a.live && b.live) b.gameObject.Notify("OnTriggerEnter", a);
            }
            foreach (var (a, b) in peer.touching.Where(p => !now.Contains(p) && p.Item1.live && p.Item2.live).ToList())
            {
                a.gameObject.Notify("OnTriggerExit", b);
                b.gameObject.Notify("OnTriggerExit", a);
            }
            peer.touching.Clear();
            peer.touching.UnionWith(now);
        }
    }
}
