// Stand-in for UnityEngine (engine core): Transform hierarchy and RectTransform. No renderer.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos = Vector3.zero;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;
        internal Vector3 localEuler = Vector3.zero;

        internal virtual void MoveStateTo(Transform other)
        {
            other.parentRef = parentRef;
            other.children = children;
            other.localPos = localPos;
            other.localRot = localRot;
            other.localScl = localScl;
            other.localEuler = localEuler;
            if (parentRef != null)
            {
                int i = parentRef.children.FindIndex(x => ReferenceEquals(x, this));
                parentRef.children[i] = other;
            }
            foreach (Transform child in children)
            {
                child.parentRef = other;
            }
            children = new List<Transform>();
            parentRef = null;
        }

        public Transform parent
        {
            get { return parentRef; }
            set { SetParent(value, true); }
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 localEulerAngles
        {
            // Returns exactly the value last stored, so a set of -90 reads back as -90; Unity
            // derives this from the rotation and would give 270.
            get { return localEuler; }
            set
            {
                localEuler = value;
                localRot = Quaternion.Euler(value);
            }
        }

        public Vector3 position
        {
            get { return parentRef == null ? localPos : parentRef.TransformPoint(localPos); }
            set { localPos = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentRef == null ? localRot : parentRef.rotation * localRot; }
            set
            {
                localRot = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value;
                localEuler = localRot.eulerAngles;
            }
        }

        internal Vector3 LossyScale()
        {
            Vector3 s = localScl;
            if (parentRef != null)
            {
                Vector3 p = parentRef.LossyScale();
                s = new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
            }
            return s;
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 scaled = new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
            Vector3 inParent = localPos + localRot * scaled;
            return parentRef == null ? inParent : parentRef.TransformPoint(inParent);
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 inParent = parentRef == null ? world : parentRef.InverseTransformPoint(world);
            Vector3 v = Quaternion.Inverse(localRot) * (inParent - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (!ReferenceEquals(p, null) && p.destroyed)
            {
                p = null;
            }
            if (ReferenceEquals(p, parentRef))
            {
                return;
            }
            for (Transform t = p; t != null; t = t.parentRef)
            {
                if (t == this)
                {
                    return;
                }
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = LossyScale();
            if (parentRef != null)
            {
                parentRef.children.RemoveAll(x => ReferenceEquals(x, this));
            }
            parentRef = p;
            if (p != null)
            {
                p.children.Add(this);
                if (!go.isAsset)
                {
                    go.SetSceneRecursive(p.go.scene);
                }
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = p == null ? Vector3.one : p.LossyScale();
                localScl = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            Engine.UpdateActivation(go);
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (!child.destroyed && child.go.name == part)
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

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // Index-based like Unity's enumerator: removing the current child while iterating skips the next one.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
            {
                yield return children[i];
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// A plain stored field here that drives no layout; in Unity sizeDelta is a property tied
        /// to the anchors and rect.
        /// </summary>
        public Vector2 sizeDelta = new Vector2(100f, 100f);
    }
}
