// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 _lp;
        internal Quaternion _lr = Quaternion.identity;
        internal Vector3 _ls = Vector3.one;
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();

        /// <summary>
        /// Read-only here, unlike Unity, where assigning parent reparents as SetParent(parent)
        /// does; use SetParent instead.
        /// </summary>
        public Transform parent { get { return _parent; } }
        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index) { return _children[index]; }

        internal Transform Root
        {
            get { var t = this; while (t._parent != null) t = t._parent; return t; }
        }

        public Vector3 localPosition { get { return _lp; } set { _lp = value; } }
        public Quaternion localRotation { get { return _lr; } set { _lr = value; } }
        public Vector3 localScale { get { return _ls; } set { _ls = value; } }
        public Vector3 localEulerAngles { get { return _lr.eulerAngles; } set { _lr = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return _parent == null ? _lp : _parent.TransformPoint(_lp); }
            set { _lp = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _lr : _parent.rotation * _lr; }
            set { _lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        /// <summary>
        /// Multiplies scales axis by axis and ignores rotation, so it differs from Unity's
        /// lossyScale under a rotated parent with uneven scale; Unity also makes lossyScale public.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return _parent == null ? _ls : Vector3.Scale(_parent.lossyScale, _ls); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        internal Vector3 TransformPoint(Vector3 p)
        {
            var local = _lp + _lr * Vector3.Scale(_ls, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = _parent == null ? position : _parent.InverseTransformPoint(position);
            var v = Quaternion.Inverse(_lr) * (p - _lp);
            return new Vector3(Div(v.x, _ls.x), Div(v.y, _ls.y), Div(v.z, _ls.z));
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (!worldPositionStays)
            {
                SetParentKeepLocal(parent);
                World.Sync(gameObject);
                return;
            }
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            SetParentKeepLocal(parent);
            position = pos;
            rotation = rot;
            var ps = parent == null ? Vector3.one : parent.lossyScale;
            _ls = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            World.Sync(gameObject);
        }

        internal void SetParentKeepLocal(Transform parent)
        {
            if (_parent == parent) return;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
        }

        public void LookAt(Transform target)
        {
            var dir = target.position - position;
            if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        public void Rotate(Vector3 eulers) { _lr = _lr * Quaternion.Euler(eulers); }

        public void Translate(float x, float y, float z) { position = position + rotation * new Vector3(x, y, z); }

        internal virtual void CopyFrom(Transform o)
        {
            _lp = o._lp; _lr = o._lr; _ls = o._ls;
        }
    }

    // The anchors sit at the parent's centre and the pivot at the centre: anchoredPosition is the
    // local x/y position and rect is sizeDelta around the pivot.
    public sealed class RectTransform : Transform
    {
        static readonly Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(_lp.x, _lp.y); }
            set { _lp = new Vector3(value.x, value.y, _lp.z); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                var offset = value - offsetMin;
                sizeDelta = sizeDelta - offset;
                anchoredPosition = anchoredPosition + Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                var offset = value - offsetMax;
                sizeDelta = sizeDelta + offset;
                anchoredPosition = anchoredPosition + Vector2.Scale(offset, pivot);
            }
        }

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
        }

        internal override void CopyFrom(Transform o)
        {
            base.CopyFrom(o);
            if (o is RectTransform r) sizeDelta = r.sizeDelta;
        }
    }
}
