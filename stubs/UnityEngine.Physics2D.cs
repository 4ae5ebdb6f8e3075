// Stand-in for Unity (UnityEngine): plain 2D physics with axis-aligned boxes.
// Not Unity: bodies fall, land on the tops of solid boxes and touch triggers (see ../shared/standin.md).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component { }

    public class Collision
    {
        public Collider collider;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 Size { get { return Vector2.zero; } }
        internal Vector2 Center { get { return (Vector2)transform.position + offset; } }
        internal float Top { get { return Center.y + Size.y / 2; } }
        internal float Bottom { get { return Center.y - Size.y / 2; } }
        internal bool Live { get { return enabled && gameObject.activeInHierarchy; } }

        internal bool OverlapsX(Collider2D other)
        {
            return Math.Abs(Center.x - other.Center.x) < (Size.x + other.Size.x) / 2;
        }

        internal bool Overlaps(Collider2D other)
        {
            return OverlapsX(other) && Math.Abs(Center.y - other.Center.y) < (Size.y + other.Size.y) / 2;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 Size { get { return size; } }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>
        /// In this stub angularVelocity is only stored and never turns the body, unlike Unity,
        /// which rotates the body by it in each physics step.
        /// </summary>
        public float angularVelocity;
        public float mass = 1;
        public float gravityScale = 1;
        internal Collider2D contact;
        internal readonly HashSet<Collider2D> triggers = new HashSet<Collider2D>();

        public void AddForce(Vector2 force) { velocity += force / mass * Time.fixedDeltaTime; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float RestTolerance = 0.05f;

        internal static void Reset() { gravity = new Vector2(0, -9.81f); }

        static Collider2D[] Colliders() { return Engine.components.OfType<Collider2D>().Where(c => c.Live).ToArray(); }

        /// <summary>The live colliders that a box swept from origin along direction meets, nearest first.</summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity)
        {
            // The angle argument is ignored here, so the box is never rotated, unlike Unity, which
            // casts the box turned by angle degrees.
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders())
            {
                Vector2 half = (size + c.Size) / 2;
                float enter = 0, exit = distance;
                bool hit = Slab(origin.x, direction.x, c.Center.x - half.x, c.Center.x + half.x, ref enter, ref exit)
                        && Slab(origin.y, direction.y, c.Center.y - half.y, c.Center.y + half.y, ref enter, ref exit);
                if (hit) hits.Add(new RaycastHit2D { collider = c, distance = enter });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static bool Slab(float start, float dir, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(dir) < 1e-6f) return start > min && start < max;
            float t1 = (min - start) / dir, t2 = (max - start) / dir;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Engine.components.OfType<Rigidbody2D>().ToArray())
            {
                BoxCollider2D box = body.GetComponent<BoxCollider2D>();
                if (!body.gameObject.activeInHierarchy || box == null) continue;
                Collider2D contact = body.contact;
                if (contact != null)
                {
                    float gap = box.Bottom - contact.Top;
                    if (contact.Live && body.velocity.y <= 0 && box.OverlapsX(contact) && gap >= -0.01f && gap <= RestTolerance)
                    {
                        body.transform.position += new Vector3(0, -gap, 0);
                        body.velocity = Vector2.zero;
                    }
                    else
                    {
                        body.contact = null;
                        Touch(body, box, contact, "OnCollisionExit2D");
                    }
                }
                if (body.contact == null && dt > 0)
                {
                    body.velocity += gravity * body.gravityScale * dt;
                    float bottom = box.Bottom;
                    body.transform.position += (Vector3)(body.velocity * dt);
                    Collider2D ground = Colliders()
                        .Where(c => !c.isTrigger && c.gameObject != body.gameObject && box.OverlapsX(c) && bottom >= c.Top - 0.01f && box.Bottom <= c.Top)
                        .OrderByDescending(c => c.Top).FirstOrDefault();
                    if (ground != null)
                    {
                        body.transform.position += new Vector3(0, ground.Top - box.Bottom, 0);
                        body.velocity = Vector2.zero;
                        body.contact = ground;
                        Touch(body, box, ground, "OnCollisionEnter2D");
                    }
                }
                foreach (Collider2D trigger in body.triggers.Where(t => !t.Live || !t.Overlaps(box)).ToArray())
                {
                    body.triggers.Remove(trigger);
                    Touch(body, box, trigger, "OnTriggerExit2D");
                }
                foreach (Collider2D trigger in Colliders().Where(c => c.isTrigger && c.gameObject != body.gameObject && c.Overlaps(box) && !body.triggers.Contains(c)))
                {
                    if (!trigger.Live || !box.Live) continue;
                    body.triggers.Add(trigger);
                    Touch(body, box, trigger, "OnTriggerEnter2D");
                }
            }
        }

        static void Touch(Rigidbody2D body, Collider2D own, Collider2D other, string message)
        {
            bool collision = message.StartsWith("OnCollision");
            Engine.SendToObject(other.gameObject, message, collision ? new Collision2D { collider = own } : (object)own);
            Engine.SendToObject(body.gameObject, message, collision ? new Collision2D { collider = other } : (object)other);
        }
    }
}
