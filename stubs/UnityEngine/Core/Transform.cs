// Stand-in for UnityEngine.Transform and RectTransform (hierarchy, local/world pose, UI anchoring).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Transform m_Parent;
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        // ---- hierarchy ----
        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == (object)m_Parent) return;
            SetParentInternal(p, worldPositionStays);
            Engine.Refresh(gameObject);
        }
        internal void SetParentInternal(Transform p, bool worldPositionStays)
        {
            for (var t = p; t != null; t = t.m_Parent)
                if (t == (object)this) { Debug.LogError("Cannot make a transform a child of itself."); return; }
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            var scene = root.gameObject.m_Scene; // a root set free stays in its scene
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else SceneManager.RemoveRoot(gameObject);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else if (!gameObject.m_IsAsset) SceneManager.AddRoot(gameObject, scene ?? SceneManager.ActiveData());
            if (worldPositionStays)
            {
                position = wp;
                localRotation = p == null ? wr : Quaternion.Inverse(p.rotation) * wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        List<Transform> Siblings => m_Parent != null ? m_Parent.m_Children : SceneManager.RootTransforms(gameObject);
        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            var s = Siblings; s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Child by slash path. Missing scene content is a blank placeholder: a child no layout declares is created (empty, active).</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = t.FindChildNamed(part);
                // A path segment with no matching child creates a new empty child here and the
                // search continues from it, so this stub never returns null; Unity's
                // Transform.Find returns null when no child matches.
                if (next == null)
                {
                    var go = new GameObject(part, false);
                    go.transform.m_Parent = t;
                    t.m_Children.Add(go.transform);
                    next = go.transform;
                }
                t = next;
            }
            return t;
        }
        internal Transform FindChildNamed(string n)
        {
            foreach (var c in m_Children) if (c.gameObject.name == n && !c.m_Destroyed) return c;
            return null;
        }
        [Obsolete] public Transform FindChild(string n) => Find(n);

        // ---- pose ----
        public virtual Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Quaternion rotation
        {
            get { var q = m_LocalRotation; for (var t = m_Parent; t != null; t = t.m_Parent) q = t.m_LocalRotation * q; return q; }
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 lossyScale
        {
            get { var s = m_LocalScale; for (var t = m_Parent; t != null; t = t.m_Parent) s = Vector3.Scale(s, t.m_LocalScale); return s; }
        }
        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Vector3 TransformPoint(Vector3 p)
        {
            for (var t = this; t != null; t = t.m_Parent) p = t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, p) + t.localPosition;
            return p;
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
            p = Quaternion.Inverse(m_LocalRotation) * (p - localPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        /// <summary>
        /// up and right only have getters in this stub; in Unity both can also be set to rotate the
        /// transform.
        /// </summary>
        public Vector3 up { get => rotation * Vector3.up; }
        public Vector3 right { get => rotation * Vector3.right; }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation; else position += TransformDirection(translation);
        }
        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        internal virtual void CopyFrom(Transform src)
        {
            m_LocalPosition = src.m_LocalPosition; m_LocalRotation = src.m_LocalRotation; m_LocalScale = src.m_LocalScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100, 100), m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector3 anchoredPosition3D
        {
            get => new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z);
            set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; }
        }

        // The rect of the parent (in the parent's space) when the parent is a RectTransform.
        Rect ParentRect => m_Parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
        Vector2 Size
        {
            get
            {
                var pr = ParentRect;
                return new Vector2(m_SizeDelta.x + pr.width * (m_AnchorMax.x - m_AnchorMin.x), m_SizeDelta.y + pr.height * (m_AnchorMax.y - m_AnchorMin.y));
            }
        }
        // The anchor reference point in the parent's space: where the pivot sits when anchoredPosition is zero.
        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
                float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
                return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
            }
        }
        public Rect rect { get { var s = Size; return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y); } }

        public override Vector3 localPosition
        {
            get { var r = AnchorReference; return new Vector3(r.x + m_AnchoredPosition.x, r.y + m_AnchoredPosition.y, m_LocalPosition.z); }
            set { var r = AnchorReference; m_AnchoredPosition = new Vector2(value.x - r.x, value.y - r.y); m_LocalPosition.z = value.z; }
        }

        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                var off = value - offsetMin;
                m_SizeDelta -= off;
                m_AnchoredPosition += Vector2.Scale(off, Vector2.one - m_Pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                var off = value - offsetMax;
                m_SizeDelta += off;
                m_AnchoredPosition += Vector2.Scale(off, m_Pivot);
            }
        }

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r)
            {
                m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_AnchoredPosition = r.m_AnchoredPosition;
                m_SizeDelta = r.m_SizeDelta; m_Pivot = r.m_Pivot;
            }
        }
    }
}
