// Stand-in for Unity's physics, plainly: gravity on rigidbodies, box colliders pushed apart, collision messages, raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
    }

    public class BoxCollider : Component
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        // World-space box; a rotated box by its corners.
        public Bounds bounds
        {
            get
            {
                var lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                var hi = -lo;
                for (int i = 0; i < 8; ++i)
                {
                    var corner = center + new Vector3(size.x * ((i & 1) - 0.5f), size.y * (((i >> 1) & 1) - 0.5f), size.z * (((i >> 2) & 1) - 0.5f));
                    var world = transform.position + transform.rotation * corner;
                    lo = Vector3.Min(lo, world);
                    hi = Vector3.Max(hi, world);
                }
                return new Bounds((lo + hi) / 2f, hi - lo);
            }
        }
    }

    public class Collision
    {
        /// <summary>
        /// Only the other object is carried, while Unity's Collision also gives contacts, impulse
        /// and relative velocity.
        /// </summary>
        public GameObject gameObject;
    }

    public static class Physics
    {
        const float gravity = -9.81f;
        const float contact = 1e-3f;
        internal static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        /// <summary>
        /// Tests each collider's axis-aligned world bounds, so a rotated box can be hit in the
        /// empty corners of its bounds; Unity tests the box itself.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            direction = direction.normalized;
            foreach (var box in Engine.FindAll<BoxCollider>())
            {
                var b = box.bounds;
                float near = 0f, far = maxDistance;
                bool inside = true;
                for (int axis = 0; axis < 3; ++axis)
                {
                    inside &= b.min[axis] <= origin[axis] && origin[axis] <= b.max[axis];
                    if (Math.Abs(direction[axis]) < 1e-6f)
                    {
                        if (origin[axis] < b.min[axis] || b.max[axis] < origin[axis])
                        {
                            far = -1f;
                        }
                        continue;
                    }
                    var t1 = (b.min[axis] - origin[axis]) / direction[axis];
                    var t2 = (b.max[axis] - origin[axis]) / direction[axis];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (!inside && near <= far)
                {
                    return true;
                }
            }
            return false;
        }

        internal static void Step()
        {
            var dt = Time.fixedDeltaTime;
            var boxes = Engine.FindAll<BoxCollider>().ToList();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            foreach (var body in Engine.FindAll<Rigidbody>().Where(r => !r.isKinematic).ToList())
            {
                body.velocity.y += gravity * dt;
                body.transform.position += body.velocity * dt;
                var box = body.GetComponent<BoxCollider>();
                if (box == null)
                {
                    continue;
                }
                foreach (var other in boxes.Where(b => b.gameObject != body.gameObject))
                {
                    Bounds a = box.bounds, b = other.bounds;
                    var overlap = Vector3.Min(a.max, b.max) - Vector3.Max(a.min, b.min);
                    if (overlap.x <= contact || overlap.y <= contact || overlap.z <= contact)
                    {
                        continue;
                    }
                    int axis = overlap.x < overlap.y ? (overlap.x < overlap.z ? 0 : 2) : (overlap.y < overlap.z ? 1 : 2);
                    var push = Vector3.zero;
                    push[axis] = a.center[axis] < b.center[axis] ? -overlap[axis] : overlap[axis];
                    body.transform.position += push;
                    // Every contact stops the body dead, and the body never turns; Unity's solver
                    // applies friction, bounce and torque.
                    body.velocity = Vector3.zero;
                    now.Add((box, other));
                    if (!touching.Contains((box, other)))
                    {
                        Collide(body.gameObject, other.gameObject);
                        Collide(other.gameObject, body.gameObject);
                    }
                }
            }
            touching = now;
        }

        static void Collide(GameObject target, GameObject other)
        {
            foreach (var behaviour in target.components.OfType<Behaviour>().Where(b => b.enabledCalled).ToList())
            {
                Engine.Send(behaviour, "OnCollisionEnter", new Collision { gameObject = other });
            }
        }
    }
}
