// Stand-in for Unity's 2D physics (UnityEngine: Rigidbody2D, Collider2D, BoxCollider2D, Collision2D, Physics2D),
// written for this project and kept plain: bodies fall by gravity and move by their velocity, boxes are
// axis-aligned, a falling body rests on a solid box it comes down onto and loses its sideways speed there too
// (in place of friction), and beginning overlaps send OnTriggerEnter2D / OnCollisionEnter2D. No rotation,
// bounce or sideways push.
using System.Collections.Generic;

namespace UnityEngine {
    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public float gravityScale = 1;
        public float mass = 1;
        public bool isKinematic;
        internal bool sleeping;

        /// <summary>
        /// Changes velocity at once by force / mass * Time.deltaTime and ignores a mass of zero or
        /// less; Unity instead applies the force during the next physics step.
        /// </summary>
        public void AddForce(Vector2 force) {
            if (mass > 0) velocity += force / mass * Time.deltaTime;
        }

        public void Sleep() {
            sleeping = true;
        }

        public void WakeUp() {
            sleeping = false;
        }
    }

    public class Collider2D : Behaviour {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal virtual Vector2 Size { get { return Vector2.zero; } }

        // World box: min corner and max corner.
        internal void Box(out Vector2 min, out Vector2 max) {
            Vector3 scale = transform.lossyScale;
            Vector3 p = transform.position;
            Vector2 center = new Vector2(p.x + offset.x * scale.x, p.y + offset.y * scale.y);
            Vector2 half = new Vector2(Mathf.Abs(Size.x * scale.x) / 2, Mathf.Abs(Size.y * scale.y) / 2);
            min = center - half;
            max = center + half;
        }
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 Size { get { return size; } }
    }

    public struct ContactPoint2D {
        public Collider2D collider;
        public Collider2D otherCollider;
    }

    public class Collision2D {
        public Collider2D collider;
        public Collider2D otherCollider;
        public Rigidbody2D rigidbody;
        public ContactPoint2D[] contacts;

        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    public static class Physics2D {
        const float Touch = 0.01f;

        public static bool autoSimulation = true;
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() {
            touching.Clear();
        }

        internal static void Simulate(float dt) {
            List<Collider2D> colliders = new List<Collider2D>();
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            foreach (Component c in Host.components) {
                if (c.destroyed || !c.gameObject.activeInHierarchy) continue;
                if (c is Collider2D && ((Collider2D)c).enabled) colliders.Add((Collider2D)c);
                if (c is Rigidbody2D) bodies.Add((Rigidbody2D)c);
            }
            Dictionary<Collider2D, Rigidbody2D> owners = new Dictionary<Collider2D, Rigidbody2D>();
            foreach (Collider2D c in colliders) owners[c] = c.attachedRigidbody;
            foreach (Rigidbody2D body in bodies) {
                // Kinematic bodies are skipped entirely, so they neither fall nor move by their
                // velocity; in Unity a kinematic body ignores gravity but still moves by its
                // velocity.
                if (body.isKinematic || body.sleeping) continue;
                body.velocity += gravity * body.gravityScale * dt;
                Vector2 move = body.velocity * dt;
                if (move.y < 0) {
                    float allowed = Land(body, move, colliders, owners);
                    if (allowed > move.y) {
                        move.y = allowed;
                        body.velocity = Vector2.zero;
                    }
                }
                body.transform.position += new Vector3(move.x, move.y, 0);
            }
            Contacts(colliders, owners);
        }

        // How far the body may fall before one of its solid boxes rests on a solid box of another body or of none.
        static float Land(Rigidbody2D body, Vector2 move, List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> owners) {
            float allowed = move.y;
            foreach (Collider2D own in colliders) {
                if (owners[own] != body || own.isTrigger) continue;
                Vector2 min, max;
                own.Box(out min, out max);
                foreach (Collider2D other in colliders) {
                    if (owners[other] == body || other.isTrigger) continue;
                    Vector2 omin, omax;
                    other.Box(out omin, out omax);
                    bool across = min.x + move.x < omax.x && omin.x < max.x + move.x;
                    if (across && omax.y <= min.y + Touch && omax.y > min.y + move.y) {
                        allowed = Mathf.Max(allowed, omax.y - min.y);
                    }
                }
            }
            return allowed;
        }

        static void Contacts(List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> owners) {
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D)> begun = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++) {
                Collider2D a = colliders[i];
                Vector2 amin, amax;
                a.Box(out amin, out amax);
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider2D b = colliders[j];
                    if (owners[a] == owners[b]) continue;
                    Vector2 bmin, bmax;
                    b.Box(out bmin, out bmax);
                    if (amin.x < bmax.x && bmin.x < amax.x && amin.y <= bmax.y + Touch && bmin.y <= amax.y + Touch) {
                        now.Add((a, b));
                        if (!touching.Contains((a, b))) begun.Add((a, b));
                    }
                }
            }
            // Only beginning overlaps are reported: this stub sends no OnTriggerStay2D,
            // OnTriggerExit2D, OnCollisionStay2D or OnCollisionExit2D messages, which Unity does
            // send.
            touching = now;
            foreach ((Collider2D a, Collider2D b) in begun) {
                if (!a.enabled || !b.enabled) continue; // switched off by an earlier message of this step
                if (a.isTrigger || b.isTrigger) {
                    Notify(a, owners[a], "OnTriggerEnter2D", b);
                    Notify(b, owners[b], "OnTriggerEnter2D", a);
                } else {
                    Notify(a, owners[a], "OnCollisionEnter2D", Collision(b, a, owners[b]));
                    Notify(b, owners[b], "OnCollisionEnter2D", Collision(a, b, owners[a]));
                }
            }
        }

        static Collision2D Collision(Collider2D incoming, Collider2D own, Rigidbody2D incomingBody) {
            Collision2D collision = new Collision2D();
            collision.collider = incoming;
            collision.otherCollider = own;
            collision.rigidbody = incomingBody;
            ContactPoint2D contact = new ContactPoint2D();
            contact.collider = incoming;
            contact.otherCollider = own;
            collision.contacts = new ContactPoint2D[] { contact };
            return collision;
        }

        // To the collider's object, then to its body's object when that is another one.
        static void Notify(Collider2D collider, Rigidbody2D body, string message, object arg) {
            if (collider.destroyed || !collider.gameObject.activeInHierarchy) return;
            collider.gameObject.SendMessage(message, arg);
            if (body != null && body.gameObject != collider.gameObject) body.gameObject.SendMessage(message, arg);
        }
    }
}
