// Part of the stand-in for Unity 4's UnityEngine: plain physics (colliders are axis-aligned boxes at their objects'
// positions sized by their scale), Collider, BoxCollider, MeshCollider, PhysicMaterial, Rigidbody.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        // The rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        internal Vector3 Min => transform.position - Size / 2;
        internal Vector3 Max => transform.position + Size / 2;
        Vector3 Size { get { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            Vector3 o = ray.origin, d = ray.direction, min = Min, max = Max, n = Vector3.zero;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > enter) { enter = t1; n = Vector3.zero; n[i] = d[i] > 0 ? -1 : 1; }
                exit = Math.Min(exit, t2);
            }
            // A ray starting inside the box does not hit it, as in Unity.
            if (enter > exit || enter < 0 || enter > distance) return false;
            hitInfo = new RaycastHit { hitCollider = this, point = ray.GetPoint(enter), normal = n, distance = enter };
            return true;
        }

        internal bool Overlaps(Collider c)
        {
            Vector3 a = Min, b = Max, p = c.Min, q = c.Max;
            return a.x <= q.x && p.x <= b.x && a.y <= q.y && p.y <= b.y && a.z <= q.z && p.z <= b.z;
        }
    }

    public sealed class BoxCollider : Collider { }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            foreach (Collider c in Object.Live<Collider>())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out RaycastHit h, distance) && (!any || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    any = true;
                }
            return any;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0) =>
            Object.Live<Collider>().Where(c =>
            {
                Vector3 d = Vector3.Max(c.Min, Vector3.Min(position, c.Max)) - position;
                return (layerMask & (1 << c.gameObject.layer)) != 0 && d.sqrMagnitude <= radius * radius;
            }).ToArray();

        // One physics step, called by the frame loop: rigidbodies move, then trigger colliders that started to
        // overlap another collider get OnTriggerEnter, both sides (no Rigidbody needed here, unlike Unity).
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody r in Object.Live<Rigidbody>().ToList()) r.Step(dt);
            List<Collider> all = Object.Live<Collider>().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].gameObject != all[j].gameObject && all[i].Overlaps(all[j]))
                        now.Add((all[i], all[j]));
            foreach (var (a, b) in now)
                if (!touching.Contains((a, b)))
                {
                    if (a) a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                    if (b) b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
                }
            // Pairs that stop overlapping are dropped from touching without any OnTriggerExit,
            // which Unity sends. Solid colliders also never block or push rigidbodies here, unlike
            // Unity.
            touching.Clear();
            touching.UnionWith(now);
        }
    }

    public sealed class Rigidbody : Component
    {
        Vector3 force, torque;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }

        public void AddForce(Vector3 f) => force += f;
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
        public void AddTorque(Vector3 t) => torque += t;
        public void AddTorque(float x, float y, float z) => AddTorque(new Vector3(x, y, z));

        // Full force at the centre falling off linearly to none at the radius (a radius of 0 means no falloff);
        // the force points away from the explosion, whose centre is lowered by upwardsModifier.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0)
        {
            Vector3 pos = transform.position;
            float dist = Vector3.Distance(pos, explosionPosition);
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float scale = explosionRadius > 0 ? 1 - dist / explosionRadius : 1;
            Vector3 dir = (pos - (explosionPosition - new Vector3(0, upwardsModifier, 0))).normalized;
            AddForce(dir * (explosionForce * scale));
        }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += (force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
                transform.position += velocity * dt;
                if (!freezeRotation)
                {
                    // Torque is divided by mass here, where Unity uses the body's inertia tensor.
                    // There is also no angular drag, which defaults to 0.05 in Unity.
                    angularVelocity += torque / mass * dt;
                    float w = angularVelocity.magnitude;
                    if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
                }
            }
            force = torque = Vector3.zero;
        }
    }
}
