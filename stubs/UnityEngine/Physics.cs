// Stand-in for Unity's physics, only what the game calls: Rigidbody (position, velocity,
// MovePosition, constraints, gravity, landing on solid boxes), box colliders, Physics.Raycast against
// enabled colliders (not those the ray starts in, as in Unity), and
// triggers raising OnTriggerEnter when boxes meet, in the fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum CollisionDetectionMode { Discrete, Continuous }
    public enum RigidbodyInterpolation { None, Interpolate }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag, angularDrag;
        public bool useGravity = true, isKinematic, detectCollisions = true;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyInterpolation interpolation;
        internal Vector3? moveTarget;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public void MovePosition(Vector3 p) { moveTarget = p; }
        /// <summary>
        /// The rotation is set at once here, whereas MovePosition waits for the next fixed step;
        /// Unity applies MoveRotation in the physics step as well.
        /// </summary>
        public void MoveRotation(Quaternion q) { transform.rotation = q; }
        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        public void AddForce(Vector3 f, ForceMode mode)
        {
            velocity += mode == ForceMode.Impulse ? f / mass : mode == ForceMode.VelocityChange ? f : mode == ForceMode.Acceleration ? f * Time.fixedDeltaTime : f / mass * Time.fixedDeltaTime;
        }
        public void Sleep() { velocity = Vector3.zero; }
        public void WakeUp() { }
    }

    public class Collider : Component
    {
        private bool _enabled = true;
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(transform.lossyScale, size), e = s * 0.5f, c = transform.TransformPoint(center);
                // The box turned by the object's rotation, as an axis-aligned box.
                Vector3 ext = Vector3.zero;
                foreach (Vector3 axis in new[] { Vector3.right * e.x, Vector3.up * e.y, Vector3.forward * e.z })
                {
                    Vector3 r = transform.rotation * axis;
                    ext += new Vector3(Mathf.Abs(r.x), Mathf.Abs(r.y), Mathf.Abs(r.z));
                }
                return new Bounds(c, ext * 2);
            }
        }
    }
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds { get { float r = radius * Mathf.Max(transform.lossyScale.x, transform.lossyScale.y, transform.lossyScale.z); return new Bounds(transform.TransformPoint(center), Vector3.one * r * 2); } }
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        /// <summary>
        /// The capsule's box ignores rotation and always runs its height along Y, unlike Unity's
        /// capsule, which turns with the object and has a direction setting.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, new Vector3(radius * 2, height, radius * 2))); } }
    }
    public class Collision { public Collider collider; public GameObject gameObject { get { return collider.gameObject; } } }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) { return origin + direction * d; }
    }
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        /// <summary>
        /// Every layer name maps to layer 0 in this stub, while Unity gives the named layer's
        /// index, or -1 for an unknown name.
        /// </summary>
        public static int NameToLayer(string n) { return 0; }
        /// <summary>
        /// All bits are set, so every layer passes whatever names are given; Unity sets only the
        /// bits of the named layers.
        /// </summary>
        public static int GetMask(params string[] n) { return -1; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        private static Collider[] Colliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.SceneObjects())
                if (go.activeInHierarchy) list.AddRange(go.components.OfType<Collider>().Where(c => c.enabled && !c.destroyed));
            return list.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(origin, direction, out h, float.PositiveInfinity); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { RaycastHit h; return Raycast(origin, direction, out h, maxDistance); }
        /// <summary>
        /// The layer mask is ignored, so every solid collider can be hit, unlike Unity, which skips
        /// colliders on layers outside the mask.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, maxDistance); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Raycast(origin, direction, out hit, float.PositiveInfinity); }
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray.origin, ray.direction, out hit, maxDistance); }
        /// <summary>Casts against the solid colliders' boxes; triggers are not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = default(RaycastHit);
            Vector3 d = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Colliders())
            {
                if (c.isTrigger) continue;
                Bounds box = c.bounds;
                float t;
                // The normal points back along the ray, not out of the surface that was hit as in
                // Unity.
                if (!box.Contains(origin) && RayBox(origin, d, box, out t) && t <= best) { best = t; hit = new RaycastHit { collider = c, distance = t, point = origin + d * t, normal = -d }; }
            }
            return hit.collider != null;
        }
        private static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t)
        {
            float tmin = 0, tmax = float.PositiveInfinity;
            Vector3 min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > max[i]) { t = 0; return false; } continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) { t = 0; return false; }
            }
            t = tmin;
            return true;
        }

        /// <summary>A falling body stops on the top of the solid box it comes down on.</summary>
        private static void Land(Rigidbody rb, Collider[] colliders)
        {
            if (rb.velocity.y > 0) return;
            foreach (Collider own in rb.GetComponentsInChildren<Collider>())
            {
                if (own.isTrigger || !own.enabled) continue;
                Bounds body = own.bounds;
                foreach (Collider c in colliders)
                {
                    if (c.isTrigger || c.transform.root == rb.transform.root) continue;
                    Bounds box = c.bounds;
                    if (!body.Intersects(box) || body.min.y < box.max.y - 0.5f) continue;
                    rb.position += Vector3.up * (box.max.y - body.min.y);
                    rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                    return;
                }
            }
        }

        /// <summary>One fixed step: bodies move, then meeting boxes raise OnTriggerEnter.</summary>
        internal static void Simulate(float dt)
        {
            // Moving bodies adds or removes no collider: one list serves the whole step.
            Collider[] all = Colliders();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb == null) continue;
                if (rb.moveTarget.HasValue) { rb.position = rb.moveTarget.Value; rb.moveTarget = null; }
                else if (!rb.isKinematic)
                {
                    // Drag, angular velocity and the rotation constraints have no effect in this
                    // step, though Unity applies them.
                    if (rb.useGravity) rb.velocity += gravity * dt;
                    Vector3 v = rb.velocity;
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                    rb.position += v * dt;
                    Land(rb, all);
                }
            }
            // Each collider's body, root and box are read once a step, not once a pair.
            bool[] hasBody = all.Select(c => c.attachedRigidbody != null).ToArray();
            Transform[] roots = all.Select(c => c.transform.root).ToArray();
            Bounds[] boxes = all.Select(c => c.bounds).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (!hasBody[i] && !hasBody[j]) continue;
                    if (roots[i] == roots[j]) continue;
                    if (!boxes[i].Intersects(boxes[j])) continue;
                    var pair = (a, b);
                    now.Add(pair);
                    if (touching.Contains(pair)) continue;
                    // Only OnTriggerEnter is raised; the OnTriggerStay, OnTriggerExit and
                    // OnCollision messages that Unity sends never come from this stub.
                    foreach (MonoBehaviour mb in a.gameObject.components.OfType<MonoBehaviour>().ToArray()) if (mb.isActiveAndEnabled) Engine.Call(mb, "OnTriggerEnter", b);
                    foreach (MonoBehaviour mb in b.gameObject.components.OfType<MonoBehaviour>().ToArray()) if (mb.isActiveAndEnabled) Engine.Call(mb, "OnTriggerEnter", a);
                }
            touching.Clear();
            touching.UnionWith(now);
        }
    }
}
