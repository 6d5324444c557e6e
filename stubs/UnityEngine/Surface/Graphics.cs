// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image, BaseMeshEffect, VertexHelper and UIVertex.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }
    public interface IMaskable { void RecalculateMasking(); }

    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;
        public static Material defaultGraphicMaterial => s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")));

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [NonSerialized] RectTransform m_RectTransform;
        [NonSerialized] protected bool m_VerticesDirty, m_MaterialDirty, m_LayoutDirty;

        public virtual Color color { get { return m_Color; } set { if (!m_Color.Equals(value)) { m_Color = value; SetVerticesDirty(); } } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform => m_RectTransform != null ? m_RectTransform : (m_RectTransform = GetComponent<RectTransform>());
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
        /// <summary>
        /// This stub always gives -1. Unity returns the CanvasRenderer's absolute depth, which is
        /// -1 only while the graphic has not been drawn.
        /// </summary>
        public int depth => -1;
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; SetMaterialDirty(); } }
        public virtual Material materialForRendering => material;
        public virtual Texture mainTexture => null;

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { m_LayoutDirty = true; }
        public virtual void SetVerticesDirty() { m_VerticesDirty = true; }
        /// <summary>
        /// These dirty setters only raise flags in this stub. Unity also registers the graphic with
        /// the canvas update registry and invokes the registered dirty callbacks.
        /// </summary>
        public virtual void SetMaterialDirty() { m_MaterialDirty = true; }

        // Builds the mesh as the canvas would before drawing: OnPopulateMesh, then the mesh modifiers on the object.
        public virtual void Rebuild(CanvasUpdate update)
        {
            // This stub rebuilds the mesh on every PreRender pass, whatever the dirty flags say,
            // and leaves it in workerMesh. Unity updates geometry and material only when they are
            // dirty and hands the result to the CanvasRenderer.
            if (update != CanvasUpdate.PreRender) return;
            using (var vh = new VertexHelper())
            {
                OnPopulateMesh(vh);
                foreach (var m in GetComponents<IMeshModifier>()) m.ModifyMesh(vh);
                vh.FillMesh(workerMesh);
            }
            m_VerticesDirty = m_MaterialDirty = m_LayoutDirty = false;
        }
        [NonSerialized] Mesh m_WorkerMesh;
        protected Mesh workerMesh => m_WorkerMesh ?? (m_WorkerMesh = new Mesh());

        // A quad covering the rect, in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
        protected override void OnDisable() { base.OnDisable(); }

        public virtual void SetNativeSize() { }
        /// <summary>
        /// Any active and enabled graphic counts as hit in this stub. Unity also consults the
        /// ICanvasRaycastFilter components on the object and its parents.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;
        /// <summary>
        /// The rect is never pixel-adjusted in this stub. Unity snaps it to pixels on a
        /// pixel-perfect canvas that is not in world space.
        /// </summary>
        public Rect GetPixelAdjustedRect() => rectTransform != null ? rectTransform.rect : new Rect();
        /// <summary>
        /// Both cross-fades apply their target at once and ignore the duration. CrossFadeColor also
        /// ignores useAlpha, while Unity tweens over the duration and keeps the current alpha when
        /// useAlpha is false.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { var cr = canvasRenderer; if (cr != null) cr.SetColor(targetColor); }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var cr = canvasRenderer; if (cr != null) cr.SetAlpha(alpha); }
    }

    public abstract class MaskableGraphic : Graphic, IMaskable
    {
        [SerializeField] bool m_Maskable = true;
        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
        public virtual void RecalculateMasking() { }
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        /// <summary>
        /// Image does not override OnPopulateMesh, so type, the fill settings and preserveAspect
        /// only store values and the mesh stays a plain quad. Unity's Image builds sliced, tiled
        /// and filled meshes from them.
        /// </summary>
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] bool m_FillCenter = true;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_FillClockwise = true;
        [SerializeField] int m_FillOrigin;

        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite != value) { m_Sprite = value; SetAllDirty(); } } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; } set { m_OverrideSprite = value; SetAllDirty(); } }
        public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; SetVerticesDirty(); } }
        public bool fillCenter { get { return m_FillCenter; } set { m_FillCenter = value; SetVerticesDirty(); } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; SetVerticesDirty(); } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; SetVerticesDirty(); } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; SetVerticesDirty(); } }
        public float pixelsPerUnit
        {
            get
            {
                float spritePpu = overrideSprite != null ? overrideSprite.pixelsPerUnit : 100f;
                var c = canvas; float refPpu = c != null ? c.referencePixelsPerUnit : 100f;
                return spritePpu / refPpu;
            }
        }
        /// <summary>
        /// Without a sprite this gives null, whereas Unity gives the material's main texture or a
        /// white texture.
        /// </summary>
        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;

        // The sprite's pixel size (in canvas units) becomes the rect size.
        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s == null) return;
            float w = s.rect.width / pixelsPerUnit, h = s.rect.height / pixelsPerUnit;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(w, h);
            SetAllDirty();
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth => overrideSprite != null ? overrideSprite.rect.width / pixelsPerUnit : 0;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => overrideSprite != null ? overrideSprite.rect.height / pixelsPerUnit : 0;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
    }

    [ExecuteInEditMode]
    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        [NonSerialized] Graphic m_Graphic;
        protected Graphic graphic => m_Graphic != null ? m_Graphic : (m_Graphic = GetComponent<Graphic>());
        protected override void OnEnable() { base.OnEnable(); if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); base.OnDisable(); }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0, uv1, uv2, uv3;
        public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, normal = Vector3.back, tangent = new Vector4(1, 0, 0, -1), color = new Color32(255, 255, 255, 255) };
    }

    // Vertices and triangle indices of a UI mesh under construction.
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public VertexHelper() { }
        public void Dispose() { Clear(); }
        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public int currentVertCount => m_Verts.Count;
        public int currentIndexCount => m_Indices.Count;
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }
        public void AddVert(UIVertex v) { m_Verts.Add(v); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector3 normal, Vector4 tangent)
        {
            m_Verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, uv1 = uv1, normal = normal, tangent = tangent });
        }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => AddVert(position, color, uv0, Vector2.zero, Vector3.back, new Vector4(1, 0, 0, -1));
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = currentVertCount;
            for (int i = 0; i < 4; i++) AddVert(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            if (verts != null) m_Verts.AddRange(verts);
            if (indices != null) m_Indices.AddRange(indices);
        }
        // Three vertices per triangle.
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int start = currentVertCount;
            m_Verts.AddRange(verts);
            for (int i = 0; i + 2 < verts.Count; i += 3) AddTriangle(start + i, start + i + 1, start + i + 2);
        }
        // One entry per triangle corner.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null) return;
            stream.Clear();
            foreach (int i in m_Indices) stream.Add(m_Verts[i]);
        }
        public void FillMesh(Mesh mesh)
        {
            if (mesh == null) return;
            // Only positions, colours, uv0 and triangles reach the mesh in this stub. Unity's
            // FillMesh also writes uv1 to uv3, normals and tangents.
            mesh.Clear();
            var pos = new Vector3[m_Verts.Count]; var col = new Color32[m_Verts.Count]; var uv = new Vector2[m_Verts.Count];
            for (int i = 0; i < m_Verts.Count; i++) { pos[i] = m_Verts[i].position; col[i] = m_Verts[i].color; uv[i] = m_Verts[i].uv0; }
            mesh.vertices = pos; mesh.colors32 = col; mesh.uv = uv;
            mesh.triangles = m_Indices.ToArray();
        }
    }
}
