// Stand-in for Unity's 2D physics: Rigidbody2D, circle colliders, trigger and collision messages and bounces
// (no gravity; a collider's body is the Rigidbody2D on its own object).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>
        /// Stored but never applied: Step turns no body by it, whereas Unity rotates the body by
        /// its angularVelocity every physics step.
        /// </summary>
        public float angularVelocity;
        public bool isKinematic;
        [NonSerialized] internal Vector2 push;

        // Force mode Force: the velocity change of one fixed step, applied at the next step.
        public void AddForce(Vector2 force) => push += force * Time.fixedDeltaTime;
        public void AddRelativeForce(Vector2 force) => AddForce(transform.rotation * (Vector3)force);
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => go?.GetComponent<Rigidbody2D>();
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Collider : Component
    {
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    // Bare: RaycastHit2D, LayerMask and Physics2D.Raycast serve only Player.checkForSpinOut, which nothing
    // calls; they hold the members the compiler needs and cast no rays.
    public struct RaycastHit2D
    {
        public static implicit operator bool(RaycastHit2D hit) => false;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator LayerMask(int v) => new LayerMask { value = v };

        /// <summary>
        /// Gives -1 for every name, whereas Unity gives the layer's index for a defined layer, such
        /// as 0 for "Default".
        /// </summary>
        public static int NameToLayer(string layerName) => -1;
    }

    public static class Physics2D
    {
        internal static HashSet<(CircleCollider2D, CircleCollider2D)> touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        static bool Usable(Collider2D c) => c.Alive && c.enabled && c.go.activeInHierarchy;
        static Vector2 Center(Collider2D c) => c.transform.position;

        static float Radius(CircleCollider2D c)
        {
            Vector3 s = c.transform.lossyScale;
            return c.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }

        /// <summary>
        /// Kinematic bodies are neither moved by their velocity nor pushed apart here, whereas
        /// Unity still moves a kinematic Rigidbody2D by its velocity.
        /// </summary>
        static bool Moves(Rigidbody2D b) => b is not null && !b.isKinematic;

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody2D b in Engine.comps.OfType<Rigidbody2D>().Where(b => Moves(b) && b.go.activeInHierarchy).ToArray())
            {
                b.velocity += b.push;
                b.push = Vector2.zero;
                b.transform.position += (Vector3)(b.velocity * dt);
            }
            CircleCollider2D[] cols = Engine.comps.OfType<CircleCollider2D>().Where(Usable).ToArray();
            Rigidbody2D[] bodies = cols.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < cols.Length; i++)
            {
                for (int j = i + 1; j < cols.Length; j++)
                {
                    CircleCollider2D a = cols[i], b = cols[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if ((ra is null && rb is null) || ReferenceEquals(a.go, b.go) || !Usable(a) || !Usable(b))
                    {
                        continue;
                    }
                    Vector2 d = Center(a) - Center(b);
                    float dist = d.magnitude, gap = Radius(a) + Radius(b) - dist;
                    if (gap <= 0)
                    {
                        continue;
                    }
                    var key = (a, b);
                    now.Add(key);
                    // A pair that was already touching in the previous step gets no further
                    // message, and no Stay or Exit messages are ever sent, unlike Unity.
                    if (touching.Contains(key))
                    {
                        continue;
                    }
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.Send(a.go, "OnTriggerEnter2D", b);
                        Engine.Send(b.go, "OnTriggerEnter2D", a);
                        continue;
                    }
                    Vector2 n = dist > 1e-6f ? d / dist : Vector2.up;
                    float share = Moves(ra) && Moves(rb) ? 0.5f : 1f;
                    Bounce(ra, n, gap * share);
                    Bounce(rb, -n, gap * share);
                    Engine.Send(a.go, "OnCollisionEnter2D", new Collision2D { gameObject = b.go });
                    Engine.Send(b.go, "OnCollisionEnter2D", new Collision2D { gameObject = a.go });
                }
            }
            touching = now;
        }

        // Reflects the body's velocity off the contact normal n (pointing towards the body) and pushes it out.
        static void Bounce(Rigidbody2D body, Vector2 n, float depth)
        {
            if (!Moves(body))
            {
                return;
            }
            float along = Vector2.Dot(body.velocity, n);
            if (along < 0)
            {
                // Reflects the velocity with no loss of speed, whereas a Unity body with the
                // default physics material has bounciness 0 and does not bounce.
                body.velocity -= 2 * along * n;
            }
            body.transform.position += (Vector3)(n * (depth + 0.001f));
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D();
    }
}
