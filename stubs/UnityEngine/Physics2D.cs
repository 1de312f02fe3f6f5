// Stand-in for the Unity engine: simple 2D physics of axis-aligned boxes.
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

    public struct LayerMask
    {
        public int value;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool simulated { get; set; } = true;

        // On a mass of 1.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        internal virtual Vector2 extents => Vector2.zero;

        internal bool Overlaps(Collider2D other)
        {
            var distance = transform.position - other.transform.position;
            return Math.Abs(distance.x) < extents.x + other.extents.x - 0.0001f
                && Math.Abs(distance.y) < extents.y + other.extents.y - 0.0001f;
        }

        internal float Distance(Vector2 point)
        {
            Vector2 center = transform.position;
            var closest = new Vector2(Mathf.Clamp(point.x, center.x - extents.x, center.x + extents.x),
                Mathf.Clamp(point.y, center.y - extents.y, center.y + extents.y));
            return (closest - point).magnitude;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 extents => size * 0.5f;
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Distance(point) <= radius).ToArray();

        private static List<Collider2D> Colliders() =>
            Engine.components.OfType<Collider2D>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();

        // Gravity, then a move one axis at a time that stops at solid colliders, then the triggers entered.
        internal static void Step()
        {
            foreach (var body in Engine.components.OfType<Rigidbody2D>().Where(b => b.simulated && b.gameObject.activeInHierarchy).ToList())
            {
                var own = body.GetComponent<Collider2D>();
                body.velocity += gravity * (body.gravityScale * Time.deltaTime);
                if (Blocked(own, new Vector3(body.velocity.x * Time.deltaTime, 0)))
                {
                    body.velocity = new Vector2(0, body.velocity.y);
                }

                if (Blocked(own, new Vector3(0, body.velocity.y * Time.deltaTime)))
                {
                    body.velocity = new Vector2(body.velocity.x, 0);
                }

                // Only OnTriggerEnter2D is sent. Unity also sends OnTriggerStay2D and
                // OnTriggerExit2D, and OnCollisionEnter2D and its kin for solid contacts, none of
                // which this stub produces.
                foreach (var trigger in Colliders().Where(c => c.isTrigger && c.gameObject != body.gameObject))
                {
                    if (!own.Overlaps(trigger))
                    {
                        touching.Remove((own, trigger));
                    }
                    else if (touching.Add((own, trigger)))
                    {
                        Engine.Send(body.gameObject, "OnTriggerEnter2D", trigger);
                        Engine.Send(trigger.gameObject, "OnTriggerEnter2D", own);
                    }
                }
            }
        }

        /// <summary>
        /// A blocked axis simply does not move for that step, so a body can stop short of a wall or
        /// the ground by up to one step's distance, whereas Unity resolves contacts so the body
        /// ends up touching.
        /// </summary>
        private static bool Blocked(Collider2D own, Vector3 move)
        {
            own.transform.position += move;
            if (!Colliders().Any(c => !c.isTrigger && c.gameObject != own.gameObject && own.Overlaps(c))) return false;

            own.transform.position -= move;
            return true;
        }
    }
}
