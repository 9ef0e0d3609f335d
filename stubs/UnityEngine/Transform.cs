// Stand-in for the engine's Transform and RectTransform (UnityEngine): hierarchy and composed position, rotation, scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }

        public Vector3 localScale { get { return ls; } set { ls = value; } }

        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? lr : parentT.rotation * lr; }
            set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 up { get { return rotation * Vector3.up; } }

        internal Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = lp + lr * Vector3.Scale(ls, p);
            return parentT == null ? q : parentT.TransformPoint(q);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = Quaternion.Inverse(lr) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Transform parent { get { return parentT; } set { SetParent(value); } }

        public void SetParent(Transform p) { SetParent(p, true); }

        /// <summary>Moves this object under p (null: to the scene's roots); keeps the world placement when asked.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT)
                return;
            for (var a = p; a != null; a = a.parentT)
                if (a == this)
                    return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            if (parentT != null)
                parentT.children.Remove(this);
            else
                Engine.RemoveRoot(go);
            if (p == null)
                Engine.AddRoot(go, root);
            else
                p.children.Add(this);
            parentT = p;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.ActiveChanged(go, was);
        }

        internal Transform root
        {
            get
            {
                var t = this;
                while (t.parentT != null)
                    t = t.parentT;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public void SetAsLastSibling()
        {
            // A root object is left where it is here, while Unity's SetAsLastSibling also moves a
            // root to the end of the scene's root order.
            if (parentT != null)
            {
                parentT.children.Remove(this);
                parentT.children.Add(this);
            }
        }

        /// <summary>A child by name or by path ("Box/Title"), active or not.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children)
                    if (c.go.objName == part)
                    {
                        next = c;
                        break;
                    }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }
    }

    /// <summary>UI placement, plainly: anchoredPosition is the local position, the pivot is the centre and rect follows sizeDelta.</summary>
    public sealed class RectTransform : Transform
    {
        internal Vector2 size;

        internal RectTransform() { }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(lp.x, lp.y); }
            set { lp = new Vector3(value.x, value.y, lp.z); }
        }

        public Vector3 anchoredPosition3D { get { return lp; } set { lp = value; } }

        public Vector2 sizeDelta { get { return size; } set { size = value; } }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - size * 0.5f; }
            set
            {
                Vector2 max = anchoredPosition + size * 0.5f;
                size = max - value;
                anchoredPosition = value + size * 0.5f;
            }
        }

        public Rect rect { get { return new Rect(-size.x * 0.5f, -size.y * 0.5f, size.x, size.y); } }
    }
}
