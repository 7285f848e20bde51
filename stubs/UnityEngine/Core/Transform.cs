// Stand-in for UnityEngine.Transform and UnityEngine.RectTransform (Unity engine API), written for this port:
// the hierarchy and plain position/rotation/scale maths (world = parent's TransformPoint of the local values);
// RectTransform holds its layout values and derives rect and anchoredPosition with plain maths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Plain vector and quaternion maths for the transforms (kept here, apart from the public value types).
    internal struct V
    {
        public float x, y, z;
        public V(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static V operator +(V a, V b) { return new V(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static V operator -(V a, V b) { return new V(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static V Mul(V a, V b) { return new V(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static V Div(V a, V b) { return new V(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }
        public static implicit operator Vector3(V v) { return new Vector3(v.x, v.y, v.z); }
        public static implicit operator V(Vector3 v) { return new V(v.x, v.y, v.z); }
    }

    internal struct Q
    {
        public float x, y, z, w;
        public Q(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static readonly Q Identity = new Q(0, 0, 0, 1);

        public static Q operator *(Q a, Q b)
        {
            return new Q(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                         a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                         a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                         a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public Q Inverse() { return new Q(-x, -y, -z, w); }

        public Q Normalized()
        {
            float n = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            return n < 1e-6f ? Identity : new Q(x / n, y / n, z / n, w / n);
        }

        public V Rotate(V v)
        {
            // v + 2w(q x v) + 2 q x (q x v)
            float tx = 2 * (y * v.z - z * v.y), ty = 2 * (z * v.x - x * v.z), tz = 2 * (x * v.y - y * v.x);
            return new V(v.x + w * tx + (y * tz - z * ty), v.y + w * ty + (z * tx - x * tz), v.z + w * tz + (x * ty - y * tx));
        }

        // Unity's order: z, then x, then y (q = qy * qx * qz).
        public static Q Euler(V e)
        {
            const double d = Math.PI / 360;
            var qx = new Q((float)Math.Sin(e.x * d), 0, 0, (float)Math.Cos(e.x * d));
            var qy = new Q(0, (float)Math.Sin(e.y * d), 0, (float)Math.Cos(e.y * d));
            var qz = new Q(0, 0, (float)Math.Sin(e.z * d), (float)Math.Cos(e.z * d));
            return qy * qx * qz;
        }

        public V ToEuler()
        {
            double r02 = 2 * (x * z + w * y), r10 = 2 * (x * y + w * z), r11 = 1 - 2 * (x * x + z * z);
            double r12 = 2 * (y * z - w * x), r22 = 1 - 2 * (x * x + y * y), r20 = 2 * (x * z - w * y), r00 = 1 - 2 * (y * y + z * z);
            double ax = Math.Asin(Math.Max(-1, Math.Min(1, -r12))), ay, az;
            if (Math.Abs(r12) < 0.9999999) { ay = Math.Atan2(r02, r22); az = Math.Atan2(r10, r11); }
            else { ay = Math.Atan2(-r20, r00); az = 0; }
            return new V(Deg(ax), Deg(ay), Deg(az));
        }

        static float Deg(double rad)
        {
            double d = rad * 180 / Math.PI % 360;
            if (d < 0) d += 360;
            if (d > 359.9999) d = 0;
            return (float)d;
        }

        public static implicit operator Quaternion(Q q) { return new Quaternion(q.x, q.y, q.z, q.w); }
        public static implicit operator Q(Quaternion q) { return new Q(q.x, q.y, q.z, q.w); }
    }

    public class Transform : Component, IEnumerable
    {
        internal V lp;
        internal Q lr = Q.Identity;
        internal V ls = new V(1, 1, 1);
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        internal Transform() { }

        // ---- hierarchy ----
        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("SetParent: '" + name + "' cannot become a child of its own child '" + p.name + "'");
                return;
            }
            bool was = go.activeInHierarchy;
            string scene = root.go.sceneName;
            V wp = PositionW(); Q wr = RotationW(); V wsc = LossyW();
            parentT?.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            else go.sceneName = scene;
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = p == null ? wsc : V.Div(wsc, p.LossyW());
            }
            bool now = go.activeInHierarchy;
            if (!was && now) Engine.Activate(go);
            else if (was && !now) Engine.Deactivate(go);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentT != null) t = t.parentT;
                return t;
            }
        }

        public int childCount => children.Count;

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here; Unity
        /// throws a UnityException instead.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentT)
                if (t == p) return true;
            return false;
        }

        // A child by name or relative path ("a/b"), inactive ones included.
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.go.nameField == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// A root object always reports 0 here and SetSiblingIndex ignores roots; Unity keeps an
        /// order among a scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            var list = parentT.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void DetachChildren()
        {
            foreach (var c in children.ToArray()) c.SetParent(null, true);
        }

        /// <summary>
        /// Enumerates a copy taken at the call, so children added or moved during a foreach are not
        /// seen; Unity's enumerator reads the live child list by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        // ---- positions ----
        internal V PositionW() { return parentT == null ? lp : parentT.PointW(lp); }
        internal Q RotationW() { return parentT == null ? lr : parentT.RotationW() * lr; }
        internal V LossyW() { return parentT == null ? ls : V.Mul(parentT.LossyW(), ls); }
        internal V PointW(V p) { var local = lp + lr.Rotate(V.Mul(ls, p)); return parentT == null ? local : parentT.PointW(local); }

        internal V PointL(V world)
        {
            V local = parentT == null ? world : parentT.PointL(world);
            return V.Div(lr.Inverse().Rotate(local - lp), ls);
        }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = ((Q)value).Normalized(); } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }

        public Vector3 position
        {
            get { return PositionW(); }
            set { lp = parentT == null ? (V)value : parentT.PointL(value); }
        }

        public Quaternion rotation
        {
            get { return RotationW(); }
            set { var q = ((Q)value).Normalized(); lr = parentT == null ? q : parentT.RotationW().Inverse() * q; }
        }

        public Vector3 lossyScale => LossyW();

        public Vector3 eulerAngles
        {
            get { return RotationW().ToEuler(); }
            set { rotation = Q.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return lr.ToEuler(); }
            set { lr = Q.Euler(value); }
        }

        public Vector3 right => RotationW().Rotate(new V(1, 0, 0));
        public Vector3 up => RotationW().Rotate(new V(0, 1, 0));
        public Vector3 forward => RotationW().Rotate(new V(0, 0, 1));

        public Vector3 TransformPoint(Vector3 p) { return PointW(p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return PointL(p); }
        public Vector3 TransformDirection(Vector3 d) { return RotationW().Rotate(d); }
        public Vector3 InverseTransformDirection(Vector3 d) { return RotationW().Inverse().Rotate(d); }

        // Moves along the object's own axes.
        public void Translate(Vector3 translation) { position = PositionW() + RotationW().Rotate(translation); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        // Rotates by Euler angles about the object's own axes.
        public void Rotate(Vector3 eulers) { lr = (lr * Q.Euler(eulers)).Normalized(); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        float aminX = 0.5f, aminY = 0.5f, amaxX = 0.5f, amaxY = 0.5f, pivX = 0.5f, pivY = 0.5f;
        internal float sdX = 100, sdY = 100;

        internal RectTransform() { }

        // The parent's rect size; a root RectTransform (a canvas) spans the screen.
        void ParentSize(out float w, out float h)
        {
            if (parentT is RectTransform rp) { rp.Size(out w, out h); return; }
            if (parentT == null) { w = Screen.width; h = Screen.height; return; }
            w = h = 0;
        }

        void Size(out float w, out float h)
        {
            if (parentT == null) { w = Screen.width; h = Screen.height; return; }
            ParentSize(out float pw, out float ph);
            w = pw * (amaxX - aminX) + sdX;
            h = ph * (amaxY - aminY) + sdY;
        }

        // Where anchoredPosition (0,0) lies in the parent's space.
        void AnchorRef(out float x, out float y)
        {
            x = y = 0;
            if (!(parentT is RectTransform rp)) return;
            rp.Size(out float pw, out float ph);
            x = -rp.pivX * pw + pw * (aminX + (amaxX - aminX) * pivX);
            y = -rp.pivY * ph + ph * (aminY + (amaxY - aminY) * pivY);
        }

        public Vector2 anchoredPosition
        {
            get { AnchorRef(out float x, out float y); return new Vector2(lp.x - x, lp.y - y); }
            set { AnchorRef(out float x, out float y); lp.x = value.x + x; lp.y = value.y + y; }
        }

        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, lp.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); lp.z = value.z; }
        }

        public Vector2 sizeDelta
        {
            get { return new Vector2(sdX, sdY); }
            set { sdX = value.x; sdY = value.y; }
        }

        // Changing anchors or pivot keeps anchoredPosition.
        public Vector2 anchorMin
        {
            get { return new Vector2(aminX, aminY); }
            set { var a = anchoredPosition; aminX = value.x; aminY = value.y; anchoredPosition = a; }
        }

        public Vector2 anchorMax
        {
            get { return new Vector2(amaxX, amaxY); }
            set { var a = anchoredPosition; amaxX = value.x; amaxY = value.y; anchoredPosition = a; }
        }

        public Vector2 pivot
        {
            get { return new Vector2(pivX, pivY); }
            set { var a = anchoredPosition; pivX = value.x; pivY = value.y; anchoredPosition = a; }
        }

        public Rect rect
        {
            get { Size(out float w, out float h); return new Rect(-pivX * w, -pivY * h, w, h); }
        }

        public Vector2 offsetMin
        {
            get { var a = anchoredPosition; return new Vector2(a.x - sdX * pivX, a.y - sdY * pivY); }
            set
            {
                var a = anchoredPosition; var cur = offsetMin;
                float dx = value.x - cur.x, dy = value.y - cur.y;
                sdX -= dx; sdY -= dy;
                anchoredPosition = new Vector2(a.x + dx * (1 - pivX), a.y + dy * (1 - pivY));
            }
        }

        public Vector2 offsetMax
        {
            get { var a = anchoredPosition; return new Vector2(a.x + sdX * (1 - pivX), a.y + sdY * (1 - pivY)); }
            set
            {
                var a = anchoredPosition; var cur = offsetMax;
                float dx = value.x - cur.x, dy = value.y - cur.y;
                sdX += dx; sdY += dy;
                anchoredPosition = new Vector2(a.x + dx * pivX, a.y + dy * pivY);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            ParentSize(out float pw, out float ph);
            if (axis == Axis.Horizontal) sdX = size - pw * (amaxX - aminX);
            else sdY = size - ph * (amaxY - aminY);
        }

        // Bottom-left, top-left, top-right, bottom-right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // An array shorter than four throws IndexOutOfRangeException here; Unity logs an error
            // and returns.
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }
    }
}
