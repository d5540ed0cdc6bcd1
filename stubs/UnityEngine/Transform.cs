// Stand-in for the Unity engine (not Unity's code): the hierarchy. Every Transform is a
// RectTransform; positions add up along the parents, with no rotation or scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }
        public Vector3 InverseTransformPoint(Vector3 p) { return p - position; }

        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            Vector3 world = position;
            if (m_Parent != null) m_Parent.children.Remove(this);
            else Runtime.roots.Remove(gameObject);
            m_Parent = p;
            if (p != null) p.children.Add(this);
            else Runtime.roots.Add(gameObject);
            if (worldPositionStays) position = world;
            Runtime.RefreshActive(gameObject);
        }

        List<Transform> Siblings { get { return m_Parent != null ? m_Parent.children : null; } }
        public int GetSiblingIndex() { return Siblings == null ? Runtime.roots.IndexOf(gameObject) : Siblings.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            // A root object's order is left as it is, where Unity reorders root objects in the
            // scene.
            if (Siblings == null) return;
            Siblings.Remove(this);
            Siblings.Insert(System.Math.Max(0, System.Math.Min(index, Siblings.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>Finds "a/b" below this transform; what is missing is made, as the scene would hold it.</summary>
        public Transform Find(string path)
        {
            // Unity's Transform.Find returns null for a missing child and makes nothing.
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = t.FindChild(part);
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t;
        }

        /// <summary>Find without making anything: null where the path is missing.</summary>
        public Transform FindExisting(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.FindChild(part)) == null) return null;
            return t;
        }

        Transform FindChild(string childName)
        {
            foreach (var c in children)
                if (c.name == childName) return c;
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            // This is only localPosition's x and y; in Unity it is measured from the anchors, so
            // the two agree only when the anchors sit at the parent's pivot.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }
}
