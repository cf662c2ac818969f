// Stand-in for the Unity engine's physics (UnityEngine): rigidbodies, sphere and box contacts,
// raycasts and the 2D point test. A plain stand-in of what SoundBox calls, not a physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float bounciness;
    }

    public sealed class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public sealed class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        [NonSerialized] internal Vector3 m_Force;

        /// <summary>
        /// This stub ignores position and only adds the force, so there is no torque, unlike Unity,
        /// which also turns the body when the point is off its centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            m_Force += force;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public PhysicMaterial material;
    }

    public sealed class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                var scale = transform.lossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            }
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        /// <summary>
        /// This box stays axis-aligned around the object's position, as BoxCollider2D's does,
        /// unlike Unity, whose box colliders turn with the transform and have their own centre
        /// offset.
        /// </summary>
        internal Bounds WorldBounds
        {
            get { return new Bounds(transform.position, Physics.Size(size, transform)); }
        }
    }

    public abstract class Collider2D : Component
    {
        internal abstract Bounds WorldBounds { get; }

        public bool OverlapPoint(Vector2 point)
        {
            return gameObject.activeInHierarchy && WorldBounds.Contains(new Vector3(point.x, point.y, transform.position.z));
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Bounds WorldBounds
        {
            get { return new Bounds(transform.position, Physics.Size(size, transform)); }
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        private static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// The nearest active, enabled sphere or box collider on the ray.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            direction = direction.normalized;
            foreach (var collider in Object.FindObjectsOfType<Collider>().Where(collider => collider.enabled))
            {
                float distance;
                var sphere = collider as SphereCollider;
                // A ray that starts inside a sphere or box hits it here at distance 0 (c <= 0 in
                // RaySphere, near stays 0 in Segment), unlike Unity, which does not report
                // colliders that contain the ray's origin.
                bool hit = sphere != null ? RaySphere(origin, direction, sphere.transform.position, sphere.WorldRadius, out distance)
                    : Segment(origin, direction, float.MaxValue, ((BoxCollider)collider).WorldBounds, out distance);
                if (hit && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.collider = collider;
                }
            }
            return hitInfo.collider != null;
        }

        internal static Vector3 Size(Vector3 size, Transform transform)
        {
            var scale = transform.lossyScale;
            return new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y), size.z * Math.Abs(scale.z));
        }

        /// <summary>
        /// Moves the bodies by gravity and their forces, then settles sphere-sphere and sphere-box
        /// contacts: a pair that starts to touch gets OnCollisionEnter on both sides.
        /// </summary>
        internal static void Simulate()
        {
            float step = Time.fixedDeltaTime;
            var spheres = Object.FindObjectsOfType<SphereCollider>().Where(sphere => sphere.enabled).ToArray();
            var before = spheres.Select(sphere => sphere.transform.position).ToArray();
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.velocity += (gravity + body.m_Force / body.mass) * step;
                body.m_Force = Vector3.zero;
                body.transform.position += body.velocity * step;
            }
            var boxes = Object.FindObjectsOfType<BoxCollider>().Where(box => box.enabled).ToArray();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < spheres.Length; i++)
            {
                for (int j = i + 1; j < spheres.Length; j++)
                {
                    Contact(spheres[i], spheres[j], touching, before[i]);
                }
                foreach (var box in boxes)
                {
                    Contact(spheres[i], box, touching, before[i]);
                }
            }
            s_Touching = touching;
        }

        internal static bool Segment(Vector3 origin, Vector3 direction, float length, Bounds bounds, out float distance)
        {
            float near = 0f;
            float far = length;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float from = origin[axis];
                float along = direction[axis];
                float min = bounds.min[axis];
                float max = bounds.max[axis];
                if (Math.Abs(along) < 1e-9f)
                {
                    if (from < min || from > max)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min - from) / along;
                float t2 = (max - from) / along;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                {
                    return false;
                }
            }
            distance = near;
            return true;
        }

        private static bool RaySphere(Vector3 origin, Vector3 direction, Vector3 center, float radius, out float distance)
        {
            var offset = origin - center;
            float b = Vector3.Dot(offset, direction);
            float c = offset.sqrMagnitude - radius * radius;
            float discriminant = b * b - c;
            distance = Math.Max(0f, -b - (float)Math.Sqrt(Math.Max(0f, discriminant)));
            return discriminant >= 0f && (c <= 0f || b < 0f);
        }

        /// <summary>
        /// A sphere whose centre crossed a box since before the step is put back out, and bounces,
        /// on the side where its centre was.
        /// </summary>
        private static void Contact(SphereCollider a, Collider b, HashSet<(Collider, Collider)> touching, Vector3 before)
        {
            var box = b as BoxCollider;
            var center = a.transform.position;
            var other = box != null ? box.WorldBounds.ClosestPoint(center) : b.transform.position;
            float reach = a.WorldRadius + (box != null ? 0f : ((SphereCollider)b).WorldRadius);
            var between = center - other;
            float distance = between.magnitude;
            if (box != null && Vector3.Dot(between, before - box.WorldBounds.ClosestPoint(before)) < 0f)
            {
                distance = -distance;
            }
            float overlap = reach - distance;
            // A gap this small still counts as touching, so a resting or sliding ball does not
            // start a new contact every step.
            if (overlap < -0.05f)
            {
                return;
            }
            touching.Add((a, b));
            var bodyA = a.GetComponent<Rigidbody>();
            var bodyB = b.GetComponent<Rigidbody>();
            var relative = (bodyA ? bodyA.velocity : Vector3.zero) - (bodyB ? bodyB.velocity : Vector3.zero);
            float inverseA = bodyA ? 1f / bodyA.mass : 0f;
            float inverseB = bodyB ? 1f / bodyB.mass : 0f;
            if (overlap > 0f && inverseA + inverseB > 0f)
            {
                var normal = Math.Abs(distance) > 1e-6f ? between / distance : Vector3.up;
                a.transform.position += normal * (overlap * inverseA / (inverseA + inverseB));
                b.transform.position -= normal * (overlap * inverseB / (inverseA + inverseB));
                float approach = Vector3.Dot(relative, normal);
                if (approach < 0f)
                {
                    // The two materials' bounciness is averaged; a collider without one has none.
                    float bounce = ((a.material ? a.material.bounciness : 0f) + (b.material ? b.material.bounciness : 0f)) / 2f;
                    float impulse = -(1f + bounce) * approach / (inverseA + inverseB);
                    if (bodyA)
                    {
                        bodyA.velocity += normal * (impulse * inverseA);
                    }
                    if (bodyB)
                    {
                        bodyB.velocity -= normal * (impulse * inverseB);
                    }
                }
            }
            // The stub sends OnCollisionEnter on the first step of touching even when neither
            // collider has a Rigidbody, unlike Unity, which sends collision messages only when at
            // least one side has a non-kinematic Rigidbody.
            if (!s_Touching.Contains((a, b)))
            {
                Host.SendToScripts(a.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = relative });
                Host.SendToScripts(b.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = -relative });
            }
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// The first active 2D collider that the segment from start to end touches.
        /// </summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end)
        {
            var hit = new RaycastHit2D();
            var direction = end - start;
            // This stub returns the first touching collider in FindObjectsOfType order, not the
            // nearest, unlike Unity, whose Linecast reports the hit closest to start.
            foreach (var collider in Object.FindObjectsOfType<Collider2D>())
            {
                var bounds = collider.WorldBounds;
                float distance;
                if (Physics.Segment(new Vector3(start.x, start.y, bounds.center.z), direction, 1f, bounds, out distance))
                {
                    hit.collider = collider;
                    break;
                }
            }
            return hit;
        }
    }
}
