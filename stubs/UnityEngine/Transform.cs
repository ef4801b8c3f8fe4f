// Plain stand-in of the Unity engine (not Unity's code): the Transform hierarchy (parenting,
// Find by path, local and world position) and RectTransform's layout fields.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        internal List<Transform> Children()
        {
            return new List<Transform>(_children);
        }

        public IEnumerator GetEnumerator()
        {
            return Children().GetEnumerator();
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == _parent)
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            _parent = newParent;
            if (_parent != null)
            {
                _parent._children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive)
            {
                Engine.ActiveChanged(gameObject, isActive);
            }
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Vector3 lossyScale
        {
            get
            {
                // Local scales are multiplied along the chain without regard to any parent's
                // rotation, which Unity's lossyScale takes into account.
                Vector3 scale = localScale;
                for (Transform t = _parent; t != null; t = t._parent)
                {
                    scale = Vector3.Scale(scale, t.localScale);
                }
                return scale;
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 result = localRotation * Vector3.Scale(point, localScale) + localPosition;
            return _parent == null ? result : _parent.TransformPoint(result);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = _parent == null ? point : _parent.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(localRotation) * (local - localPosition);
            return new Vector3(Divide(unrotated.x, localScale.x), Divide(unrotated.y, localScale.y), Divide(unrotated.z, localScale.z));
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        internal virtual void CopyLocalTo(Transform other)
        {
            other.localPosition = localPosition;
            other.localRotation = localRotation;
            other.localScale = localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// These are plain fields here, independent of the others; in Unity, offsetMin and
        /// offsetMax are derived from anchors, anchoredPosition, sizeDelta and pivot, and setting
        /// them changes those.
        /// </summary>
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        internal override void CopyLocalTo(Transform other)
        {
            base.CopyLocalTo(other);
            RectTransform rect = (RectTransform)other;
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.anchoredPosition = anchoredPosition;
            rect.sizeDelta = sizeDelta;
            rect.pivot = pivot;
            rect.offsetMin = offsetMin;
            rect.offsetMax = offsetMax;
        }
    }
}
