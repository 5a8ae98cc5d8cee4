// Stands in for Unity's 2D physics here: boxes only, mass 1, no rotation; bodies fall, take forces and stop against solid boxes that have no body.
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
        public float gravityScale = 1;
        public bool isKinematic;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += mode == ForceMode2D.Force ? force * Engine.deltaTime : force;
        }
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct RaycastHit2D
    {
        public Transform transform;
    }

    public static class Physics2D
    {
        private static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            RaycastHit2D hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            direction = direction.magnitude == 0 ? direction : direction / direction.magnitude;

            foreach (BoxCollider2D box in Boxes())
            {
                float enter = 0;
                float exit = distance;
                Slab(origin.x - box.transform.position.x, direction.x, box.size.x / 2, ref enter, ref exit);
                Slab(origin.y - box.transform.position.y, direction.y, box.size.y / 2, ref enter, ref exit);

                if (enter <= exit && enter < nearest)
                {
                    nearest = enter;
                    hit.transform = box.transform;
                }
            }

            return hit;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return Boxes().Where(b =>
            {
                Vector2 gap = Separation(b, point, Vector2.zero);
                return new Vector2(Math.Max(gap.x, 0), Math.Max(gap.y, 0)).sqrMagnitude <= radius * radius;
            }).ToArray<Collider2D>();
        }

        internal static void Step()
        {
            List<BoxCollider2D> boxes = Boxes();
            // Only boxes without a Rigidbody2D stop bodies, so two bodies pass through each other,
            // where Unity would make them collide.
            List<BoxCollider2D> walls = boxes.Where(b => !b.isTrigger && b.GetComponent<Rigidbody2D>() == null).ToList();

            // Kinematic bodies are left out entirely and do not move, while in Unity they still
            // move by their velocity.
            foreach (Rigidbody2D body in Engine.objects.Where(o => o.activeSelf).Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null && !b.isKinematic))
            {
                body.velocity.y -= 9.81f * body.gravityScale * Engine.deltaTime;
                Move(body, new Vector2(body.velocity.x * Engine.deltaTime, 0), walls);
                Move(body, new Vector2(0, body.velocity.y * Engine.deltaTime), walls);
            }

            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i];
                    BoxCollider2D b = boxes[j];

                    if (a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null)
                    {
                        continue;
                    }

                    bool trigger = a.isTrigger || b.isTrigger;
                    Vector2 gap = Separation(a, b.transform.position, b.size / 2);
                    bool touching = trigger ? gap.x < 0 && gap.y < 0 : gap.x <= 0.01f && gap.y <= 0.01f;

                    if (touching ? !contacts.Add((a, b)) : !contacts.Remove((a, b)))
                    {
                        continue;
                    }

                    // Triggers report only entering; leaving drops the pair silently, where Unity
                    // sends OnTriggerExit2D.
                    if (trigger && touching)
                    {
                        Send(a, "OnTriggerEnter2D", b);
                        Send(b, "OnTriggerEnter2D", a);
                    }
                    else if (!trigger)
                    {
                        string message = touching ? "OnCollisionEnter2D" : "OnCollisionExit2D";
                        Send(a, message, new Collision2D { gameObject = b.gameObject });
                        Send(b, message, new Collision2D { gameObject = a.gameObject });
                    }
                }
            }
        }

        private static void Move(Rigidbody2D body, Vector2 step, List<BoxCollider2D> walls)
        {
            body.transform.position += (Vector3)step;
            BoxCollider2D own = body.GetComponent<BoxCollider2D>();

            if (own == null || own.isTrigger)
            {
                return;
            }

            foreach (BoxCollider2D wall in walls)
            {
                Vector2 gap = Separation(own, wall.transform.position, wall.size / 2);

                if (gap.x < -0.0001f && gap.y < -0.0001f)
                {
                    body.transform.position += new Vector3(Math.Sign(step.x) * gap.x, Math.Sign(step.y) * gap.y, 0);
                    body.velocity = new Vector2(step.x != 0 ? 0 : body.velocity.x, step.y != 0 ? 0 : body.velocity.y);
                }
            }
        }

        private static Vector2 Separation(BoxCollider2D box, Vector2 center, Vector2 halfSize)
        {
            Vector2 distance = (Vector2)box.transform.position - center;
            return new Vector2(Math.Abs(distance.x), Math.Abs(distance.y)) - box.size / 2 - halfSize;
        }

        private static void Slab(float from, float direction, float halfSize, ref float enter, ref float exit)
        {
            if (direction == 0)
            {
                exit = Math.Abs(from) > halfSize ? -1 : exit;
                return;
            }

            float near = (-halfSize - from) / direction;
            float far = (halfSize - from) / direction;
            enter = Math.Max(enter, Math.Min(near, far));
            exit = Math.Min(exit, Math.Max(near, far));
        }

        private static void Send(BoxCollider2D to, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in to.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Send(behaviour, message, argument);
            }
        }

        private static List<BoxCollider2D> Boxes()
        {
            return Engine.objects.Where(o => o.activeSelf).Select(o => o.GetComponent<BoxCollider2D>()).Where(b => b != null).ToList();
        }
    }
}
