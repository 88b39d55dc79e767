// Stand-in for Unity's 3D and 2D physics: box colliders, rigidbodies moved by velocity, and a plain world sending trigger and collision messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
        public bool enabled = true;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true; // there is no ground here, so gravity is never applied

        /// <summary>
        /// Changes velocity at once by force times the fixed step, as if the mass were 1; Unity
        /// divides by the body's mass and applies the force in the next physics step.
        /// </summary>
        public void AddForce(Vector3 force) { velocity += force * Time.fixedDeltaTime; }
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// No gravity moves this body; Unity's Rigidbody2D falls by default, with gravityScale 1.
        /// </summary>
        public Vector2 velocity;
    }

    public struct ContactPoint { }

    public class Collision
    {
        public GameObject gameObject;
        public Transform transform;
        public ContactPoint[] contacts;
        public Vector3 relativeVelocity;
    }

    // Each fixed step: rigidbodies move by their velocity, then the world bounds of enabled box colliders on active objects are
    // compared on the XZ plane (3D) or XY (2D). A new overlap sends OnTriggerEnter(2D) when either is a trigger, else (3D only)
    // OnCollisionEnter; an overlap that ends sends OnTriggerExit(2D). Messages go to the collider's GameObject and its Rigidbody's.
    internal static class PhysicsWorld
    {
        class Box { public Component col; public bool trigger, flat; public Vector3 min, max, velocity; }

        static Dictionary<(Component, Component), bool> touching = new Dictionary<(Component, Component), bool>();
        static Dictionary<Component, Vector3> lastPosition = new Dictionary<Component, Vector3>();

        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.transform.position += rb.velocity * dt;
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>()) rb.transform.position += (Vector3)rb.velocity * dt;

            var boxes = new List<Box>();
            foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>()) if (c.enabled) boxes.Add(MakeBox(c, c.size, c.isTrigger, false, dt));
            foreach (BoxCollider2D c in Object.FindObjectsOfType<BoxCollider2D>()) if (c.enabled) boxes.Add(MakeBox(c, new Vector3(c.size.x, c.size.y, 1), c.isTrigger, true, dt));
            lastPosition = boxes.ToDictionary(b => b.col, b => b.col.transform.position);

            var now = new Dictionary<(Component, Component), bool>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    Box a = boxes[i], b = boxes[j];
                    if (a.flat != b.flat || !Overlap(a, b)) continue;
                    var key = Key(a.col, b.col);
                    bool wasTrigger;
                    if (touching.TryGetValue(key, out wasTrigger)) { now[key] = wasTrigger; continue; }
                    now[key] = a.trigger || b.trigger;
                    if (now[key]) { Send(a, b.col, "OnTriggerEnter"); Send(b, a.col, "OnTriggerEnter"); }
                    else if (!a.flat) { Send(a, Hit(b, a), "OnCollisionEnter"); Send(b, Hit(a, b), "OnCollisionEnter"); }
                }
            foreach (var pair in touching)
            {
                Box a = boxes.Find(x => x.col == pair.Key.Item1), b = boxes.Find(x => x.col == pair.Key.Item2);
                if (!pair.Value || now.ContainsKey(pair.Key) || a == null || b == null) continue;
                Send(a, b.col, "OnTriggerExit");
                Send(b, a.col, "OnTriggerExit");
            }
            touching = now;
        }

        static (Component, Component) Key(Component a, Component b)
        {
            return a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
        }

        // World-aligned bounds of the box turned with its object.
        static Box MakeBox(Component c, Vector3 size, bool trigger, bool flat, float dt)
        {
            Transform t = c.transform;
            Vector3 half = Vector3.Scale(size, t.lossyScale) / 2;
            Quaternion r = t.rotation;
            Vector3 ax = r * new Vector3(half.x, 0, 0), ay = r * new Vector3(0, half.y, 0), az = r * new Vector3(0, 0, half.z);
            var extent = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            Vector3 p = t.position, last;
            return new Box
            {
                col = c, trigger = trigger, flat = flat, min = p - extent, max = p + extent,
                velocity = lastPosition.TryGetValue(c, out last) ? (p - last) / dt : Vector3.zero
            };
        }

        static bool Overlap(Box a, Box b)
        {
            bool x = a.min.x < b.max.x && b.min.x < a.max.x;
            return a.flat ? x && a.min.y < b.max.y && b.min.y < a.max.y : x && a.min.z < b.max.z && b.min.z < a.max.z;
        }

        // What `to` is told about `other` hitting it.
        static Collision Hit(Box other, Box to)
        {
            return new Collision
            {
                gameObject = other.col.gameObject, transform = other.col.transform,
                contacts = new ContactPoint[1], relativeVelocity = other.velocity - to.velocity
            };
        }

        static void Send(Box to, object arg, string message)
        {
            GameObject go = to.col.gameObject;
            Component body = to.flat ? (Component)go.GetComponentInParent<Rigidbody2D>() : go.GetComponentInParent<Rigidbody>();
            go.SendMessage(message + (to.flat ? "2D" : ""), arg);
            if (body != null && body.gameObject != go) body.gameObject.SendMessage(message + (to.flat ? "2D" : ""), arg);
        }
    }
}
