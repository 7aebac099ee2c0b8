// Stand-in for Unity's 2D physics: Rigidbody2D moved by gravity and velocity with Box2D's sleep
// rules, box and circle colliders scaled by their transform, and OnTriggerEnter2D sent once per
// new overlap when a trigger is involved.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        private Vector2 m_Velocity;
        private bool m_Sleeping;
        public float angularVelocity;
        public float gravityScale = 1f;

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set
            {
                m_Velocity = value;
                if (value.x != 0 || value.y != 0)
                {
                    m_Sleeping = false;
                }
            }
        }

        /// <summary>As Box2D does, a sleeping body loses its velocities.</summary>
        public void Sleep()
        {
            m_Sleeping = true;
            m_Velocity = Vector2.zero;
            angularVelocity = 0;
        }

        public void WakeUp()
        {
            m_Sleeping = false;
        }

        public bool IsSleeping()
        {
            return m_Sleeping;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal Vector2 Center => transform.position;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal Vector2 HalfSize
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Mathf.Abs(size.x * s.x) / 2, Mathf.Abs(size.y * s.y) / 2);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        private static HashSet<(Collider2D, Collider2D)> s_Contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset()
        {
            s_Contacts.Clear();
            gravity = new Vector2(0, -9.81f);
        }

        internal static void Simulate(float dt)
        {
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (GameObject g in StandIn.Host.AllObjects)
            {
                if (!g.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in g.m_Components)
                {
                    if (c is Rigidbody2D body)
                    {
                        bodies.Add(body);
                    }
                    else if (c is Collider2D collider && collider.enabled)
                    {
                        colliders.Add(collider);
                    }
                }
            }

            foreach (Rigidbody2D body in bodies)
            {
                // Box2D in Unity puts a body to sleep on its own once it has rested for a while;
                // here a body sleeps only after Sleep is called.
                if (!body.IsSleeping())
                {
                    body.velocity += gravity * body.gravityScale * dt;
                    body.transform.position += (Vector3)(body.velocity * dt);
                    if (body.angularVelocity != 0)
                    {
                        body.transform.rotation = Quaternion.AngleAxis(body.angularVelocity * dt, Vector3.forward) * body.transform.rotation;
                    }
                }
            }

            HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
            foreach ((Collider2D, Collider2D) pair in s_Contacts)
            {
                Rigidbody2D body = pair.Item1.GetComponent<Rigidbody2D>();
                if (!Object.IsNull(body) && body.gameObject.activeInHierarchy && body.IsSleeping() && pair.Item1.enabled && pair.Item2.gameObject.activeInHierarchy)
                {
                    contacts.Add(pair);
                }
            }
            foreach (Rigidbody2D body in bodies)
            {
                if (body.IsSleeping())
                {
                    continue;
                }
                foreach (Collider2D mine in body.gameObject.GetComponents<Collider2D>())
                {
                    foreach (Collider2D other in colliders)
                    {
                        // Pairs without a trigger are skipped, so solid colliders pass through
                        // each other and get no OnCollisionEnter2D, unlike Unity.
                        if (!mine.enabled || !body.gameObject.activeInHierarchy || other.gameObject == body.gameObject || !other.gameObject.activeInHierarchy || !(mine.isTrigger || other.isTrigger))
                        {
                            continue;
                        }
                        if (Overlaps(mine, other))
                        {
                            contacts.Add((mine, other));
                            if (!s_Contacts.Contains((mine, other)))
                            {
                                // Unity also sends OnTriggerStay2D and OnTriggerExit2D; only the
                                // enter message is sent here.
                                mine.gameObject.SendMessage("OnTriggerEnter2D", other);
                                other.gameObject.SendMessage("OnTriggerEnter2D", mine);
                            }
                        }
                    }
                }
            }
            s_Contacts = contacts;
        }

        private static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                return (ca.Center - cb.Center).magnitude < ca.WorldRadius + cb.WorldRadius;
            }
            if (a is BoxCollider2D ba && b is BoxCollider2D bb)
            {
                Vector2 d = ba.Center - bb.Center;
                // Box rotation is ignored here; Unity's box colliders turn with their transform.
                return Mathf.Abs(d.x) < ba.HalfSize.x + bb.HalfSize.x && Mathf.Abs(d.y) < ba.HalfSize.y + bb.HalfSize.y;
            }
            CircleCollider2D circle = a as CircleCollider2D ?? (CircleCollider2D)b;
            BoxCollider2D box = a as BoxCollider2D ?? (BoxCollider2D)b;
            Vector2 half = box.HalfSize;
            Vector2 c = circle.Center;
            Vector2 bc = box.Center;
            Vector2 closest = new Vector2(Mathf.Clamp(c.x, bc.x - half.x, bc.x + half.x), Mathf.Clamp(c.y, bc.y - half.y, bc.y + half.y));
            return (c - closest).magnitude < circle.WorldRadius;
        }
    }
}
