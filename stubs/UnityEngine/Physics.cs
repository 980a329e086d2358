// Stand-in for the engine's camera and physics, plain and not rebuilt: a perspective camera,
// ray and line casts against box and sphere colliders, and rigid bodies that slide on the table
// plane, slow down under drag, come to rest, bounce off each other and off static boxes, and fall
// once their centre passes over a trigger collider (a hole).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView = 60;

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main => Engine.Objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float PixelsPerUnitDepth => Screen.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360);

        /// <summary>Pixels from the bottom left; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float k = PixelsPerUnitDepth / p.z;
            return new Vector3(Screen.width / 2f + p.x * k, Screen.height / 2f + p.y * k, p.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var local = new Vector3((position.x - Screen.width / 2f) / PixelsPerUnitDepth, (position.y - Screen.height / 2f) / PixelsPerUnitDepth, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;
        /// <summary>
        /// The hit's transform here is always the collider's own, whereas Unity's
        /// RaycastHit.transform gives the transform of the attached Rigidbody when the collider has
        /// one.
        /// </summary>
        public Transform transform => collider == null ? null : collider.transform;
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        internal Collision(GameObject other) { gameObject = other; }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        internal abstract bool Contains(Vector3 p);
        /// <summary>Distance along the unit direction to where the ray enters, if it does.</summary>
        internal abstract float? Enter(Vector3 origin, Vector3 dir);
        /// <summary>Whether the point lies over the collider, seen from above.</summary>
        internal abstract bool Under(Vector3 p);
    }

    /// <summary>An axis-aligned box of size · localScale around the object's position.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The box ignores the object's rotation and has no center offset, and it takes the
        /// object's own localScale rather than its scale in the world; Unity's BoxCollider turns
        /// with the transform, is shifted by its center, and uses the lossy scale.
        /// </summary>
        internal Vector3 Half => new Vector3(size.x * transform.localScale.x, size.y * transform.localScale.y, size.z * transform.localScale.z) / 2;

        internal override bool Contains(Vector3 p)
        {
            var d = p - transform.position; var h = Half;
            return Math.Abs(d.x) < h.x && Math.Abs(d.y) < h.y && Math.Abs(d.z) < h.z;
        }

        internal override bool Under(Vector3 p)
        {
            var d = p - transform.position; var h = Half;
            return Math.Abs(d.x) < h.x && Math.Abs(d.z) < h.z;
        }

        internal override float? Enter(Vector3 o, Vector3 dir)
        {
            var c = transform.position; var h = Half;
            float near = 0, far = float.MaxValue;
            float[] origin = { o.x - c.x, o.y - c.y, o.z - c.z }, d = { dir.x, dir.y, dir.z }, half = { h.x, h.y, h.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(origin[i]) > half[i]) return null;
                    continue;
                }
                float t1 = (-half[i] - origin[i]) / d[i], t2 = (half[i] - origin[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : (float?)null;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        /// <summary>
        /// Only localScale.x scales the radius here, while Unity's SphereCollider takes the largest
        /// absolute axis of the object's lossy scale.
        /// </summary>
        internal float Radius => radius * transform.localScale.x;

        internal override bool Contains(Vector3 p) => Vector3.Distance(p, transform.position) < Radius;

        internal override bool Under(Vector3 p)
        {
            float dx = p.x - transform.position.x, dz = p.z - transform.position.z;
            return dx * dx + dz * dz < Radius * Radius;
        }

        internal override float? Enter(Vector3 o, Vector3 dir)
        {
            var m = o - transform.position;
            float b = Vector3.Dot(m, dir), c = Vector3.Dot(m, m) - Radius * Radius;
            float disc = b * b - c;
            if (disc < 0) return null;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0 ? t : (float?)null;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public float drag;
        public Vector3 velocity;
        internal bool falling;

        /// <summary>A force over one fixed step.</summary>
        public void AddForce(Vector3 force) => velocity += force * Engine.FrameStep / mass;
    }

    public static class Physics
    {
        const int Substeps = 8;
        const float Gravity = 9.81f, Restitution = 0.9f, RestSpeed = 0.05f;
        static readonly HashSet<(Object, Object)> contacts = new HashSet<(Object, Object)>();

        static IEnumerable<Collider> Colliders => Engine.Objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Collider>()).Where(c => !c.destroyed).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Cast(ray.origin, ray.direction, float.MaxValue, out hitInfo);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) =>
            Cast(start, (end - start).normalized, Vector3.Distance(start, end), out hitInfo);

        /// <summary>The nearest collider along the line, triggers included, leaving out those the line starts inside.</summary>
        static bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var c in Colliders)
            {
                if (c.Contains(origin)) continue;
                var t = c.Enter(origin, dir);
                if (t.HasValue && t.Value <= best)
                {
                    best = t.Value;
                    hitInfo = new RaycastHit { collider = c, distance = t.Value, point = origin + dir * t.Value };
                }
            }
            return hitInfo.collider != null;
        }

        internal static void Step(float dt)
        {
            var colliders = Colliders.ToList();
            var bodies = colliders.OfType<SphereCollider>().Select(s => (s, rb: s.GetComponent<Rigidbody>())).Where(b => b.rb != null).ToList();
            var walls = colliders.OfType<BoxCollider>().Where(b => !b.isTrigger && b.GetComponent<Rigidbody>() == null).ToList();
            var holes = colliders.Where(c => c.isTrigger).ToList();
            var touching = new HashSet<(Object, Object)>();
            float h = dt / Substeps;
            for (int step = 0; step < Substeps; step++)
            {
                foreach (var (s, rb) in bodies)
                {
                    if (!rb.falling && holes.Any(hole => hole.Under(s.transform.position)))
                    {
                        rb.falling = true;
                        rb.velocity = Vector3.zero;
                    }
                    // Gravity acts here only once a body has passed over a trigger, and a body on
                    // the table never changes its height. Unity's Rigidbody pulls every body down
                    // on every step unless useGravity is off, and a trigger does not make bodies
                    // fall.
                    if (rb.falling) rb.velocity.y -= Gravity * h;
                    s.transform.position += rb.velocity * h;
                }
                var onTable = bodies.Where(b => !b.rb.falling).ToList();
                for (int i = 0; i < onTable.Count; i++)
                {
                    for (int j = i + 1; j < onTable.Count; j++)
                        if (Bounce(onTable[i], onTable[j])) touching.Add((onTable[i].s.gameObject, onTable[j].s.gameObject));
                    foreach (var wall in walls)
                        if (Bounce(onTable[i], wall)) touching.Add((onTable[i].s.gameObject, wall.gameObject));
                }
            }
            foreach (var (s, rb) in bodies.Where(b => !b.rb.falling))
            {
                rb.velocity *= Math.Max(0, 1 - rb.drag * dt);
                if (new Vector3(rb.velocity.x, 0, rb.velocity.z).magnitude < RestSpeed) rb.velocity = Vector3.zero;
            }
            foreach (var (a, b) in touching.Where(t => !contacts.Contains(t)))
            {
                Engine.SendCollision((GameObject)a, (GameObject)b);
                Engine.SendCollision((GameObject)b, (GameObject)a);
            }
            contacts.Clear();
            contacts.UnionWith(touching);
        }

        /// <summary>Two discs on the table plane: separates them and exchanges the normal velocity.</summary>
        static bool Bounce((SphereCollider s, Rigidbody rb) a, (SphereCollider s, Rigidbody rb) b)
        {
            var d = b.s.transform.position - a.s.transform.position;
            d.y = 0;
            float dist = d.magnitude, reach = a.s.Radius + b.s.Radius;
            if (dist >= reach || dist < 1e-6f) return false;
            var n = d / dist;
            float total = a.rb.mass + b.rb.mass;
            a.s.transform.position -= n * ((reach - dist) * b.rb.mass / total);
            b.s.transform.position += n * ((reach - dist) * a.rb.mass / total);
            float closing = Vector3.Dot(a.rb.velocity - b.rb.velocity, n);
            if (closing > 0)
            {
                float impulse = (1 + Restitution) * closing / total;
                a.rb.velocity -= n * (impulse * b.rb.mass);
                b.rb.velocity += n * (impulse * a.rb.mass);
            }
            return true;
        }

        /// <summary>A disc against a static box at its height: pushed out and reflected.</summary>
        static bool Bounce((SphereCollider s, Rigidbody rb) a, BoxCollider wall)
        {
            var p = a.s.transform.position; var c = wall.transform.position; var h = wall.Half;
            float r = a.s.Radius;
            if (Math.Abs(p.y - c.y) >= h.y + r) return false;
            var closest = new Vector3(Math.Clamp(p.x, c.x - h.x, c.x + h.x), p.y, Math.Clamp(p.z, c.z - h.z, c.z + h.z));
            var d = p - closest;
            float dist = d.magnitude;
            if (dist >= r || dist < 1e-6f) return false;
            var n = d / dist;
            a.s.transform.position = closest + n * r;
            float into = Vector3.Dot(a.rb.velocity, n);
            if (into < 0) a.rb.velocity -= n * ((1 + Restitution) * into);
            return true;
        }
    }
}
