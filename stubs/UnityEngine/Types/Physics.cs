// Stand-in for UnityEngine (Unity engine API), written for this port: 2D physics components. Nothing is
// simulated: bodies hold their values, contacts come from the host (Collision2D), and Physics2D's queries
// test points and segments against the shapes of the enabled colliders on active objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        bool sleeping;

        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public RigidbodyType2D bodyType;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void Sleep() => sleeping = true;
        public void WakeUp() => sleeping = false;
        /// <summary>
        /// The move happens at once here; Unity's MovePosition moves the body during the next
        /// physics update.
        /// </summary>
        public void MovePosition(Vector2 p) => position = p;

        // no simulation: a force changes the velocity as one fixed step of it would
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
                return;
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
            sleeping = false;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>
        /// A collider type without an override never reports a point inside, and its outline from
        /// WorldPaths is empty, so Linecast never hits it either.
        /// </summary>
        internal virtual bool OverlapPoint(Vector2 point) => false;

        // world-space outline used by the segment test (circles answer it themselves)
        internal virtual List<Vector2[]> WorldPaths() => new List<Vector2[]>();

        // fraction along a->b of the first contact with this shape, or -1
        internal virtual float Linecast(Vector2 a, Vector2 b)
        {
            if (OverlapPoint(a))
                return 0f;
            float best = -1f;
            foreach (var path in WorldPaths())
                for (int i = 0; i < path.Length; i++)
                {
                    float t = SegmentHit(a, b, path[i], path[(i + 1) % path.Length]);
                    if (t >= 0 && (best < 0 || t < best))
                        best = t;
                }
            return best;
        }

        static float Cross(Vector2 u, Vector2 v) => u.x * v.y - u.y * v.x;

        static float SegmentHit(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            Vector2 r = b - a, s = d - c;
            float den = Cross(r, s);
            if (Math.Abs(den) < 1e-9f)
                return -1f;
            float t = Cross(c - a, s) / den, u = Cross(c - a, r) / den;
            return t >= 0 && t <= 1 && u >= 0 && u <= 1 ? t : -1f;
        }

        internal static bool InPolygon(Vector2 p, Vector2[] poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }

        protected Vector2[] ToWorld(Vector2[] local)
        {
            var w = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++)
                w[i] = transform.TransformPoint(local[i] + offset);
            return w;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        Vector2[] Corners()
        {
            float hx = size.x / 2, hy = size.y / 2;
            return ToWorld(new[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) });
        }

        internal override bool OverlapPoint(Vector2 point) => InPolygon(point, Corners());
        internal override List<Vector2[]> WorldPaths() => new List<Vector2[]> { Corners() };
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        Vector2 Center => transform.TransformPoint(offset);
        float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        internal override bool OverlapPoint(Vector2 point) => (point - Center).sqrMagnitude <= WorldRadius * WorldRadius;
        internal override List<Vector2[]> WorldPaths() => new List<Vector2[]>();

        internal override float Linecast(Vector2 a, Vector2 b)
        {
            Vector2 d = b - a, f = a - Center;
            float r = WorldRadius, qa = d.sqrMagnitude, qb = 2 * (f.x * d.x + f.y * d.y), qc = f.sqrMagnitude - r * r;
            if (qc <= 0)
                return 0f;
            float disc = qb * qb - 4 * qa * qc;
            if (qa < 1e-12f || disc < 0)
                return -1f;
            float t = (-qb - (float)Math.Sqrt(disc)) / (2 * qa);
            return t >= 0 && t <= 1 ? t : -1f;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new List<Vector2[]> { new Vector2[0] };

        // the first path
        public Vector2[] points
        {
            get => (Vector2[])paths[0].Clone();
            set => paths[0] = (Vector2[])(value ?? new Vector2[0]).Clone();
        }

        public void SetPath(int index, Vector2[] path)
        {
            // This stub pads the path list with empty paths until the index fits; Unity's SetPath
            // needs pathCount to be set first and throws for an index at or past it.
            while (paths.Count <= index)
                paths.Add(new Vector2[0]);
            paths[index] = (Vector2[])path.Clone();
        }

        internal override bool OverlapPoint(Vector2 point)
        {
            foreach (var p in WorldPaths())
                if (p.Length > 2 && InPolygon(point, p))
                    return true;
            return false;
        }

        internal override List<Vector2[]> WorldPaths() => paths.ConvertAll(ToWorld);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        internal float fraction;
    }

    public class Collision2D
    {
        // the other side of a contact the host reports
        public Collision2D(Collider2D other)
        {
            collider = other;
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
    }

    public class DistanceJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public Vector2 connectedAnchor;
        public float distance = 1f;
    }

    public struct LayerMask
    {
        // Unity's built-in layers; a name the project would have defined gets the next free user layer
        static readonly List<string> names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
        };

        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name))
                return -1;
            // Unity returns -1 for any name not defined in the project's layer settings. Here an
            // unknown name is added while fewer than 32 names exist, so the first new name gets 8
            // and later calls with it return 8 again; after 32 names an unknown one gives -1.
            int i = names.IndexOf(name);
            if (i < 0 && names.Count < 32)
            {
                names.Add(name);
                i = names.Count - 1;
            }
            return i;
        }
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;

        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                    yield return c;
        }

        /// <summary>
        /// These queries default to all layers; Unity's default mask is
        /// Physics2D.DefaultRaycastLayers, which leaves out colliders on the Ignore Raycast layer,
        /// and here such colliders are found as well.
        /// </summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = AllLayers)
        {
            var found = new List<Collider2D>();
            foreach (var c in Colliders(layerMask))
                if (c.OverlapPoint(point))
                    found.Add(c);
            return found.ToArray();
        }

        // every collider the segment start->end touches, nearest first
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = AllLayers)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var c in Colliders(layerMask))
            {
                float t = c.Linecast(start, end);
                if (t >= 0)
                    hits.Add(new RaycastHit2D { collider = c, fraction = t });
            }
            hits.Sort((x, y) => x.fraction.CompareTo(y.fraction));
            return hits.ToArray();
        }
    }
}
