// Stand-in for Unity's 2D physics (colliders, Rigidbody2D, Physics2D queries, layers, trigger messages) and for
// particle collisions, written from what the game's scripts call. Not Unity's code: shapes are axis-aligned boxes and
// circles in world space, bodies move by their velocity, and trigger/particle messages are worked out each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A 2D collider: a world-space shape from transform.position + offset, scaled by lossyScale.</summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>The Rigidbody2D on this object or the nearest parent.</summary>
        internal Rigidbody2D attachedBody => gameObject?.GetComponentInParent<Rigidbody2D>();
        /// <summary>World centre of the shape (the offset follows the object's rotation and scale).</summary>
        internal Vector2 Center => transform.TransformPoint(new Vector3(offset.x, offset.y, 0));
        /// <summary>World half extents of the shape's box (a circle's is its radius both ways).</summary>
        internal abstract Vector2 HalfSize { get; }
        internal bool Live => !destroyed && enabledFlag && go != null && go.live && go.activeInHierarchy;

        internal bool OverlapsBox(Vector2 min, Vector2 max)
        {
            var c = Center; var h = HalfSize;
            if (this is CircleCollider2D)
            {
                float px = Mathf.Clamp(c.x, min.x, max.x), py = Mathf.Clamp(c.y, min.y, max.y);
                float dx = c.x - px, dy = c.y - py;
                return dx * dx + dy * dy <= h.x * h.x;
            }
            return c.x - h.x <= max.x && c.x + h.x >= min.x && c.y - h.y <= max.y && c.y + h.y >= min.y;
        }

        internal bool OverlapsCircle(Vector2 p, float r)
        {
            var c = Center; var h = HalfSize;
            if (this is CircleCollider2D) return (c - p).sqrMagnitude <= (h.x + r) * (h.x + r);
            float px = Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), py = Mathf.Clamp(p.y, c.y - h.y, c.y + h.y);
            float dx = p.x - px, dy = p.y - py;
            return dx * dx + dy * dy <= r * r;
        }

        internal bool Overlaps(Collider2D o)
        {
            if (o is CircleCollider2D) return OverlapsCircle(o.Center, o.HalfSize.x);
            var c = o.Center; var h = o.HalfSize;
            return OverlapsBox(c - h, c + h);
        }

        /// <summary>Distance along a unit direction at which a ray from origin enters the shape (0 when it
        /// starts inside), or -1 if it misses.</summary>
        internal float RayEntry(Vector2 origin, Vector2 dir)
        {
            var c = Center; var h = HalfSize;
            if (this is CircleCollider2D)
            {
                var m = origin - c;
                float cc = m.sqrMagnitude - h.x * h.x;
                if (cc <= 0) return 0;
                float b = Vector2.Dot(m, dir);
                if (b > 0) return -1;
                float disc = b * b - cc;
                return disc < 0 ? -1 : -b - Mathf.Sqrt(disc);
            }
            float tmin = 0, tmax = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float o = origin[i], d = dir[i], lo = c[i] - h[i], hi = c[i] + h[i];
                if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) return -1; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return -1;
            }
            return tmin;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Engine.Concrete[typeof(Collider2D)] = typeof(BoxCollider2D);
            Physics2D.Install();
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 HalfSize
        {
            get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 HalfSize
        {
            get { var s = transform.lossyScale; float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); return new Vector2(r, r); }
        }
    }

    /// <summary>The 3D collider, only switched on and off by the scripts.</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>A 2D body: each fixed step it moves by its velocity; a dynamic (non-kinematic) body also falls
    /// with gravity (-9.81 * gravityScale). As in Unity, a kinematic body still moves by its velocity.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public float gravityScale = 1f;

        internal void Integrate(float dt)
        {
            if (!isKinematic) velocity = new Vector2(velocity.x, velocity.y + Physics2D.gravityY * gravityScale * dt);
            if (velocity.x == 0 && velocity.y == 0) return;
            transform.position += new Vector3(velocity.x * dt, velocity.y * dt, 0);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>A layer bit mask. Layer names come from a fixed table: Unity's built-in layers, then the layers the
    /// scripts name, from 8 upward.</summary>
    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            names[8] = "Enemy"; names[9] = "Hero"; names[10] = "Item";
        }

        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        /// <summary>The layer's number, or -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    /// <summary>Queries over the enabled colliders of active objects (triggers included, as Unity does by
    /// default), and the fixed-step work: moving bodies, trigger messages and particle collisions.</summary>
    public static class Physics2D
    {
        internal const float gravityY = -9.81f;

        static IEnumerable<Collider2D> Colliders(int layerMask) =>
            Engine.FindObjects(typeof(Collider2D)).Cast<Collider2D>().Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => c.OverlapsCircle(point, radius)).ToArray();

        /// <summary>Colliders touching the box with corners pointA and pointB (in any order).</summary>
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            var min = new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y));
            var max = new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y));
            return Colliders(layerMask).Where(c => c.OverlapsBox(min, max)).ToArray();
        }

        /// <summary>Every collider the ray meets within distance, nearest first; one that holds the ray's origin
        /// is hit at distance 0.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var dir = direction.normalized;
            if (dir == Vector2.zero) return new RaycastHit2D[0];
            var hits = new List<RaycastHit2D>();
            foreach (var c in Colliders(layerMask))
            {
                float t = c.RayEntry(origin, dir);
                if (t >= 0 && t <= distance) hits.Add(new RaycastHit2D { collider = c, distance = t, point = origin + dir * t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // ---- the fixed step ----

        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<(GameObject, Collider2D)> particleTouching = new HashSet<(GameObject, Collider2D)>();

        internal static void Install()
        {
            Engine.FixedHooks += Step;
            Engine.ResetHooks += () => { touching.Clear(); particleTouching.Clear(); };
            Engine.ComponentDestroyed += c =>
            {
                if (c is Collider2D col)
                {
                    touching.RemoveWhere(p => p.Item1 == col || p.Item2 == col);
                    particleTouching.RemoveWhere(p => p.Item2 == col);
                }
            };
        }

        static void Step()
        {
            float dt = Time.deltaTime;
            foreach (Rigidbody2D body in Engine.FindObjects(typeof(Rigidbody2D)))
                if (!body.destroyed) body.Integrate(dt);
            Triggers();
            Particles();
        }

        /// <summary>OnTriggerEnter2D / Stay2D / Exit2D to both objects of each pair where one collider is a trigger
        /// (the argument is the other collider). Colliders of one object or one body do not meet. A collider that is
        /// destroyed is forgotten without an Exit.</summary>
        static void Triggers()
        {
            var all = Colliders(~0).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.gameObject == b.gameObject) continue;
                    var ra = a.attachedBody;
                    if (ra != null && ra == b.attachedBody) continue;
                    if (a.Overlaps(b)) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var p in touching.ToList())
                if (!now.Contains(p))
                {
                    touching.Remove(p);
                    if (p.Item1.destroyed || p.Item2.destroyed) continue;
                    SendPair(p, "OnTriggerExit2D");
                }
            foreach (var p in now)
            {
                if (p.Item1.destroyed || p.Item2.destroyed) continue;
                SendPair(p, touching.Add(p) ? "OnTriggerEnter2D" : "OnTriggerStay2D");
            }
        }

        static void SendPair((Collider2D a, Collider2D b) p, string message)
        {
            Engine.Send(p.a.gameObject, message, p.b);
            if (!p.b.destroyed) Engine.Send(p.b.gameObject, message, p.a);
        }

        /// <summary>Particle collisions. An object whose enabled scripts have OnParticleCollision(GameObject) is an
        /// emitter; its particles reach its own enabled Collider2D's shape, or else a circle of its ParticleSystem's
        /// collisionRadius (1 without one) around it. Each collider on a layer of the ParticleSystem's collidesWith
        /// (all layers without one), outside the emitter's own root hierarchy, that comes into that reach is hit
        /// once: OnParticleCollision(the collider's object) goes to the emitter's scripts. It can be hit again after
        /// it has left the reach.</summary>
        static void Particles()
        {
            var emitters = Engine.FindObjects(typeof(MonoBehaviour)).Cast<MonoBehaviour>()
                .Where(mb => mb.enabledFlag && Engine.IsAwake(mb) && Engine.Has(mb, "OnParticleCollision", 1))
                .Select(mb => mb.gameObject).Distinct().ToList();
            var now = new HashSet<(GameObject, Collider2D)>();
            foreach (var e in emitters)
            {
                var ps = (ParticleSystem)e.components.FirstOrDefault(c => c is ParticleSystem && !c.destroyed);
                var own = (Collider2D)e.components.FirstOrDefault(c => c is Collider2D oc && oc.Live);
                int mask = ps != null ? (int)ps.collidesWith : ~0;
                float radius = ps != null ? ps.collisionRadius : 1f;
                Vector2 at = e.transform.position;
                var root = e.transform.root;
                foreach (var c in Colliders(mask))
                {
                    if (c == own || c.transform.IsChildOf(root)) continue;
                    if (own != null ? own.Overlaps(c) : c.OverlapsCircle(at, radius)) now.Add((e, c));
                }
            }
            particleTouching.IntersectWith(now);
            foreach (var p in now)
                if (particleTouching.Add(p) && !p.Item2.destroyed)
                    Engine.Send(p.Item1, "OnParticleCollision", p.Item2.gameObject);
        }
    }

    /// <summary>A particle system, kept for the settings of its particles' collisions (what its prefab would hold):
    /// the layers they collide with and how far around the object they reach (a stand-in simplification; the
    /// particles themselves are not simulated).</summary>
    public sealed class ParticleSystem : Component
    {
        public LayerMask collidesWith = ~0;
        public float collisionRadius = 1f;
    }
}
