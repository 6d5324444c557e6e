// Stand-in for Canvas, CanvasGroup, CanvasRenderer (UnityEngine) and CanvasScaler, GraphicRaycaster, Mask, RectMask2D (UnityEngine.UI).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool pixelPerfect { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool isRootCanvas { get { var p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent) { var cs = t.GetComponents<Canvas>(); if (cs.Length > 0) root = cs[0]; }
                return root;
            }
        }
        /// <summary>
        /// This does nothing in this stub, whereas Unity's version updates layout and geometry of
        /// every canvas at once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        // Walks the groups from go upwards like Unity does (stopping at ignoreParentGroups).
        internal static bool Allows(GameObject go, Func<CanvasGroup, bool> test)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!test(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            }
            return true;
        }
    }

    // Draws nothing; keeps the colour/alpha the UI sets on it.
    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() => m_Color;
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
        public float GetAlpha() => m_Color.a;
        public void Clear() { }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Nothing here pushes these settings to the Canvas, whereas Unity's CanvasScaler recomputes
    /// the canvas scale factor from them while it is enabled.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] float m_MatchWidthOrHeight;
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] float m_ReferencePixelsPerUnit = 100f;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }

    }

    /// <summary>
    /// This raycaster has no hit testing of its own, whereas Unity's GraphicRaycaster raycasts
    /// against the canvas's graphics.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
    }

    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
        public RectTransform rectTransform => GetComponent<RectTransform>();
        public virtual bool MaskEnabled() => IsActive() && GetComponent<Graphic>() != null;
    }

    public class RectMask2D : UIBehaviour
    {
        public RectTransform rectTransform => GetComponent<RectTransform>();
    }
}
