// Stand-in for UnityEngine.UI.Text, UnityEngine.Font, TextGenerator and text settings (text measured plainly, no glyphs).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance { get; set; }
        public int glyphWidth { get; set; }
        public int glyphHeight { get; set; }
    }

    // The plain text metrics of the stand-in: a CJK/full-width character is one em wide, others 0.55 em;
    // a line is 1.2 em high (times lineSpacing).
    internal static class TextMetrics
    {
        public const float LineHeightEm = 1.2f;
        public static bool IsWide(char c) => c >= 0x2E80 && c <= 0x9FFF || c >= 0xAC00 && c <= 0xD7AF || c >= 0xF900 && c <= 0xFAFF || c >= 0xFE30 && c <= 0xFE4F || c >= 0xFF00 && c <= 0xFF60 || c >= 0xFFE0 && c <= 0xFFE6;
        public static float Advance(char c, float size) => c == '\n' || c == '\r' ? 0f : (IsWide(c) ? 1f : 0.55f) * size;
        static readonly Regex Tags = new Regex(@"</?(b|i|color|size|material|quad)(=[^>]*)?>", RegexOptions.Compiled);
        public static string Strip(string s, bool rich) => rich && s.IndexOf('<') >= 0 ? Tags.Replace(s, "") : s;
    }

    public class Font : Object
    {
        readonly Dictionary<int, HashSet<char>> m_Requested = new Dictionary<int, HashSet<char>>();
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        /// <summary>
        /// Always true in this stub. Unity gives true only for a font imported as dynamic and false
        /// for one with a fixed glyph set.
        /// </summary>
        public bool dynamic => true;
        public int fontSize { get; set; } = 16;
        /// <summary>
        /// This ascent equals fontSize, and lineHeight below is fontSize times 1.2. Unity reads
        /// both from the font's own metrics, so real fonts rarely give these values.
        /// </summary>
        public int ascent => fontSize;
        public int lineHeight => Mathf.RoundToInt(fontSize * TextMetrics.LineHeightEm);

        /// <summary>
        /// Every character counts as present in this stub, unlike Unity, which answers from the
        /// glyphs the font actually contains.
        /// </summary>
        public bool HasCharacter(char c) => true;

        public void RequestCharactersInTexture(string characters) => RequestCharactersInTexture(characters, 0, FontStyle.Normal);
        public void RequestCharactersInTexture(string characters, int size) => RequestCharactersInTexture(characters, size, FontStyle.Normal);
        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
            if (characters == null) return;
            if (size == 0) size = fontSize;
            if (!m_Requested.TryGetValue(size, out var set)) m_Requested[size] = set = new HashSet<char>();
            foreach (char c in characters) set.Add(c);
        }

        // Like Unity: only characters requested at this size are found.
        public bool GetCharacterInfo(char ch, out CharacterInfo info) => GetCharacterInfo(ch, out info, 0, FontStyle.Normal);
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) => GetCharacterInfo(ch, out info, size, FontStyle.Normal);
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            info = default(CharacterInfo);
            if (size == 0) size = fontSize;
            if (!m_Requested.TryGetValue(size, out var set) || !set.Contains(ch)) return false;
            int adv = Mathf.RoundToInt(TextMetrics.Advance(ch, size));
            info = new CharacterInfo { index = ch, size = size, style = style, advance = adv, glyphWidth = adv, glyphHeight = size };
            return true;
        }
        internal override Object CloneAsset() => new Font(name) { fontSize = fontSize, material = material };
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public bool generateOutOfBounds;
    }


    // Lays text out in lines by the plain metrics and gives the size (no glyphs).
    public sealed class TextGenerator
    {
        public TextGenerator() { }
        public TextGenerator(int initialCapacity) { }

        public Rect rectExtents { get; private set; }
        public int lineCount { get; private set; }
        public int characterCountVisible { get; private set; }
        public int fontSizeUsedForBestFit { get; private set; }
        public void Invalidate() { lineCount = 0; rectExtents = new Rect(); }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            settings.horizontalOverflow = HorizontalWrapMode.Overflow;
            settings.verticalOverflow = VerticalWrapMode.Overflow;
            settings.updateBounds = true;
            Populate(str, settings);
            return rectExtents.width;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            settings.verticalOverflow = VerticalWrapMode.Overflow;
            settings.updateBounds = true;
            Populate(str, settings);
            return rectExtents.height;
        }


        public bool Populate(string str, TextGenerationSettings settings)
        {
            Invalidate();
            float scale = settings.scaleFactor > 0 ? settings.scaleFactor : 1f;
            int fontSize = settings.fontSize > 0 ? settings.fontSize : (settings.font != null ? settings.font.fontSize : 14);
            // Best fit is ignored here: the stub reports the plain font size and lays text out at
            // it. Unity, with resizeTextForBestFit set, picks a size between resizeTextMinSize and
            // resizeTextMaxSize that fits the extents.
            fontSizeUsedForBestFit = fontSize;
            float size = fontSize * scale;
            float spacing = settings.lineSpacing != 0 ? settings.lineSpacing : 1f;
            float lineH = size * TextMetrics.LineHeightEm * spacing;
            string text = TextMetrics.Strip(str ?? "", settings.richText);
            bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap && settings.generationExtents.x > 0;
            float maxW = settings.generationExtents.x * scale;

            var lineStarts = new List<int> { 0 };
            var lineWidths = new List<float>();
            float x = 0, widest = 0; int lastSpace = -1; float widthAtSpace = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\n') { lineWidths.Add(x); widest = Math.Max(widest, x); x = 0; lastSpace = -1; lineStarts.Add(i + 1); continue; }
                float a = TextMetrics.Advance(c, size);
                if (wrap && x + a > maxW && x > 0)
                {
                    if (lastSpace >= 0 && !TextMetrics.IsWide(c) && c != ' ')
                    {   // break after the last space
                        lineWidths.Add(widthAtSpace); widest = Math.Max(widest, widthAtSpace);
                        lineStarts.Add(lastSpace + 1);
                        x = 0; for (int k = lastSpace + 1; k < i; k++) x += TextMetrics.Advance(text[k], size);
                    }
                    else { lineWidths.Add(x); widest = Math.Max(widest, x); x = 0; lineStarts.Add(i); }
                    lastSpace = -1;
                }
                if (c == ' ') { lastSpace = i; widthAtSpace = x; }
                x += a;
            }
            lineWidths.Add(x); widest = Math.Max(widest, x);
            lineCount = lineStarts.Count;
            float height = text.Length == 0 ? 0 : lineStarts.Count * lineH;
            int visible = text.Length;
            if (settings.verticalOverflow == VerticalWrapMode.Truncate && settings.generationExtents.y > 0 && height > settings.generationExtents.y * scale)
            {
                int fit = Math.Max(0, (int)(settings.generationExtents.y * scale / lineH));
                visible = fit < lineStarts.Count ? lineStarts[fit] : text.Length;
                height = fit * lineH;
            }
            characterCountVisible = visible;
            // The box always starts at x 0 and runs from -height up to 0. Alignment, pivot and
            // alignByGeometry are not applied, while Unity places the extents by anchor and pivot
            // inside generationExtents. For example, 3 lines of 14 px text at scale 1 give a
            // height of 3 × 16.8 = 50.4.
            rectExtents = new Rect(0, -height, widest, height);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] Font m_Font;
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] bool m_RichText = true;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_AlignByGeometry;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        [SerializeField] bool m_BestFit;
        [SerializeField] int m_MinSize = 10, m_MaxSize = 40;
        [NonSerialized] TextGenerator m_TextCache, m_TextCacheForLayout;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (string.IsNullOrEmpty(value)) { if (string.IsNullOrEmpty(m_Text)) return; m_Text = ""; SetVerticesDirty(); }
                else if (m_Text != value) { m_Text = value; SetVerticesDirty(); SetLayoutDirty(); }
            }
        }
        public Font font { get { return m_Font; } set { if (m_Font != value) { m_Font = value; SetAllDirty(); } } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetAllDirty(); } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; SetAllDirty(); } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; SetAllDirty(); } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; SetAllDirty(); } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; SetAllDirty(); } }
        public bool alignByGeometry { get { return m_AlignByGeometry; } set { m_AlignByGeometry = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; SetAllDirty(); } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; SetAllDirty(); } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; SetAllDirty(); } }
        public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }
        public TextGenerator cachedTextGenerator => m_TextCache ?? (m_TextCache = new TextGenerator());
        public TextGenerator cachedTextGeneratorForLayout => m_TextCacheForLayout ?? (m_TextCacheForLayout = new TextGenerator());
        /// <summary>
        /// Null in this stub. Unity returns the texture of the font's material, which holds the
        /// rendered glyphs.
        /// </summary>
        public override Texture mainTexture => null;
        public float pixelsPerUnit { get { var c = canvas; return c != null && c.scaleFactor > 0 ? c.scaleFactor : 1f; } }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            var rt = rectTransform;
            return new TextGenerationSettings
            {
                generationExtents = extents,
                font = m_Font,
                fontSize = m_FontSize,
                resizeTextMinSize = m_MinSize,
                resizeTextMaxSize = m_MaxSize,
                resizeTextForBestFit = m_BestFit,
                textAnchor = m_Alignment,
                alignByGeometry = m_AlignByGeometry,
                scaleFactor = pixelsPerUnit,
                color = color,
                pivot = rt != null ? rt.pivot : new Vector2(0.5f, 0.5f),
                richText = m_RichText,
                lineSpacing = m_LineSpacing,
                fontStyle = m_FontStyle,
                updateBounds = false,
                horizontalOverflow = m_HorizontalOverflow,
                verticalOverflow = m_VerticalOverflow,
                generateOutOfBounds = true,
            };
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth => cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight
        {
            get
            {
                var rt = rectTransform;
                var settings = GetGenerationSettings(new Vector2(rt != null ? rt.rect.size.x : 0f, 0f));
                return cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, settings) / pixelsPerUnit;
            }
        }
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
    }
}
