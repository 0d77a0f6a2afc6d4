// Stand-in for the game engine's 2D physics (UnityEngine): gravity and impulses on rigid bodies,
// box bounds, and trigger and collision messages when bounds start or stop overlapping.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public float gravityScale = 1;
        public bool isKinematic;

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            velocity += force / mass;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(System.Math.Abs(size.x * scale.x), System.Math.Abs(size.y * scale.y), 0));
            }
        }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public static class Physics2D
    {
        private static readonly Vector2 gravity = new Vector2(0, -9.81f);
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Step(float deltaTime)
        {
            List<GameObject> active = GameObject.all.Where(g => g.activeInHierarchy).ToList();
            foreach (Rigidbody2D body in active.SelectMany(g => g.components.OfType<Rigidbody2D>()).Where(b => !b.isKinematic))
            {
                body.velocity += gravity * body.gravityScale * deltaTime;
                body.transform.position += (Vector3)(body.velocity * deltaTime);
            }

            List<(Collider2D collider, Bounds bounds)> colliders = active.SelectMany(g => g.components.OfType<Collider2D>())
                .Select(c => (c, c.bounds)).ToList();
            touching.RemoveWhere(pair => pair.Item1.destroyed || pair.Item2.destroyed);
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i].collider, b = colliders[j].collider;
                    if (a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null)
                        continue;
                    bool overlap = colliders[i].bounds.Intersects(colliders[j].bounds);
                    bool was = touching.Contains((a, b)) || touching.Contains((b, a));
                    // Unlike Unity's 2D physics, which also pushes overlapping non-trigger bodies
                    // apart, this stub only sends messages and leaves positions and velocities as
                    // they are.
                    if (overlap && !was)
                    {
                        touching.Add((a, b));
                        if (a.isTrigger || b.isTrigger)
                            Send("OnTriggerEnter2D", a, b, b, a);
                        else
                            Send("OnCollisionEnter2D", a, new Collision2D { gameObject = b.gameObject }, b, new Collision2D { gameObject = a.gameObject });
                    }
                    else if (!overlap && was)
                    {
                        touching.Remove((a, b));
                        touching.Remove((b, a));
                        // Only trigger pairs get an exit message here; Unity also sends
                        // OnCollisionExit2D when a collision contact ends.
                        if (a.isTrigger || b.isTrigger)
                            Send("OnTriggerExit2D", a, b, b, a);
                    }
                }
            }
        }

        private static void Send(string message, Collider2D a, object toA, Collider2D b, object toB)
        {
            a.gameObject.SendMessage(message, toA);
            b.gameObject.SendMessage(message, toB);
        }
    }
}
