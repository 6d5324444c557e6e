// Stand-in for UnityEngine's scene components that draw or sound: Camera, renderers, MeshFilter, TextMesh, AudioListener,
// ParticleSystem; and RenderSettings, Gizmos, RectTransformUtility. Nothing is drawn; values read back as set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Math.Max(1, Screen.width);
        public int pixelHeight => targetTexture != null ? targetTexture.height : Math.Max(1, Screen.height);
        float m_Aspect = -1;
        public float aspect { get { return m_Aspect > 0 ? m_Aspect : (float)pixelWidth / pixelHeight; } set { m_Aspect = value; } }

        // The enabled camera tagged MainCamera on an active object.
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera"));
        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        // Draws nothing (the target texture stays as it is).
        public void Render() { }

        Vector3 ToView(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 FromView(Vector3 view) => transform.rotation * view + transform.position;
        float HalfHeightAt(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var v = ToView(position);
            float hh = HalfHeightAt(v.z);
            if (hh == 0) return new Vector3(0.5f, 0.5f, v.z);
            return new Vector3(0.5f + v.x / (2 * hh * aspect), 0.5f + v.y / (2 * hh), v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float hh = HalfHeightAt(p.z);
            return FromView(new Vector3((p.x - 0.5f) * 2 * hh * aspect, (p.y - 0.5f) * 2 * hh, p.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { var v = WorldToViewportPoint(position); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = { new Material(Shader.Find("Standard")) };
        [NonSerialized] bool m_Instanced;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// True here whenever the renderer is enabled and its object is active, while in Unity it
        /// is true only when some camera sees the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// A zero-size box at the transform's position here, while Unity gives world-space bounds
        /// that enclose the rendered geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; m_Instanced = false; } }
        // Like Unity: the first access makes this renderer's own copies of its materials.
        public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; m_Instanced = true; } }
        public Material[] materials { get { Instance(); return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; m_Instanced = true; } }
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        /// <summary>
        /// A new MeshFilter starts with an empty Mesh here, while Unity's starts with no mesh, so
        /// sharedMesh is not null here until it is set to null.
        /// </summary>
        [SerializeField] Mesh m_Mesh = new Mesh();
        [NonSerialized] bool m_Instanced;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Instanced = false; } }
        public Mesh mesh
        {
            get { if (!m_Instanced && m_Mesh != null) { m_Mesh = (Mesh)Object.Instantiate(m_Mesh); m_Instanced = true; } return m_Mesh; }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public bool richText { get; set; } = true;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    // Emits nothing; keeps its play state.
    public sealed class ParticleSystem : Component
    {
        bool m_Playing, m_Paused;
        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public bool isStopped => !m_Playing;
        public float time { get; set; }
        public void Play() => Play(true);
        public void Play(bool withChildren) { m_Playing = true; m_Paused = false; if (withChildren) foreach (var c in Children()) c.Play(false); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { m_Playing = false; m_Paused = false; time = 0; if (withChildren) foreach (var c in Children()) c.Stop(false); }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { if (m_Playing) m_Paused = true; if (withChildren) foreach (var c in Children()) c.Pause(false); }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { }
        IEnumerable<ParticleSystem> Children() => gameObject.GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Material skybox { get; set; }
    }

    // Editor-only drawing: nothing to do.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class RectTransformUtility
    {
        // Overlay canvases (cam == null): a screen point is a world point on the rect's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            if (cam == null) { worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z); return true; }
            // a rect facing the camera: the point at the rect's distance along the view direction
            float depth = Vector3.Dot(rect.position - cam.transform.position, cam.transform.forward);
            if (depth <= 0) return false;
            worldPoint = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        /// <summary>
        /// Both return their input unchanged here, while Unity snaps the point or rect to the pixel
        /// grid when the canvas is pixel perfect.
        /// </summary>
        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas) => point;
        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) => rectTransform.rect;
    }
}
