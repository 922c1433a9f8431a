// Stands in for the engine's Transform: the parent/child hierarchy and plain position, rotation and scale values
// (local values stored; world values derived through the parents; nothing is drawn).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Has fewer members than Unity's Transform, with no eulerAngles, Translate, sibling-index
    /// members or one-argument SetParent. lossyScale is the plain per-axis product of the local
    /// scales whatever the rotations, unlike Unity, whose world scale takes rotation into account.
    /// SetParent and InverseTransformPoint divide axis by axis the same way, and a zero scale on an
    /// axis gives 0 on that axis.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentCore;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;


        // ---- hierarchy ----

        public Transform parent
        {
            get { return parentCore; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (destroyed) return;
            if (ReferenceEquals(p, null) || p.destroyed) p = null;
            if (p == parentCore) return;
            for (Transform t = p; t != null; t = t.parentCore)
                if (t == this) { Debug.LogError("Cannot parent a transform to its own child"); return; }

            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool wasActive = gameObjectCore.activeInHierarchy;
            if (parentCore != null) parentCore.children.Remove(this);
            parentCore = p;
            if (p != null)
            {
                p.children.Add(this);
                gameObjectCore.dontDestroyOnLoad = false;
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool nowActive = gameObjectCore.activeInHierarchy;
            if (wasActive != nowActive) Engine.ActiveChanged(gameObjectCore, nowActive);
        }

        public Transform root
        {
            get { Transform t = this; while (t.parentCore != null) t = t.parentCore; return t; }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        // A child by name, or by path "A/B" (inactive children included).
        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in cur.children)
                    if (!c.destroyed && c.gameObjectCore.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentCore) if (t == p) return true;
            return false;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        // ---- values ----

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return parentCore != null ? parentCore.TransformPoint(m_LocalPosition) : m_LocalPosition; }
            set { localPosition = parentCore != null ? parentCore.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentCore != null ? parentCore.rotation * m_LocalRotation : m_LocalRotation; }
            set { localRotation = parentCore != null ? Quaternion.Inverse(parentCore.rotation) * value : value; }
        }

        public Vector3 lossyScale
        {
            get { return parentCore != null ? Vector3.Scale(parentCore.lossyScale, m_LocalScale) : m_LocalScale; }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
    }
}
