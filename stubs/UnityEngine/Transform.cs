// Stand-in for UnityEngine: Transform (hierarchy, local and world position, rotation and scale).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale relative to the parent. World values are computed through the
    /// chain of parents: world = parent.position + parent.rotation * (parent.scale * local).
    /// Children keep the order in which they were attached.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localEuler;
        Vector3 localScl = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition
        {
            get => localPos;
            set => localPos = value;
        }

        public Quaternion localRotation
        {
            get => localRot;
            set { localRot = value; localEuler = value.eulerAngles; }
        }

        public Vector3 localEulerAngles
        {
            get => localEuler;
            set { localEuler = value; localRot = Quaternion.Euler(value); }
        }

        public Vector3 localScale
        {
            get => localScl;
            set => localScl = value;
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
            set => localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }


        /// <summary>Product of the scales up the chain (rotation ignored).</summary>
        public Vector3 lossyScale =>
            parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPos + localRot * Vector3.Scale(localScl, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentTransform != null) point = parentTransform.InverseTransformPoint(point);
            Vector3 p = Quaternion.Inverse(localRot) * (point - localPos);
            return new Vector3(Divide(p.x, localScl.x), Divide(p.y, localScl.y), Divide(p.z, localScl.z));
        }

        static float Divide(float a, float b) => b == 0f ? 0f : a / b;

        // ---- hierarchy ---------------------------------------------------------------------

        /// <summary>Setting the parent keeps the local values (position, rotation, scale).</summary>
        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter keeps the world position, rotation and scale. This one keeps
            // the local values instead, so the object moves with the new parent's pose.
            set
            {
                if (ReferenceEquals(value, parentTransform)) return;
                if (value != null && value.IsChildOf(this))
                {
                    Debug.LogError("Cannot make " + name + " a child of its own descendant " + value.name);
                    return;
                }
                bool wasActive = go.activeInHierarchy;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                if (wasActive != go.activeInHierarchy) Scene.RefreshTree(go);
            }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount => children.Count;

        /// <summary>Old API.</summary>
        public int GetChildCount() => children.Count;

        public Transform GetChild(int index) => children[index];

        public bool IsChildOf(Transform ancestor)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
                if (ReferenceEquals(t, ancestor)) return true;
            return false;
        }

        /// <summary>Child by name, or by path "a/b"; inactive children are found too.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var child in current.children)
                    if (child.go.name == part) { next = child; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        internal void CopyLocalFrom(Transform other)
        {
            localPos = other.localPos;
            localRot = other.localRot;
            localEuler = other.localEuler;
            localScl = other.localScl;
        }

        /// <summary>Attach without any side effects (used while cloning).</summary>
        internal void AttachRaw(Transform newParent)
        {
            parentTransform = newParent;
            newParent.children.Add(this);
        }
    }
}
