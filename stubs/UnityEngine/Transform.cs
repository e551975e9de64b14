// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos, worldPos, worldScale, localScl = Vector3.one;
        Quaternion localRot = Quaternion.identity, worldRot;
        bool dirty = true;
        public Vector3 localPosition { get => localPos; set { localPos = value; MarkDirty(); } }
        public Quaternion localRotation { get => localRot; set { localRot = value; MarkDirty(); } }
        public Vector3 localScale { get => localScl; set { localScl = value; MarkDirty(); } }

        /// <summary>The world values are cached; a dirty transform has only dirty children.</summary>
        void MarkDirty()
        {
            if (dirty) return;
            dirty = true;
            foreach (var c in children) c.MarkDirty();
        }

        void Clean()
        {
            if (!dirty) return;
            if (parentRef == null) { worldPos = localPos; worldRot = localRot; worldScale = localScl; }
            else
            {
                parentRef.Clean();
                worldScale = Vector3.Scale(parentRef.worldScale, localScl);
                worldRot = parentRef.worldRot * localRot;
                worldPos = parentRef.worldPos + parentRef.worldRot * Vector3.Scale(parentRef.worldScale, localPos);
            }
            dirty = false;
        }

        internal virtual void CopyFrom(Transform old)
        {
            localPosition = old.localPosition; localRotation = old.localRotation; localScale = old.localScale;
            parentRef = old.parentRef;
            children.AddRange(old.children);
            foreach (var c in children) c.parentRef = this;
            if (parentRef != null) parentRef.children[parentRef.children.IndexOf(old)] = this;
            dirty = false;
            MarkDirty();
        }

        public Transform parent { get => parentRef; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentRef != null) t = t.parentRef; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            if (parentRef != null) parentRef.children.Remove(this);
            parentRef = newParent;
            MarkDirty();
            if (newParent != null)
            {
                newParent.children.Add(this);
                Engine.SetScene(go, newParent.go.scene);
            }
            if (worldPositionStays) { position = pos; rotation = rot; }
            Engine.Refresh(go);
        }

        public Vector3 position
        {
            get { Clean(); return worldPos; }
            set => localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get { Clean(); return worldRot; }
            set => localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value;
        }
        public Vector3 lossyScale { get { Clean(); return worldScale; } }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d);
        }
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get; set; }
        /// <summary>
        /// Always centred on the middle: no pivot or anchors are read, whereas Unity's rect follows
        /// the pivot.
        /// </summary>
        public Rect rect => new Rect(sizeDelta * -0.5f, sizeDelta);
    }
}
