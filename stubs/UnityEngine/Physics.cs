// Stand-in for the Unity engine: 2D physics with axis-aligned boxes only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct ContactFilter2D
    {
        public LayerMask layerMask;
        public bool useLayerMask;
        public bool useNormalAngle;
        public float minNormalAngle;
        public float maxNormalAngle;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>A world box: the centre and half the size.</summary>
    internal struct Box
    {
        public Vector2 center;
        public Vector2 half;

        /// <summary>Boxes that overlap by no more than this only touch: it absorbs rounding errors.</summary>
        public const float skin = 1e-4f;

        /// <summary>How far the boxes overlap on each axis; negative is the gap between them.</summary>
        public Vector2 Overlap(Box other) => new Vector2(
            half.x + other.half.x - Math.Abs(center.x - other.center.x),
            half.y + other.half.y - Math.Abs(center.y - other.center.y));

        public bool Overlaps(Box other)
        {
            Vector2 overlap = Overlap(other);
            return overlap.x > skin && overlap.y > skin;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        /// <summary>The local box before the world scale: its centre and half size.</summary>
        internal abstract Box LocalBox();

        internal Box WorldBox()
        {
            Box local = LocalBox();
            Vector3 scale = transform.lossyScale;
            Vector3 origin = transform.position;
            return new Box
            {
                center = new Vector2(origin.x + local.center.x * scale.x, origin.y + local.center.y * scale.y),
                half = new Vector2(local.half.x * Math.Abs(scale.x), local.half.y * Math.Abs(scale.y)),
            };
        }

        Rigidbody2D body;
        int seen = -1;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                if (seen != Engine.changes)
                {
                    body = GetComponentInParent<Rigidbody2D>();
                    seen = Engine.changes;
                }
                return body;
            }
        }

        internal bool InScene => enabled && gameObject.live && gameObject.activeInHierarchy;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Box LocalBox() => new Box { half = size / 2 };
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        /// <summary>
        /// The circle is treated as the square that encloses it, so corners collide where Unity's
        /// round collider would not.
        /// </summary>
        internal override Box LocalBox() => new Box { half = new Vector2(radius, radius) };
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override Box LocalBox()
        {
            Vector2 min = points[0], max = points[0];
            foreach (Vector2 p in points)
            {
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
            // The edge is treated as the box that encloses its points, so a diagonal edge blocks a
            // whole rectangle, unlike Unity's thin line.
            return new Box { center = (min + max) / 2, half = (max - min) / 2 };
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public bool isKinematic;

        /// <summary>A force over one physics step, on a mass of 1.</summary>
        public void AddForce(Vector2 force)
        {
            velocity += force * Time.deltaTime;
        }

        /// <summary>
        /// One of this body's solid colliders touches, or lies within 0.01 of, another object's solid
        /// collider that passes the filter.
        /// </summary>
        public bool IsTouching(ContactFilter2D filter)
        {
            List<Collider2D> solids = Physics2D.Colliders().FindAll(c => !c.isTrigger);
            foreach (Collider2D mine in solids.FindAll(c => c.attachedRigidbody == this))
            {
                foreach (Collider2D other in solids)
                {
                    if (other.attachedRigidbody == this || filter.useLayerMask && !Physics2D.InMask(filter.layerMask, other) || Physics2D.Ignored(mine, other))
                    {
                        continue;
                    }
                    Box a = mine.WorldBox(), b = other.WorldBox();
                    Vector2 overlap = a.Overlap(b);
                    if (overlap.x > -0.01f && overlap.y > -0.01f)
                    {
                        float angle = overlap.x < overlap.y ? (b.center.x < a.center.x ? 0 : 180) : (b.center.y < a.center.y ? 90 : 270);
                        if (!filter.useNormalAngle || angle >= filter.minNormalAngle && angle <= filter.maxNormalAngle)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Gravity here is a fixed float applied along y, whereas Unity's Physics2D.gravity is a
        /// settable Vector2.
        /// </summary>
        public const float gravity = -9.81f;
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Every collider made, live or not, until its object is destroyed.</summary>
        internal static readonly List<Collider2D> all = new List<Collider2D>();
        static List<Collider2D> inScene;
        static int seen = -1;

        /// <summary>Host: colliders on these two layers neither push nor trigger each other.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignoredLayers.Add(Pair(layer1, layer2));
        }

        static (int, int) Pair(int x, int y) => (Math.Min(x, y), Math.Max(x, y));

        internal static bool Ignored(Collider2D a, Collider2D b) => ignoredLayers.Contains(Pair(a.gameObject.layer, b.gameObject.layer));

        internal static bool InMask(int layerMask, Collider2D col) => (layerMask & (1 << col.gameObject.layer)) != 0;

        /// <summary>The colliders in the scene, kept until an object, component, parent or switch changes.</summary>
        internal static List<Collider2D> Colliders()
        {
            if (seen != Engine.changes)
            {
                inScene = all.FindAll(c => c.InScene);
                seen = Engine.changes;
            }
            return inScene;
        }

        /// <summary>Every call in the scripts is an overlap test of the box at origin, so that is what this does.</summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
        {
            Box query = new Box { center = origin, half = size / 2 };
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D col in Colliders())
            {
                if (InMask(layerMask, col) && query.Overlaps(col.WorldBox()))
                {
                    // Every hit reports the query origin as its point and a distance of 0, while
                    // Unity reports where the moving box first meets the collider and how far it
                    // travelled.
                    hits.Add(new RaycastHit2D { collider = col, point = origin });
                }
            }
            return hits.ToArray();
        }

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
        {
            RaycastHit2D[] hits = BoxCastAll(origin, size, angle, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : new RaycastHit2D();
        }

        /// <summary>The nearest box along the ray, with the point where the ray enters it.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D nearest = new RaycastHit2D { distance = distance };
            foreach (Collider2D col in Colliders())
            {
                if (!InMask(layerMask, col))
                {
                    continue;
                }
                Box box = col.WorldBox();
                float enter = 0, exit = distance;
                if (Slab(origin.x, direction.x, box.center.x, box.half.x, ref enter, ref exit)
                    && Slab(origin.y, direction.y, box.center.y, box.half.y, ref enter, ref exit)
                    && (nearest.collider == null || enter < nearest.distance))
                {
                    nearest = new RaycastHit2D { collider = col, distance = enter, point = origin + direction * enter };
                }
            }
            return nearest;
        }

        static bool Slab(float origin, float direction, float center, float half, ref float enter, ref float exit)
        {
            if (direction == 0)
            {
                return Math.Abs(origin - center) < half;
            }
            float t1 = (center - half - origin) / direction, t2 = (center + half - origin) / direction;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        /// <summary>
        /// Gravity, motion, then each non-kinematic body pushed out of the solids it overlaps along the
        /// axis of least overlap, then the trigger messages.
        /// </summary>
        internal static void Step()
        {
            float dt = Time.deltaTime;
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            foreach (GameObject obj in Engine.objects.ToArray())
            {
                Rigidbody2D body = obj.GetComponent<Rigidbody2D>();
                if (body != null && obj.live && obj.activeInHierarchy)
                {
                    bodies.Add(body);
                }
            }
            foreach (Rigidbody2D body in bodies)
            {
                if (!body.isKinematic)
                {
                    body.velocity += new Vector2(0, gravity * body.gravityScale * dt);
                }
                body.transform.position += (Vector3)(body.velocity * dt);
            }
            List<Collider2D> colliders = Colliders();
            Rigidbody2D[] owners = colliders.ConvertAll(c => c.attachedRigidbody).ToArray();
            Box[] boxes = colliders.ConvertAll(c => c.WorldBox()).ToArray();
            foreach (Rigidbody2D body in bodies)
            {
                if (!body.isKinematic)
                {
                    PushOut(body, colliders, owners, boxes);
                }
            }
            Triggers(colliders, owners, boxes);
        }

        /// <summary>Pushes body out of the solids it overlaps, the deepest overlap first.</summary>
        static void PushOut(Rigidbody2D body, List<Collider2D> colliders, Rigidbody2D[] owners, Box[] boxes)
        {
            for (int round = 0; round < 8; round++)
            {
                int mine = -1, other = -1;
                float deepest = 0;
                for (int i = 0; i < colliders.Count; i++)
                {
                    for (int j = 0; j < colliders.Count && owners[i] == body && !colliders[i].isTrigger; j++)
                    {
                        Vector2 overlap = boxes[i].Overlap(boxes[j]);
                        if (owners[j] != body && !colliders[j].isTrigger && boxes[i].Overlaps(boxes[j])
                            && overlap.x * overlap.y > deepest && !Ignored(colliders[i], colliders[j]))
                        {
                            deepest = overlap.x * overlap.y;
                            mine = i;
                            other = j;
                        }
                    }
                }
                if (mine < 0)
                {
                    return;
                }
                Box a = boxes[mine], b = boxes[other];
                Vector2 depth = a.Overlap(b);
                if (depth.x < depth.y)
                {
                    float side = a.center.x < b.center.x ? -1 : 1;
                    body.transform.position += new Vector3(side * depth.x, 0, 0);
                    if (body.velocity.x * side < 0)
                    {
                        body.velocity = new Vector2(0, body.velocity.y);
                    }
                }
                else
                {
                    float side = a.center.y < b.center.y ? -1 : 1;
                    body.transform.position += new Vector3(0, side * depth.y, 0);
                    if (body.velocity.y * side < 0)
                    {
                        body.velocity = new Vector2(body.velocity.x, 0);
                    }
                }
                for (int k = 0; k < colliders.Count; k++)
                {
                    if (owners[k] == body)
                    {
                        boxes[k] = colliders[k].WorldBox();
                    }
                }
            }
        }

        /// <summary>
        /// Overlapping pairs where one is a trigger and one is under a body get OnTriggerEnter2D the first
        /// step, OnTriggerStay2D after, and OnTriggerExit2D when they part or one goes.
        /// </summary>
        static void Triggers(List<Collider2D> colliders, Rigidbody2D[] owners, Box[] boxes)
        {
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                if (owners[i] == null)
                {
                    continue;
                }
                Collider2D a = colliders[i];
                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider2D b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && owners[j] != owners[i] && !Ignored(a, b))
                    {
                        if (boxes[i].Overlaps(boxes[j]))
                        {
                            now.Add(a.id < b.id ? (a, b) : (b, a));
                        }
                    }
                }
            }
            HashSet<(Collider2D, Collider2D)> before = touching;
            touching = now;
            foreach ((Collider2D a, Collider2D b) in now)
            {
                string message = before.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Tell(message, a, b);
                Tell(message, b, a);
            }
            foreach ((Collider2D a, Collider2D b) in before)
            {
                if (!now.Contains((a, b)))
                {
                    Tell("OnTriggerExit2D", a, b);
                    Tell("OnTriggerExit2D", b, a);
                }
            }
        }

        /// <summary>Sends the message about other to the scripts on the collider's object and its body's.</summary>
        static void Tell(string message, Collider2D col, Collider2D other)
        {
            if (!col.InScene || !other.InScene && message != "OnTriggerExit2D")
            {
                return;
            }
            Engine.Send(col.gameObject, message, other);
            Rigidbody2D body = col.attachedRigidbody;
            if (body != null && body.gameObject != col.gameObject)
            {
                Engine.Send(body.gameObject, message, other);
            }
        }

        internal static void Clear()
        {
            touching.Clear();
            all.Clear();
        }
    }
}
