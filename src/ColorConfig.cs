/*
 * The app's accent colour (selected tabs and labels, enabled buttons, banner dots). GetColor gives
 * it with the given alpha (0..255). Added to an object, it tints that object's Graphic.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorConfig : MonoBehaviour
{
    public static Color GetColor(int alpha = 255)
    {
        Color color = ColorUtils.HexToColor("FF5656");
        color.a = alpha / 255f;
        return color;
    }

    void Awake()
    {
        Graphic graphic = GetComponent<Graphic>();
        if (graphic != null) graphic.color = GetColor();
    }
}
