// Stand-in for UnityEngine's physics types: Rigidbody and colliders hold the values the game sets. The
// engine's fixed step runs Physics.Simulate: bodies fall, move and stop against colliders (their world
// boxes), and collision/trigger messages are sent. Physics queries answer from the same boxes: the
// world-space boxes of enabled colliders on active objects on the masked layers.
using System.Collections.Generic;
namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag, maxDepenetrationVelocity = 1e32f;
        public bool useGravity = true, isKinematic, freezeRotation, detectCollisions = true;
        // Velocity change one fixed step of the force gives; torque takes the mass as its inertia.
        Vector3 Change(Vector3 f, ForceMode mode) => isKinematic ? new Vector3() : mode == ForceMode.VelocityChange ? f
            : mode == ForceMode.Impulse ? f / mass : mode == ForceMode.Acceleration ? f * Time.fixedDeltaTime : f * (Time.fixedDeltaTime / mass);
        /// <summary>
        /// The velocity changes as soon as the force is added, so reading velocity right after
        /// already shows it; Unity holds added forces until the next physics step applies them.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Change(force, mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += Change(torque, mode);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);
        /// <summary>
        /// The transform turns at once, unlike Unity, where MoveRotation on a body takes effect
        /// during the next physics step.
        /// </summary>
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>World-space axis-aligned box around the collider.</summary>
        public Bounds bounds { get { GetBox(out var lo, out var hi); return new Bounds((lo + hi) * 0.5f, hi - lo); } }
        internal virtual void GetBox(out Vector3 lo, out Vector3 hi) { lo = hi = transform.position; }
        internal static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
        internal static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
        /// <summary>World box around a transformed local box: the centre plus the absolute transformed half axes.</summary>
        protected void LocalBox(Vector3 center, Vector3 half, out Vector3 lo, out Vector3 hi)
        {
            var c = transform.TransformPoint(center);
            var e = new Vector3();
            for (int a = 0; a < 3; a++)
            {
                var axis = new Vector3(); axis[a] = half[a];
                var d = transform.TransformPoint(center + axis) - c;
                e += new Vector3(Mathf.Abs(d.x), Mathf.Abs(d.y), Mathf.Abs(d.z));
            }
            lo = c - e; hi = c + e;
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center, size = new Vector3(1, 1, 1);
        internal override void GetBox(out Vector3 lo, out Vector3 hi) => LocalBox(center, size * 0.5f, out lo, out hi);
    }
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override void GetBox(out Vector3 lo, out Vector3 hi)
        {
            var s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            var c = transform.TransformPoint(center);
            lo = c - new Vector3(r, r, r); hi = c + new Vector3(r, r, r);
        }
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        /// <summary>The capsule's axis is its local y; its box is the box of its two end spheres, so turning about the axis keeps it.</summary>
        internal override void GetBox(out Vector3 lo, out Vector3 hi)
        {
            var s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            var c = transform.TransformPoint(center);
            var axis = transform.TransformDirection(Vector3.up) * Mathf.Max(0, height * Mathf.Abs(s.y) * 0.5f - r);
            var rr = new Vector3(r, r, r);
            lo = Min(c + axis, c - axis) - rr; hi = Max(c + axis, c - axis) + rr;
        }
    }

    public struct ContactPoint { public Vector3 point, normal; }
    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts = new ContactPoint[0];
    }
    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    /// <summary>Layer bits. The layer names are a fixed table: the engine's built-in layers and the game's own.</summary>
    public struct LayerMask
    {
        static readonly string[] names = {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "Player", "NPCs", "WorldCollision", "Ship", "NPCGhosts", "Ragdolls", "Sky", "VoxelTerrain",
            "Quest Shields", null, null, null, null, null, null, null, null, null, null, null, "PlayerFloor", null, null, null };
        public int value;
        public static int NameToLayer(string layerName) => System.Array.IndexOf(names, layerName);
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        /// <summary>Project setting: no pair of layers is set to ignore each other.</summary>
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => false;

        static IEnumerable<Collider> Colliders(int mask)
        {
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (mask & (1 << c.gameObject.layer)) != 0) yield return c;
        }
        static float At(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        static Vector3 Grow(Vector3 v, float r) => v + new Vector3(r, r, r);
        static float PointBoxDistance(Vector3 p, Vector3 lo, Vector3 hi) =>
            (p - new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z))).magnitude;
        /// <summary>Points along a segment no further apart than step.</summary>
        static IEnumerable<Vector3> Along(Vector3 a, Vector3 b, float step)
        {
            int n = step > 0 ? System.Math.Min(64, Mathf.CeilToInt((b - a).magnitude / step)) : 0;
            for (int i = 0; i <= n; i++) yield return n == 0 ? a : Vector3.Lerp(a, b, (float)i / n);
        }
        static float SegmentBoxDistance(Vector3 a, Vector3 b, float step, Vector3 lo, Vector3 hi)
        {
            float d = float.MaxValue;
            foreach (var p in Along(a, b, step)) d = Mathf.Min(d, PointBoxDistance(p, lo, hi));
            return d;
        }
        /// <summary>Slab test of a ray (unit direction) starting outside the box; gives the entry distance and face normal.</summary>
        static bool RayBox(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float t, out Vector3 normal)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            normal = new Vector3(); t = 0;
            for (int a = 0; a < 3; a++)
            {
                float oa = At(o, a), da = At(d, a), l = At(lo, a), h = At(hi, a);
                if (Mathf.Abs(da) < 1e-8f) { if (oa < l || oa > h) return false; continue; }
                float t1 = (l - oa) / da, t2 = (h - oa) / da;
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    float s = da > 0 ? -1 : 1;
                    normal = new Vector3(a == 0 ? s : 0, a == 1 ? s : 0, a == 2 ? s : 0);
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            t = near;
            return near >= 0 && near <= far;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        /// <summary>Nearest collider the ray enters within maxDistance; colliders around the origin are not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            direction = direction.normalized;
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (var c in Colliders(layerMask))
            {
                c.GetBox(out var lo, out var hi);
                if (RayBox(origin, direction, lo, hi, out float t, out var n) && t <= maxDistance && (!found || t < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { point = origin + direction * t, normal = n, distance = t, collider = c };
                    found = true;
                }
            }
            return found;
        }
        /// <summary>Sweeps the capsule (segment point1-point2, radius) along direction; colliders it already touches are not hit.</summary>
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            direction = direction.normalized;
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (var c in Colliders(layerMask))
            {
                c.GetBox(out var lo, out var hi);
                if (SegmentBoxDistance(point1, point2, radius * 0.5f, lo, hi) <= radius) continue;
                // Unlike Unity, which sweeps the true capsule, rays start from points about radius
                // apart along the segment (never more than 65 points) and aim at the box grown by
                // radius on every side, so near a box's edges and corners the hit comes earlier
                // than a round capsule's would.
                foreach (var p in Along(point1, point2, radius))
                    if (RayBox(p, direction, Grow(lo, -radius), Grow(hi, radius), out float t, out var n) && t <= maxDistance && (!found || t < hitInfo.distance))
                    {
                        hitInfo = new RaycastHit { point = p + direction * t - n * radius, normal = n, distance = t, collider = c };
                        found = true;
                    }
            }
            return found;
        }
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (var c in Colliders(layerMask))
            {
                c.GetBox(out var lo, out var hi);
                // Points half a radius apart along the segment, never more than 65 of them, are
                // measured against the collider's box, unlike Unity, which tests the exact capsule
                // against the exact shape.
                if (SegmentBoxDistance(start, end, radius * 0.5f, lo, hi) <= radius) return true;
            }
            return false;
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) => OverlapSphere(position, radius, layerMask).Length > 0;
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            var list = new List<Collider>();
            foreach (var c in Colliders(layerMask))
            {
                c.GetBox(out var lo, out var hi);
                if (PointBoxDistance(position, lo, hi) <= radius) list.Add(c);
            }
            return list.ToArray();
        }

        // The step's world: each enabled collider on an active object, its world box and the body it moves with.
        static readonly List<Collider> cols = new List<Collider>();
        static readonly List<Rigidbody> owners = new List<Rigidbody>(), bodies = new List<Rigidbody>();
        static readonly List<Vector3> los = new List<Vector3>(), his = new List<Vector3>();
        static readonly List<int> triggers = new List<int>(), near = new List<int>();
        static readonly Dictionary<Rigidbody, List<int>> owned = new Dictionary<Rigidbody, List<int>>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(), inside = new HashSet<(Collider, Collider)>();
        static readonly List<(Collider to, Rigidbody body, string message, object arg)> messages = new List<(Collider, Rigidbody, string, object)>();
        const float Skin = 1e-3f;

        /// <summary>The physics step after the FixedUpdates: each non-kinematic body gets gravity and drag, turns by its
        /// angular velocity and moves, stopped per axis (y, x, z) by the boxes of other objects' solid colliders; then
        /// OnCollisionEnter goes to both sides of each new contact and OnTriggerEnter/Stay/Exit to both sides of each
        /// overlap of a body's collider with a trigger.</summary>
        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            cols.Clear(); owners.Clear(); bodies.Clear(); los.Clear(); his.Clear(); triggers.Clear(); owned.Clear(); messages.Clear();
            foreach (var go in Engine.Objects())
            {
                if (!go.activeInHierarchy) continue;
                Rigidbody owner = null; bool looked = false;
                foreach (var comp in go.components)
                {
                    if (comp is Rigidbody body) bodies.Add(body);
                    if (!(comp is Collider c) || !c.enabled) continue;
                    if (!looked) { owner = go.GetComponentInParent<Rigidbody>(); looked = true; }
                    if (owner != null && !owner.detectCollisions) continue;
                    c.GetBox(out var lo, out var hi);
                    if (c.isTrigger) triggers.Add(cols.Count);
                    if (owner != null) Own(owner).Add(cols.Count);
                    cols.Add(c); owners.Add(owner); los.Add(lo); his.Add(hi);
                }
            }
            var nowTouching = new HashSet<(Collider, Collider)>();
            foreach (var rb in bodies) if (!rb.isKinematic) Move(rb, dt, nowTouching);
            // Only OnCollisionEnter is queued for contacts, unlike Unity, which also sends
            // OnCollisionStay while a contact lasts and OnCollisionExit when it ends.
            foreach (var pair in nowTouching)
                if (!touching.Contains(pair) && !touching.Contains((pair.Item2, pair.Item1))) { Contact(pair.Item1, pair.Item2); Contact(pair.Item2, pair.Item1); }
            touching = nowTouching;

            var nowInside = new HashSet<(Collider, Collider)>();
            foreach (var kv in owned)
                foreach (int i in kv.Value)
                    foreach (int j in cols[i].isTrigger ? System.Linq.Enumerable.Range(0, cols.Count) : triggers)
                        if (!ReferenceEquals(owners[j], kv.Key) && (cols[i].isTrigger || cols[j].isTrigger) && Gap(i, j) < 0 && !nowInside.Contains((cols[j], cols[i])))
                            nowInside.Add((cols[i], cols[j]));
            foreach (var (a, b) in nowInside)
            {
                string m = inside.Contains((a, b)) || inside.Contains((b, a)) ? "OnTriggerStay" : "OnTriggerEnter";
                Queue(a, m, b); Queue(b, m, a);
            }
            foreach (var (a, b) in inside)
                if (!nowInside.Contains((a, b)) && !nowInside.Contains((b, a)) && Live(a) && Live(b)) { Queue(a, "OnTriggerExit", b); Queue(b, "OnTriggerExit", a); }
            inside = nowInside;

            foreach (var (to, body, message, arg) in messages)
            {
                Tell(to.gameObject, message, arg);
                if (body != null && body.gameObject != to.gameObject) Tell(body.gameObject, message, arg);
            }
        }
        static List<int> Own(Rigidbody rb)
        {
            if (!owned.TryGetValue(rb, out var list)) owned[rb] = list = new List<int>();
            return list;
        }
        static bool Live(Collider c) => c && c.enabled && c.gameObject.activeInHierarchy;
        static void Queue(Collider to, string message, object arg) => messages.Add((to, to.attachedRigidbody, message, arg));
        static void Tell(GameObject go, string message, object arg)
        {
            if (go.activeInHierarchy)
                foreach (var comp in go.components.ToArray())
                    if (comp is MonoBehaviour mb && mb.awoken && !mb.destroyed) Engine.Send(mb, message, arg, 1);
        }
        /// <summary>Largest per-axis gap between two shapes' boxes: below zero they overlap, near zero they touch.</summary>
        static float Gap(int i, int j, out int axis)
        {
            float g = float.NegativeInfinity; axis = 0;
            for (int a = 0; a < 3; a++)
            {
                float d = Mathf.Max(los[j][a] - his[i][a], los[i][a] - his[j][a]);
                if (d > g) { g = d; axis = a; }
            }
            return g;
        }
        static float Gap(int i, int j) => Gap(i, j, out _);
        /// <summary>Queues OnCollisionEnter for the side of collider a, with the point and normal of its contact with b.</summary>
        static void Contact(Collider a, Collider b)
        {
            int i = cols.IndexOf(a), j = cols.IndexOf(b);
            Gap(i, j, out int axis);
            // There is only one contact point, the middle of the two boxes' overlap set onto b's
            // face along the axis of largest gap, unlike Unity, which reports points from the
            // shapes' actual contact, often several.
            var point = (Collider.Max(los[i], los[j]) + Collider.Min(his[i], his[j])) * 0.5f;
            var normal = new Vector3();
            normal[axis] = los[i][axis] + his[i][axis] > los[j][axis] + his[j][axis] ? 1 : -1;
            point[axis] = normal[axis] > 0 ? his[j][axis] : los[j][axis];
            messages.Add((a, owners[i], "OnCollisionEnter", new Collision { collider = b, contacts = new[] { new ContactPoint { point = point, normal = normal } } }));
        }
        static void Shift(List<int> own, int axis, float d, ref Vector3 moved)
        {
            foreach (int i in own) { var l = los[i]; var h = his[i]; l[axis] += d; h[axis] += d; los[i] = l; his[i] = h; }
            moved[axis] += d;
        }
        /// <summary>Moves one body through the step and records the solid colliders its colliders then touch.</summary>
        static void Move(Rigidbody rb, float dt, HashSet<(Collider, Collider)> nowTouching)
        {
            var v = rb.velocity;
            if (rb.useGravity) v += gravity * dt;
            v *= Mathf.Clamp01(1 - rb.drag * dt);
            var own = owned.TryGetValue(rb, out var list) ? list : new List<int>();
            if (!rb.freezeRotation)
            {
                // Unity's defaults: angular drag 0.05, at most 7 radians per second.
                var w = Vector3.ClampMagnitude(rb.angularVelocity * Mathf.Clamp01(1 - 0.05f * dt), 7);
                rb.angularVelocity = w;
                if (w.sqrMagnitude > 0) rb.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * rb.transform.rotation;
                foreach (int i in own) { cols[i].GetBox(out var l, out var h); los[i] = l; his[i] = h; }
            }
            var solid = own.FindAll(i => !cols[i].isTrigger);
            var moved = new Vector3();
            if (solid.Count > 0)
            {
                Vector3 lo = los[solid[0]], hi = his[solid[0]];
                foreach (int i in solid) { lo = Collider.Min(lo, los[i]); hi = Collider.Max(hi, his[i]); }
                // Candidates: solid colliders of other objects in reach of this step's move or of a push out.
                var reach = hi - lo + new Vector3(Skin, Skin, Skin) + new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)) * dt;
                near.Clear();
                for (int j = 0; j < cols.Count; j++)
                    if (!ReferenceEquals(owners[j], rb) && !cols[j].isTrigger && Overlaps(los[j], his[j], lo - reach, hi + reach)) near.Add(j);
                // A heavier or equal dynamic body, a kinematic one or a static collider stops this body; a lighter body is pushed instead.
                var blocking = near.FindAll(j => owners[j] == null || owners[j].isKinematic || owners[j].mass >= rb.mass);
                // Pushes out of boxes already overlapped, along the shallowest axis, at most maxDepenetrationVelocity.
                foreach (int i in solid)
                    foreach (int j in blocking)
                    {
                        int axis = -1; float push = 0, best = float.MaxValue;
                        for (int a = 0; a < 3; a++)
                        {
                            float up = his[j][a] - los[i][a], down = his[i][a] - los[j][a];
                            if (up <= Skin || down <= Skin) { axis = -1; break; }
                            if (up < best) { best = up; push = up; axis = a; }
                            if (down < best) { best = down; push = -down; axis = a; }
                        }
                        if (axis < 0) continue;
                        push = Mathf.Clamp(push, -rb.maxDepenetrationVelocity * dt, rb.maxDepenetrationVelocity * dt);
                        if (v[axis] * push < 0) v[axis] = 0;
                        Shift(own, axis, push, ref moved);
                    }
                // Sweeps each axis in turn, stopping at the first box ahead that overlaps on the other two axes.
                foreach (int a in new[] { 1, 0, 2 })
                {
                    float want = v[a] * dt, got = want;
                    if (want == 0) continue;
                    int b = (a + 1) % 3, c = (a + 2) % 3;
                    foreach (int i in solid)
                        foreach (int j in blocking)
                        {
                            if (los[i][b] >= his[j][b] - Skin || his[i][b] <= los[j][b] + Skin || los[i][c] >= his[j][c] - Skin || his[i][c] <= los[j][c] + Skin) continue;
                            if (want > 0 && los[j][a] >= his[i][a] - Skin) got = Mathf.Min(got, los[j][a] - his[i][a]);
                            else if (want < 0 && his[j][a] <= los[i][a] + Skin) got = Mathf.Max(got, his[j][a] - los[i][a]);
                        }
                    if (got != want) v[a] = 0;
                    Shift(own, a, got, ref moved);
                }
                foreach (int i in solid)
                    foreach (int j in near)
                        if (Gap(i, j) <= 2 * Skin && !nowTouching.Contains((cols[j], cols[i]))) nowTouching.Add((cols[i], cols[j]));
            }
            else
                for (int a = 0; a < 3; a++) Shift(own, a, v[a] * dt, ref moved);
            rb.velocity = v;
            rb.transform.position += moved;
        }
        static bool Overlaps(Vector3 lo1, Vector3 hi1, Vector3 lo2, Vector3 hi2) =>
            lo1.x < hi2.x && lo2.x < hi1.x && lo1.y < hi2.y && lo2.y < hi1.y && lo1.z < hi2.z && lo2.z < hi1.z;
    }
}
