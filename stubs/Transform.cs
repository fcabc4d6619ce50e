// Stand-in for UnityEngine.Transform and RectTransform. Plainest model: a world position is the
// parent's position plus the local position (no rotation or scale applied), world angles add up.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        /// <summary>
        /// Angles are summed and returned as they are, so they can be negative or past 360, whereas
        /// Unity's eulerAngles reports each angle within 0 to 360.
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return _parent == null ? localEulerAngles : _parent.eulerAngles + localEulerAngles; }
            set { localEulerAngles = _parent == null ? value : value - _parent.eulerAngles; }
        }

        /// <summary>
        /// This is read-only here, whereas Unity's localRotation also has a setter.
        /// </summary>
        public Quaternion localRotation { get { return Quaternion.Euler(localEulerAngles); } }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            Vector3 worldAngles = eulerAngles;
            if(_parent != null)
                _parent.children.Remove(this);
            _parent = newParent;
            if(_parent != null)
                _parent.children.Add(this);
            if(worldPositionStays)
            {
                position = world;
                eulerAngles = worldAngles;
            }
            if(gameObject.activeInHierarchy)
                Engine.AwakeTree(gameObject);
        }

        public void SetAsLastSibling()
        {
            // A transform without a parent keeps its place here, whereas Unity also reorders root
            // objects among the scene's roots.
            if(_parent == null)
                return;
            _parent.children.Remove(this);
            _parent.children.Add(this);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        // Centred on the pivot, as a RectTransform with a centred pivot reports it.
        public Rect rect { get { return new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y); } }

        /// <summary>
        /// The size is written straight into sizeDelta, whereas Unity computes sizeDelta from the
        /// anchors, so the two agree only when both anchors sit at the same point.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 size2 = sizeDelta;
            if(axis == Axis.Horizontal)
                size2.x = size;
            else
                size2.y = size;
            sizeDelta = size2;
        }
    }
}
