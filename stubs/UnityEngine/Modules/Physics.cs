// Stand-in for UnityEngine's physics types: Rigidbody and colliders hold the values the game sets
// (forces change the velocity; nothing moves bodies). Physics queries answer from the colliders that
// exist: the world-space boxes of enabled colliders on active objects on the masked layers.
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
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Change(force, mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += Change(torque, mode);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>World-space axis-aligned box around the collider.</summary>
        public Bounds bounds { get { GetBox(out var lo, out var hi); return new Bounds((lo + hi) * 0.5f, hi - lo); } }
        internal virtual void GetBox(out Vector3 lo, out Vector3 hi) { lo = hi = transform.position; }
        /// <summary>Box around the eight transformed corners of a local box.</summary>
        protected void LocalBox(Vector3 center, Vector3 half, out Vector3 lo, out Vector3 hi)
        {
            lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            hi = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                var p = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z));
                lo = new Vector3(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y), Mathf.Min(lo.z, p.z));
                hi = new Vector3(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y), Mathf.Max(hi.z, p.z));
            }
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
        /// <summary>The capsule's axis is its local y.</summary>
        internal override void GetBox(out Vector3 lo, out Vector3 hi) => LocalBox(center, new Vector3(radius, Mathf.Max(height * 0.5f, radius), radius), out lo, out hi);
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
    }
}
