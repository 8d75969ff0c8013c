// Stand-in for Unity's Transform and RectTransform (hierarchy; world = parent world ∘ local; UI in screen pixels; not Unity's code).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        internal virtual Vector3 GetLocalPosition() => localPos;
        internal virtual void SetLocalPosition(Vector3 v) => localPos = v;

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);
        public Vector3 up => rotation * Vector3.up;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTransform))
            {
                return;
            }
            for (var t = p; t != null; t = t.parentTransform)
            {
                if (t == this)
                {
                    return;
                }
            }
            bool was = owner.Live;
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                position = wp;
            }
            Engine.LiveChanged(owner, was);
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPosition + localRot * Vector3.Scale(localScl, p);
            return parentTransform == null ? q : parentTransform.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            q = Quaternion.Inverse(localRot) * (q - localPosition);
            return new Vector3(Div(q.x, localScl.x), Div(q.y, localScl.y), Div(q.z, localScl.z));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRot = localRot * Quaternion.AngleAxis(angle, axis);
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        // Unity turns an object's Transform into a RectTransform when a UI component is added.
        internal void ReplaceWithRect()
        {
            Vector3 lp = localPosition;
            var rt = (RectTransform)Engine.Create(owner, typeof(RectTransform), false);
            owner.components[0] = rt;
            rt.parentTransform = parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = rt;
            }
            foreach (var c in children)
            {
                c.parentTransform = rt;
                rt.children.Add(c);
            }
            rt.localRot = localRot;
            rt.localScl = localScl;
            rt.localPosition = lp;
            destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        private float z;

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get; set; }

        // The parent's rect in the parent's space; the screen when the parent is no RectTransform.
        private Rect ParentRect => parentTransform is RectTransform p ? p.rect : new Rect(0f, 0f, Screen.width, Screen.height);

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                var size = new Vector2(pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                float x0 = pr.x + anchorMin.x * pr.width;
                float x1 = pr.x + anchorMax.x * pr.width;
                float y0 = pr.y + anchorMin.y * pr.height;
                float y1 = pr.y + anchorMax.y * pr.height;
                return new Vector2(x0 + (x1 - x0) * pivot.x, y0 + (y1 - y0) * pivot.y);
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 a = AnchorReference + anchoredPosition;
            return new Vector3(a.x, a.y, z);
        }

        internal override void SetLocalPosition(Vector3 v)
        {
            anchoredPosition = (Vector2)v - AnchorReference;
            z = v.z;
        }
    }
}
