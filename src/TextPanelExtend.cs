/*
 * Extension helpers for UI text and JSON. Text size is measured with one shared TextGenerator as
 * if the text were laid out in a 1000×1000 area. LitJson and SimpleJSON lookups and string
 * conversions catch any exception and give an empty string instead.
 */
using LitJson;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public static class TextPanelExtend
{
    // 利用 TextGenerator 类中的 GetPreferredHeight/GetPreferredWidth 函数来获得文字的宽高。
    private static TextGenerator generator = new TextGenerator();

    public static float GetPreferredHeight(this Text text)
    {
        // The preferred height is measured as if the text sat in a 1000×1000 rectangle with the
        // Text's own font, size and wrap settings.
        var setting = text.GetGenerationSettings(new Vector2(1000, 1000));
        return generator.GetPreferredHeight(text.text, setting);
    }

    /// <summary>
    /// A missing key or a non-object throws inside LitJson's indexer. The catch returns a JsonData
    /// holding "".
    /// </summary>
    public static JsonData GetValue(this JsonData jsdata, string key)
    {
        try
        {
            return jsdata[key];
        }
        catch (System.Exception)
        {
            return new JsonData(string.Empty);
        }
    }

    public static JSONNode GetValue(this JSONNode jsdata, string key)
    {
        try
        {
            return jsdata[key];
        }
        catch (System.Exception)
        {
            // The empty string is converted implicitly into a SimpleJSON node.
            return string.Empty;
        }
    }

    public static string ToStr(this JSONString jsdata)
    {
        try
        {
            return jsdata;
        }
        catch (System.Exception)
        {
            return string.Empty;
        }
    }

    public static string ToStr(this JSONArray jsdata)
    {
        try
        {
            return jsdata.ToString();
        }
        catch (System.Exception)
        {
            return string.Empty;
        }
    }

    public static string ToStr(this JSONNode jsdata)
    {
        try
        {
            return jsdata.ToString();
        }
        catch (System.Exception)
        {
            return string.Empty;
        }
    }

    public static string ToStr(this JSONObject jsdata)
    {
        try
        {
            return jsdata;
        }
        catch (System.Exception)
        {
            return string.Empty;
        }
    }

    public static float GetPreferredWidth(this Text text)
    {
        var setting = text.GetGenerationSettings(new Vector2(1000, 1000));
        return generator.GetPreferredWidth(text.text, setting);
    }

    /// <summary>
    /// Loads the font from Resources on every call and sums the glyph advances at the given size.
    /// This ignores the Text's own font and any line breaks. The characters are requested first so
    /// that GetCharacterInfo finds them in the font texture. Otherwise info stays default and adds
    /// 0.
    /// </summary>
    public static float GetPreferredWidthFontSize(this Text text, int fontsize)
    {
        var font = Resources.Load<Font>("Font/PingFang");
        font.RequestCharactersInTexture(text.text, fontsize);
        float width = 0;
        for (var i = 0; i < text.text.Length; i++)
        {
            font.GetCharacterInfo(text.text[i], out var info, fontsize);
            width += info.advance;
        }

        return width;
    }
}
