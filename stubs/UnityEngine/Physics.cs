// Stand-in for the Unity engine (not Unity's code), written for this project from its scripts' calls:
// colliders as boxes in world units (the transform's position, the collider's offset and size scaled by
// the transform's lossy scale; rotation is ignored) and overlap queries between 2D colliders.
// No simulation runs.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds {
            get {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(center, s), Abs(Vector3.Scale(size, s)));
            }
        }
        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public struct ContactFilter2D { }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        /// <summary>The collider's shape in local units around the offset: its centre and size.</summary>
        internal abstract void LocalBox(out Vector2 center, out Vector2 size);

        /// <summary>World bounds with no depth at the transform's z.</summary>
        public Bounds bounds {
            get {
                LocalBox(out Vector2 c, out Vector2 size);
                Vector3 s = transform.lossyScale;
                Vector3 center = transform.position + Vector3.Scale(new Vector3(offset.x + c.x, offset.y + c.y, 0), s);
                return new Bounds(center, BoxCollider.Abs(Vector3.Scale(new Vector3(size.x, size.y, 0), s)));
            }
        }

        bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }

        /// <summary>Fills results with the other enabled colliders of active objects whose bounds overlap this
        /// one's (in x and y, touching edges not counted), in scene order; returns how many were written.</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results) {
            if (!Live) return 0;
            Bounds a = bounds;
            int n = 0;
            foreach (Collider2D other in Engine.SceneComponents(typeof(Collider2D), false).Cast<Collider2D>()) {
                if (n >= results.Length) break;
                if (other == this || !other.Live) continue;
                Bounds b = other.bounds;
                if (a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y) results[n++] = other;
            }
            return n;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override void LocalBox(out Vector2 center, out Vector2 size) { center = Vector2.zero; size = this.size; }
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[] pointList = { new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f) };

        /// <summary>A copy of the outline's points, in local units.</summary>
        public Vector2[] points { get { return (Vector2[])pointList.Clone(); } set { pointList = (Vector2[])value.Clone(); } }

        internal override void LocalBox(out Vector2 center, out Vector2 size) {
            if (pointList.Length == 0) { center = size = Vector2.zero; return; }
            float x0 = pointList.Min(p => p.x), x1 = pointList.Max(p => p.x), y0 = pointList.Min(p => p.y), y1 = pointList.Max(p => p.y);
            center = new Vector2((x0 + x1) / 2, (y0 + y1) / 2);
            size = new Vector2(x1 - x0, y1 - y0);
        }
    }
}
