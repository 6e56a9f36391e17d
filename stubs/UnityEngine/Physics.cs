// Stand-in for the Unity engine (UnityEngine): colliders, Rigidbody, collisions, rays and the plain
// physics pass (every collider is a sphere; bodies never move).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal virtual float LocalRadius { get { return 0; } }
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        internal override float LocalRadius { get { return radius; } }
        internal override Vector3 LocalCenter { get { return center; } }
    }

    // Taken as a sphere of the capsule's radius around its centre.
    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        internal override float LocalRadius { get { return radius; } }
        internal override Vector3 LocalCenter { get { return center; } }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionY = 4, FreezeRotationX = 16, FreezeRotationZ = 64, FreezePosition = 14
    }

    public enum ForceMode { Impulse = 1 }

    // Records the forces AddForce is given; the stand-in moves no body.
    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints { get; set; }
        [NonSerialized] public readonly List<(Vector3 force, ForceMode mode)> addedForces = new List<(Vector3, ForceMode)>();

        public void AddForce(Vector3 force, ForceMode mode) { addedForces.Add((force, mode)); }

        /// <summary>
        /// Does nothing here and adds nothing to addedForces, unlike Unity, which pushes the body
        /// away from explosionPosition with a force that fades over explosionRadius.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) { }
    }

    public struct ContactPoint
    {
        internal Vector3 _point;
        public Vector3 point { get { return _point; } }
    }

    public class Collision
    {
        internal Collider _collider;
        internal ContactPoint[] _contacts;
        internal Vector3 _impulse;
        public Collider collider { get { return _collider; } }
        public ContactPoint[] contacts { get { return _contacts; } }
        public Vector3 impulse { get { return _impulse; } }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            // Only "Player" is known, as layer 8, and every other name gives -1, including
            // built-in ones such as "Default". Unity returns -1 only for a name that no layer has.
            return layerName == "Player" ? 8 : -1;
        }
    }

    public static class Physics
    {
        struct Shape
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 center;
            public float radius;
        }

        static HashSet<long> _triggerPairs = new HashSet<long>();

        internal static void Reset() { _triggerPairs = new HashSet<long>(); }

        static bool Usable(Collider c) { return Object.Alive(c) && c.enabled && c.gameObject.activeInHierarchy; }

        static Shape ShapeOf(Collider c)
        {
            var t = c.transform;
            var s = t.lossyScale;
            float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Rigidbody body = null;
            for (var p = t; p != null && body == null; p = p._parent)
            {
                var rb = p.gameObject.GetComponent<Rigidbody>();
                if (Object.Alive(rb)) body = rb;
            }
            return new Shape { collider = c, body = body, center = t.TransformPoint(c.LocalCenter), radius = c.LocalRadius * scale };
        }

        static List<Shape> Shapes()
        {
            var list = new List<Shape>();
            foreach (var c in World.colliders.ToArray())
                if (Usable(c)) list.Add(ShapeOf(c));
            return list;
        }

        // One pass per fixed step: overlapping pairs with a body on at least one side get
        // OnTriggerEnter/OnTriggerStay (either is a trigger) or OnCollisionStay.
        internal static void Step()
        {
            var shapes = Shapes();
            var now = new HashSet<long>();
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    var a = shapes[i];
                    var b = shapes[j];
                    if (a.body == null && b.body == null) continue;
                    if (a.body != null && ReferenceEquals(a.body, b.body)) continue;
                    float dist = Vector3.Distance(a.center, b.center);
                    if (dist >= a.radius + b.radius) continue;
                    if (a.collider.isTrigger || b.collider.isTrigger)
                    {
                        long key = a.collider.id < b.collider.id
                            ? ((long)a.collider.id << 32) | (uint)b.collider.id
                            : ((long)b.collider.id << 32) | (uint)a.collider.id;
                        now.Add(key);
                        if (!_triggerPairs.Contains(key))
                        {
                            Deliver(a, "OnTriggerEnter", b.collider);
                            Deliver(b, "OnTriggerEnter", a.collider);
                        }
                        Deliver(a, "OnTriggerStay", b.collider);
                        Deliver(b, "OnTriggerStay", a.collider);
                    }
                    else
                    {
                        float sum = a.radius + b.radius;
                        var point = a.center + (b.center - a.center) * (sum > 0 ? a.radius / sum : 0.5f);
                        // impulse here is the unit vector from the other centre towards this one,
                        // not Unity's total impulse applied to resolve the contact.
                        Deliver(a, "OnCollisionStay", MakeCollision(b.collider, point, (a.center - b.center).normalized));
                        Deliver(b, "OnCollisionStay", MakeCollision(a.collider, point, (b.center - a.center).normalized));
                    }
                }
            // A pair that stops overlapping is simply dropped from the set, so no OnTriggerExit is
            // ever sent. Touching pairs also get no OnCollisionEnter or OnCollisionExit, all of
            // which Unity sends.
            _triggerPairs = now;
        }

        static Collision MakeCollision(Collider other, Vector3 point, Vector3 impulse)
        {
            return new Collision { _collider = other, _contacts = new[] { new ContactPoint { _point = point } }, _impulse = impulse };
        }

        // To the scripts on the collider's object and, when the body sits on a parent, on the body's.
        static void Deliver(Shape s, string message, object arg)
        {
            DeliverTo(s.collider.gameObject, message, arg);
            if (s.body != null && s.body.gameObject != s.collider.gameObject) DeliverTo(s.body.gameObject, message, arg);
        }

        static void DeliverTo(GameObject go, string message, object arg)
        {
            if (!Object.Alive(go) || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) World.Send(mb, message, arg);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            float best = float.MaxValue;
            foreach (var s in Shapes())
            {
                var oc = ray.origin - s.center;
                float b = Vector3.Dot(oc, ray.direction);
                float c = oc.sqrMagnitude - s.radius * s.radius;
                float disc = b * b - c;
                if (disc < 0) continue;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0 || t >= best) continue;
                best = t;
                found = true;
                var p = ray.origin + ray.direction * t;
                hitInfo = new RaycastHit { point = p, normal = (p - s.center).normalized };
            }
            return found;
        }
    }
}
