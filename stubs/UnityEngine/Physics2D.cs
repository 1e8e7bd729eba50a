// Stand-in for the Unity engine: 2D physics (box/circle colliders, rigidbody motion, contact messages, queries).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A collider's world shape: a circle (radius in ex) or an axis-aligned box (half extents).</summary>
    internal struct Shape
    {
        public float cx, cy, ex, ey;
        public bool circle;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        public Bounds bounds
        {
            get
            {
                Shape s = WorldShape();
                return new Bounds(new Vector3(s.cx, s.cy, transform.position.z), new Vector3(2 * s.ex, 2 * (s.circle ? s.ex : s.ey), 0f));
            }
        }

        internal virtual Shape WorldShape()
        {
            Vector3 c = transform.TransformPoint(offset);
            return new Shape { cx = c.x, cy = c.y };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        /// <summary>The box of the rotated, scaled rectangle.</summary>
        internal override Shape WorldShape()
        {
            Shape s = base.WorldShape();
            Vector3 scale = transform.LossyScale;
            Vector3 a = transform.rotation * new Vector3(size.x * scale.x / 2, 0f, 0f);
            Vector3 b = transform.rotation * new Vector3(0f, size.y * scale.y / 2, 0f);
            // A rotated box is widened to its axis-aligned bounds, so overlaps and casts against
            // it are looser than Unity's, which tests the rotated box itself.
            s.ex = Math.Abs(a.x) + Math.Abs(b.x);
            s.ey = Math.Abs(a.y) + Math.Abs(b.y);
            return s;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape()
        {
            Shape s = base.WorldShape();
            Vector3 scale = transform.LossyScale;
            s.ex = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            s.circle = true;
            return s;
        }
    }

    /// <summary>Moves its object by velocity each physics step (no gravity, no collision response).</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }

        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; internal set; }

        public GameObject gameObject => collider.gameObject;

        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public Vector2 point { get; internal set; }

        internal float distance;

        public Transform transform => collider != null ? collider.transform : null;
    }

    /// <summary>Layer names: Unity's built-in ones, other names get the user layers 8.. in the order first asked.</summary>
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

        public static int NameToLayer(string layerName)
        {
            if (layers.Count == 0)
            {
                Reset();
            }
            if (!layers.TryGetValue(layerName, out int layer))
            {
                // Unity returns -1 for a name missing from the project's layer settings; here each
                // new name takes the next user layer, the first one 8 (five built-ins: 5 - 5 + 8),
                // until layers past 31 give -1.
                layer = layers.Count - 5 + 8;
                layers[layerName] = layer <= 31 ? layer : -1;
            }
            return layers[layerName];
        }

        internal static void Reset()
        {
            layers.Clear();
            layers["Default"] = 0;
            layers["TransparentFX"] = 1;
            layers["Ignore Raycast"] = 2;
            layers["Water"] = 4;
            layers["UI"] = 5;
        }
    }

    /// <summary>
    /// Each physics step: rigidbodies move by velocity; overlapping enabled colliders of active objects get
    /// OnTriggerEnter2D/Stay2D/Exit2D (either one a trigger) or OnCollisionEnter2D/Stay2D/Exit2D, on both objects (and
    /// their rigidbodies' objects). All layers collide; colliders of one object or one rigidbody do not; no rigidbody is needed. Queries include triggers and skip layer Ignore Raycast.
    /// </summary>
    public static class Physics2D
    {
        private const int DefaultRaycastLayers = ~(1 << 2);
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return Overlapping(new Shape { cx = point.x, cy = point.y, ex = radius, circle = true });
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB)
        {
            return Overlapping(new Shape
            {
                cx = (pointA.x + pointB.x) / 2, cy = (pointA.y + pointB.y) / 2,
                ex = Math.Abs(pointA.x - pointB.x) / 2, ey = Math.Abs(pointA.y - pointB.y) / 2
            });
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            return Cast(origin, 0f, direction, distance, DefaultRaycastLayers);
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction,
            float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, radius, direction, distance, layerMask);
        }

        private static List<Collider2D> Live()
        {
            var live = new List<Collider2D>();
            foreach (Component c in Engine.components)
            {
                if (c is Collider2D col && !col.destroyed && col.isEnabled && col.go.activeInHierarchy)
                {
                    live.Add(col);
                }
            }
            return live;
        }

        private static Collider2D[] Overlapping(Shape area)
        {
            return Live().FindAll(c => (DefaultRaycastLayers & (1 << c.go.layer)) != 0 && Overlap(c.WorldShape(), area)).ToArray();
        }

        private static bool Overlap(Shape a, Shape b)
        {
            if (a.circle && b.circle)
            {
                float dx = a.cx - b.cx, dy = a.cy - b.cy, r = a.ex + b.ex;
                return dx * dx + dy * dy <= r * r;
            }
            if (!a.circle && !b.circle)
            {
                return Math.Abs(a.cx - b.cx) <= a.ex + b.ex && Math.Abs(a.cy - b.cy) <= a.ey + b.ey;
            }
            Shape circle = a.circle ? a : b, box = a.circle ? b : a;
            float px = Math.Clamp(circle.cx, box.cx - box.ex, box.cx + box.ex) - circle.cx;
            float py = Math.Clamp(circle.cy, box.cy - box.ey, box.cy + box.ey) - circle.cy;
            return px * px + py * py <= circle.ex * circle.ex;
        }

        /// <summary>Hits along the ray of a point (radius 0) or circle, nearest first; a start inside a collider hits at distance 0.</summary>
        private static RaycastHit2D[] Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            float dx = len > 0 ? direction.x / len : 0f, dy = len > 0 ? direction.y / len : 0f;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Live())
            {
                if ((layerMask & (1 << c.go.layer)) == 0)
                {
                    continue;
                }
                Shape s = c.WorldShape();
                // Growing a box by the radius keeps square corners, so a circle passing close by a
                // corner can hit here where Unity, sweeping the true round shape, misses.
                s.ex += radius;
                s.ey += radius;
                float t = Enter(s, origin.x, origin.y, dx, dy);
                if (t >= 0 && t <= distance)
                {
                    // For a circle cast this point is the circle's centre at first touch, not the
                    // contact on the collider's surface that Unity reports (Unity gives the centre
                    // as centroid).
                    hits.Add(new RaycastHit2D { collider = c, point = new Vector2(origin.x + dx * t, origin.y + dy * t), distance = t });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>Distance along the unit direction where the ray enters the shape, 0 when it starts inside, -1 for a miss.</summary>
        private static float Enter(Shape s, float ox, float oy, float dx, float dy)
        {
            if (Overlap(s, new Shape { cx = ox, cy = oy, circle = true }))
            {
                return 0f;
            }
            if (s.circle)
            {
                float mx = ox - s.cx, my = oy - s.cy;
                float b = mx * dx + my * dy, c = mx * mx + my * my - s.ex * s.ex, disc = b * b - c;
                return b > 0 || disc < 0 ? -1f : -b - (float)Math.Sqrt(disc);
            }
            float tmin = 0f, tmax = float.PositiveInfinity;
            if (!Slab(ox, dx, s.cx - s.ex, s.cx + s.ex, ref tmin, ref tmax) || !Slab(oy, dy, s.cy - s.ey, s.cy + s.ey, ref tmin, ref tmax))
            {
                return -1f;
            }
            return tmin;
        }

        private static bool Slab(float o, float d, float min, float max, ref float tmin, ref float tmax)
        {
            if (Math.Abs(d) < 1e-7f)
            {
                return o >= min && o <= max;
            }
            float t1 = (min - o) / d, t2 = (max - o) / d;
            tmin = Math.Max(tmin, Math.Min(t1, t2));
            tmax = Math.Min(tmax, Math.Max(t1, t2));
            return tmin <= tmax;
        }

        internal static void Step(float dt)
        {
            foreach (Component c in Engine.components.ToArray())
            {
                if (c is Rigidbody2D rb && !rb.destroyed && rb.go.activeInHierarchy && (rb.velocity.x != 0 || rb.velocity.y != 0))
                {
                    rb.transform.position += new Vector3(rb.velocity.x * dt, rb.velocity.y * dt, 0f);
                }
            }
            List<Collider2D> live = Live();
            var shapes = live.ConvertAll(c => c.WorldShape());
            var bodies = live.ConvertAll(c => c.GetComponentInParent<Rigidbody2D>());
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    bool sameBody = live[i].go == (object)live[j].go || (bodies[i] != null && bodies[i] == (object)bodies[j]);
                    if (!sameBody && Overlap(shapes[i], shapes[j]))
                    {
                        now.Add((live[i], live[j]));
                    }
                }
            }
            HashSet<(Collider2D, Collider2D)> before = touching;
            touching = now;
            foreach ((Collider2D a, Collider2D b) in now)
            {
                Contact(a, b, before.Contains((a, b)) ? "Stay" : "Enter");
            }
            foreach ((Collider2D a, Collider2D b) in before)
            {
                if (!now.Contains((a, b)))
                {
                    Contact(a, b, "Exit");
                }
            }
        }

        private static void Contact(Collider2D a, Collider2D b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Notify(a, "OnTrigger" + phase + "2D", b);
                Notify(b, "OnTrigger" + phase + "2D", a);
            }
            else
            {
                Notify(a, "OnCollision" + phase + "2D", Hit(b, a));
                Notify(b, "OnCollision" + phase + "2D", Hit(a, b));
            }
        }

        /// <summary>What "self" is told about "other": one contact halfway between the centres, the normal pointing from other to self.</summary>
        private static Collision2D Hit(Collider2D other, Collider2D self)
        {
            // With either collider destroyed no OnCollisionExit2D goes to either object here;
            // Unity, with Physics2D.callbacksOnDisable at its default of true, still sends the
            // exit to the object that remains.
            if (other.destroyed || self.destroyed)
            {
                return null;
            }
            Shape o = other.WorldShape(), s = self.WorldShape();
            float nx = s.cx - o.cx, ny = s.cy - o.cy, len = (float)Math.Sqrt(nx * nx + ny * ny);
            var contact = new ContactPoint2D
            {
                point = new Vector2((o.cx + s.cx) / 2, (o.cy + s.cy) / 2),
                normal = len > 0 ? new Vector2(nx / len, ny / len) : new Vector2(0f, 0f)
            };
            return new Collision2D { collider = other, contacts = new[] { contact } };
        }

        /// <summary>To every MonoBehaviour of the collider's object and of its rigidbody's object (disabled ones too, as in Unity).</summary>
        private static void Notify(Collider2D self, string message, object arg)
        {
            if (arg == null || self.destroyed || !self.go.activeInHierarchy)
            {
                return;
            }
            Rigidbody2D body = self.GetComponentInParent<Rigidbody2D>();
            var targets = new List<Component>(self.go.components);
            if (body != null && body.go != (object)self.go)
            {
                targets.AddRange(body.go.components);
            }
            foreach (Component c in targets)
            {
                if (c is MonoBehaviour && c.awakened && !c.destroyed)
                {
                    Engine.Send(c, message, arg);
                }
            }
        }

        internal static void Reset()
        {
            touching.Clear();
        }
    }
}
