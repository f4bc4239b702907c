// Stand-in for the Unity engine's 2D physics: bodies move by velocity with drag (no gravity), static
// non-trigger colliders push bodies out, and overlaps send the trigger and collision messages.
// Circles and axis-aligned boxes only; a polygon is taken as a circle of radius 0.5.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float drag;

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            // Force mode changes velocity at once by force / mass * fixedDeltaTime; Unity instead
            // collects the force and applies it during the next physics step.
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null)
                        return rb;
                }
                return null;
            }
        }

        internal Vector2 center => transform.position;

        internal float Scale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        // The half size of a box, or a circle's radius as (r, r) with isBox false.
        internal virtual Vector2 Extent(out bool isBox)
        {
            isBox = false;
            return new Vector2(0.5f, 0.5f) * Scale;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 Extent(out bool isBox)
        {
            isBox = false;
            return new Vector2(radius, radius) * Scale;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 Extent(out bool isBox)
        {
            isBox = true;
            Vector3 s = transform.lossyScale;
            return new Vector2(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y)) / 2f;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset()
        {
            touching.Clear();
        }

        private static List<Collider2D> Live() => Engine.objects
                .Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider2D>())
                .Where(c => c.enabled)
                .ToList();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Live().Where(c => ((1 << c.gameObject.layer) & layerMask) != 0 &&
                    Penetration(point, new Vector2(radius, radius), false, c) != null).ToArray();
        }

        /// <summary>
        /// How far a shape at a must move to leave collider b (pointing away from b), or null when
        /// they do not overlap.
        /// </summary>
        private static Vector2? Penetration(Vector2 a, Vector2 aExtent, bool aBox, Collider2D b)
        {
            Vector2 bExtent = b.Extent(out bool bBox);
            Vector2 d = a - b.center;
            if (!aBox && !bBox)
            {
                float r = aExtent.x + bExtent.x;
                float m = d.magnitude;
                if (m >= r)
                    return null;
                return (m > 1e-5f ? d / m : Vector2.right) * (r - m);
            }
            if (!aBox && bBox)
            {
                Vector2 closest = new Vector2(Mathf.Clamp(d.x, -bExtent.x, bExtent.x), Mathf.Clamp(d.y, -bExtent.y, bExtent.y));
                Vector2 out1 = d - closest;
                float m = out1.magnitude;
                if (m >= aExtent.x)
                    return null;
                if (m > 1e-5f)
                    return out1 / m * (aExtent.x - m);
                float px = bExtent.x - Math.Abs(d.x) + aExtent.x, py = bExtent.y - Math.Abs(d.y) + aExtent.y;
                return px < py ? new Vector2(Math.Sign(d.x) * px, 0f) : new Vector2(0f, Math.Sign(d.y) * py);
            }
            float ox = aExtent.x + bExtent.x - Math.Abs(d.x), oy = aExtent.y + bExtent.y - Math.Abs(d.y);
            if (ox <= 0f || oy <= 0f)
                return null;
            return ox < oy ? new Vector2(d.x < 0f ? -ox : ox, 0f) : new Vector2(0f, d.y < 0f ? -oy : oy);
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D rb in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
            {
                rb.velocity *= 1f / (1f + dt * rb.drag);
                rb.transform.position += (Vector3)(rb.velocity * dt);
            }

            List<Collider2D> live = Live();
            Rigidbody2D[] bodies = live.Select(c => c.attachedRigidbody).ToArray();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                Collider2D a = live[i];
                Rigidbody2D ra = bodies[i];
                if (ra == null)
                    continue;
                for (int j = 0; j < live.Count; j++)
                {
                    Collider2D b = live[j];
                    Rigidbody2D rb = bodies[j];
                    if (ra == rb || (rb != null && j < i))
                        continue;
                    if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy)
                        continue;
                    Vector2 aExtent = a.Extent(out bool aBox);
                    Vector2? push = Penetration(a.center, aExtent, aBox, b);
                    if (push == null)
                        continue;

                    now.Add((a, b));
                    bool isNew = !touching.Contains((a, b));
                    // Only enter messages are sent; unlike Unity, no OnTriggerStay2D,
                    // OnTriggerExit2D or OnCollisionExit2D message is ever produced, though the
                    // pair is still recorded in touching.
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (isNew)
                        {
                            Send(a, "OnTriggerEnter2D", b);
                            Send(b, "OnTriggerEnter2D", a);
                        }
                        continue;
                    }

                    if (isNew)
                    {
                        Send(a, "OnCollisionEnter2D", new Collision2D { gameObject = Owner(b) });
                        Send(b, "OnCollisionEnter2D", new Collision2D { gameObject = Owner(a) });
                    }
                    Send(a, "OnCollisionStay2D", new Collision2D { gameObject = Owner(b) });
                    Send(b, "OnCollisionStay2D", new Collision2D { gameObject = Owner(a) });

                    // Only a body overlapping a collider with no rigidbody is moved out; two
                    // bodies that overlap get the collision messages but stay where they are,
                    // unlike in Unity, which separates them.
                    if (rb == null)
                        PushOut(ra, push.Value);
                }
            }
            touching = now;
        }

        private static GameObject Owner(Collider2D c) => c.attachedRigidbody != null ? c.attachedRigidbody.gameObject : c.gameObject;

        private static void PushOut(Rigidbody2D body, Vector2 push)
        {
            body.transform.position += (Vector3)push;
            Vector2 normal = push.normalized;
            float into = body.velocity.x * normal.x + body.velocity.y * normal.y;
            if (into < 0f)
                body.velocity -= normal * into;
        }

        private static void Send(Collider2D c, string message, object arg)
        {
            Engine.SendToObject(c.gameObject, message, arg);
            Rigidbody2D rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject)
                Engine.SendToObject(rb.gameObject, message, arg);
        }
    }
}
