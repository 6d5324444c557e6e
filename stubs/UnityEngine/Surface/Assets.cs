// Stand-in for UnityEngine's asset types: Texture, Texture2D, RenderTexture, Sprite, Material, Shader, Mesh.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    // Pixels are kept (RGBA); images are not decoded: LoadImage reads only the PNG/JPEG size.
    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { m_Width = width; m_Height = height; format = textureFormat; }


        Color32[] Pixels()
        {
            int n = Math.Max(0, m_Width) * Math.Max(0, m_Height);
            if (m_Pixels == null || m_Pixels.Length != n)
            {
                m_Pixels = new Color32[n];
                var blank = format == TextureFormat.RGB24 ? new Color32(0, 0, 0, 255) : new Color32(205, 205, 205, 255);
                for (int i = 0; i < n; i++) m_Pixels[i] = blank;
            }
            return m_Pixels;
        }

        public bool Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = null; return true; }
        /// <summary>
        /// Apply and its overloads do nothing, since pixels only live in the array; Unity uploads
        /// the changed pixels to the GPU here.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public Color GetPixel(int x, int y)
        {
            var p = Pixels(); if (p.Length == 0) return Color.clear;
            // Out-of-range coordinates are always clamped to the edge, whatever wrapMode says;
            // Unity clamps or repeats depending on the texture's wrap mode.
            x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
            return p[y * m_Width + x];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            Pixels()[y * m_Width + x] = color;
        }
        public Color[] GetPixels() { var p = Pixels(); var r = new Color[p.Length]; for (int i = 0; i < p.Length; i++) r[i] = p[i]; return r; }
        public Color32[] GetPixels32() => (Color32[])Pixels().Clone();
        public void SetPixels(Color[] colors) { var p = Pixels(); for (int i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i]; }
        public void SetPixels32(Color32[] colors) { var p = Pixels(); Array.Copy(colors, p, Math.Min(p.Length, colors.Length)); }

        // Reads from RenderTexture.active or the screen. Nothing is drawn in the stand-in, so it reads black.
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var black = new Color32(0, 0, 0, 255);
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, black);
        }

        // The size from a PNG (IHDR) or JPEG (SOFn) header. Unknown data: false, and the texture becomes 8x8.
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (ImageSize(data, out int w, out int h)) { m_Width = w; m_Height = h; m_Pixels = null; format = TextureFormat.RGBA32; return true; }
            m_Width = 8; m_Height = 8; m_Pixels = null;
            return false;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte m = d[i + 1];
                    if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { i += m == 0xFF ? 1 : 2; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        // A real PNG of the pixels (RGB for RGB24, RGBA otherwise).
        public byte[] EncodeToPNG()
        {
            var p = Pixels();
            bool rgb = format == TextureFormat.RGB24 || format == TextureFormat.RGB565;
            int bpp = rgb ? 3 : 4, w = Math.Max(1, m_Width), h = Math.Max(1, m_Height);
            var raw = new byte[(w * bpp + 1) * h];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)   // PNG rows run top-down; texture rows bottom-up
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    var c = y * m_Width + x < p.Length ? p[y * m_Width + x] : new Color32(0, 0, 0, 255);
                    raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b;
                    if (!rgb) raw[o++] = c.a;
                }
            }
            var ms = new MemoryStream();
            ms.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            Be(ihdr, 0, w); Be(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = (byte)(rgb ? 2 : 6);
            Chunk(ms, "IHDR", ihdr);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw, 0, raw.Length);
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }
        /// <summary>
        /// Both JPG encoders return the same PNG bytes as EncodeToPNG and ignore the quality
        /// argument, unlike Unity, which returns JPEG data.
        /// </summary>
        public byte[] EncodeToJPG() => EncodeToPNG();
        public byte[] EncodeToJPG(int quality) => EncodeToPNG();

        static void Be(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static uint[] s_Crc;
        static uint Crc(byte[] type, byte[] data)
        {
            if (s_Crc == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                s_Crc = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (var b in type) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            foreach (var b in data) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; Be(len, 0, data.Length); s.Write(len, 0, 4);
            var t = Encoding.ASCII.GetBytes(type); s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            var crc = new byte[4]; Be(crc, 0, (int)Crc(t, data)); s.Write(crc, 0, 4);
        }
        internal override Object CloneAsset() { var c = (Texture2D)MemberwiseClone(); c.m_Pixels = (Color32[])m_Pixels?.Clone(); return c; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { m_Width = width; m_Height = height; this.depth = depth; this.format = format; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        /// <summary>
        /// Create, Release and IsCreated have fixed results and allocate nothing; in Unity,
        /// IsCreated is false until the texture is actually created on the GPU.
        /// </summary>
        public bool Create() => true;
        public void Release() { }
        public bool IsCreated() => true;
        /// <summary>
        /// Each call allocates a new RenderTexture and ReleaseTemporary discards nothing, unlike
        /// Unity, which reuses temporary render textures from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        // In pixels from the rect's bottom-left corner.
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) return null;
            if (rect.xMax > texture.width + 0.001f || rect.yMax > texture.height + 0.001f || rect.x < 0 || rect.y < 0)
                throw new ArgumentException("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit > 0 ? pixelsPerUnit : 100f, border = border, name = texture.name };
        }
    }

    public sealed class Shader : Object
    {
        Shader() { }
        /// <summary>
        /// Any name gives a new Shader with that name, unlike Unity, which returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        /// <summary>
        /// isSupported is always true and renderQueue is fixed at 2000, whereas in Unity both
        /// depend on the shader.
        /// </summary>
        public bool isSupported => true;
        public int renderQueue => 2000;
    }

    // Keeps the values set on it, by property name.
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        internal Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value; renderQueue = source.renderQueue; }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        T Get<T>(string n, T def) => m_Props.TryGetValue(n, out var v) && v is T t ? t : def;
        /// <summary>
        /// Every property name counts as present here; Unity returns false for properties the
        /// material's shader does not declare.
        /// </summary>
        public bool HasProperty(string name) => true;
        public void SetColor(string name, Color value) => m_Props[name] = value;
        public Color GetColor(string name) => Get(name, name == "_Color" ? Color.white : Color.clear);
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetFloat(string name, float value) => m_Props[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetInt(string name, int value) => m_Props[name] = (float)value;
        public int GetInt(string name) => (int)Get(name, 0f);
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        internal override Object CloneAsset() => new Material(this);
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        public Mesh() { }
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value ?? new Vector3[0]; } }
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        Color[] m_Colors = new Color[0];
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value ?? new Color[0]; } }
        public Color32[] colors32
        {
            get { var r = new Color32[m_Colors.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_Colors[i]; return r; }
            set { m_Colors = new Color[value?.Length ?? 0]; for (int i = 0; i < m_Colors.Length; i++) m_Colors[i] = value[i]; }
        }
        /// <summary>
        /// The setter accepts any indices without checking them against vertexCount; Unity rejects
        /// triangles that reference vertices out of range.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get; set; }
        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout) { m_Vertices = new Vector3[0]; m_Colors = new Color[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>
        /// Every normal is set to Vector3.back whatever the triangles are, unlike Unity, which
        /// computes normals from the mesh's faces.
        /// </summary>
        public void RecalculateNormals() { var n = new Vector3[m_Vertices.Length]; for (int i = 0; i < n.Length; i++) n[i] = Vector3.back; normals = n; }
        internal override Object CloneAsset()
        {
            var m = new Mesh { m_Vertices = (Vector3[])m_Vertices.Clone(), m_Colors = (Color[])m_Colors.Clone(), normals = (Vector3[])normals.Clone(), uv = (Vector2[])uv.Clone(), triangles = (int[])triangles.Clone(), bounds = bounds };
            m.name = name;
            return m;
        }
    }
}
