/*
 * Keeps static screen state. init records the native size and DPI and decides whether the screen
 * ratio counts as full screen, storing a scaled size for that case. The other methods switch
 * Screen.SetResolution between a fixed 1280x720 or 720x1280 design size, the scaled full-screen
 * size and the original size. SetAppropriateResolution also resets every camera's orthographic
 * size to match. init must run before resetRealRatio or resetUIRealRatio, since they read the
 * fields it fills.
 */
using UnityEngine;

public class ScreenResolution
{
    public static int width;
    public static int height;

    public static int originalWidth;
    public static int originalHeight;
    public static float originalDpi;

    /// <summary>
    /// These defaults are overwritten by init with the current screen size, then replaced by scaled
    /// values when a full screen is detected.
    /// </summary>
    public static int allScreenWidth = 1440;
    public static int allScreenHeight = 720;

    public static bool isAllScreen = false; // 是否是全面屏

    public static ScreenOrientation _curOrientation;
    public static void init()
    {
        Debug.Log("ScreenResolution init");

        originalHeight = Screen.height;
        originalWidth = Screen.width;

        allScreenHeight = Screen.height;
        allScreenWidth = Screen.width;

        // On Android the DPI comes from the native bridge, on iPhone X series it is a fixed value,
        // and elsewhere it is Screen.dpi.
        if (PlatformUtil.isAndroid())
        {
            originalDpi = NativeBridgeHelper.Instance.GetDPI();
        }
        else if(PlatformUtil.isiPhoneX())
        {
            originalDpi = 460;
        }
        else
        {
            originalDpi = Screen.dpi;
        }

        // 安卓是否为全面屏
        if (PlatformUtil.isAndroid())
        {
            // 16:9 还是别的比例? （以16:9为标准）
            float rateFactor = originalWidth * 1.0f / originalHeight;
            // Any Android ratio not exactly equal to 16:9 counts as full screen; height is
            // normalized to 720 and width scaled, so 2160x1080 gives ratio 2.0 and a stored
            // 1440x720.
            float rate = 16.0f / 9.0f;
            if (rateFactor != rate)
            {
                isAllScreen = true;
                allScreenHeight = 720;
                allScreenWidth = (int)(720 * rateFactor);
            }
        }

        // 苹果是否为全面屏
        if (PlatformUtil.isIOS())
        {
            // 16:9 还是别的比例? （以16:9为标准）
            float rateFactor = originalWidth * 1.0f / originalHeight;
            // On iOS only ratios above this threshold count, with height normalized to 750; for
            // example, a ratio of 2.0 stores 1500x750.
            float rate = 1.7786666f;
            if (rateFactor > rate)
            {
                isAllScreen = true;
                allScreenHeight = 750;
                allScreenWidth = (int)(750 * rateFactor);
            }

        }
    }

    /// <summary>
    /// Applies the sleep policy first, then the design resolution.
    /// </summary>
    public static void SetAppropriateResolution(bool bNeverSleep)
    {
        if (bNeverSleep)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
        SetAppropriateResolution();
    }

    public static void setOrientation(ScreenOrientation orientation, bool needSetResolution = true)
    {
        _curOrientation = orientation;
        // Portrait is applied directly. For landscape, the requested orientation is forced only if
        // the screen is not already landscape, then auto-rotation is enabled and limited to the
        // two landscape sides.
        if (orientation == ScreenOrientation.Portrait)
        {
            // 竖屏特殊处理
            Screen.orientation = orientation;
        }
        else
        {
            if (Screen.orientation != ScreenOrientation.LandscapeLeft 
                && Screen.orientation != ScreenOrientation.LandscapeRight 
                && Screen.orientation != ScreenOrientation.Landscape)
            {
                Screen.orientation = orientation;
            }
            //横竖屏自由切换
            Screen.orientation = ScreenOrientation.AutoRotation;

            //横向做这样的处理
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;

        }

        if (needSetResolution)
        {
            SetAppropriateResolution();
        }

        // Called on every orientation change, whatever the platform or argument.
        NativeBridgeHelper.ActiveWindow_IOS();



    }

    public static void SetAppropriateResolution()
    {

        // Only Portrait gets 720x1280; every other orientation value, including AutoRotation, gets
        // 1280x720.
        width = Screen.orientation == ScreenOrientation.Portrait ? 720 : 1280;
        height = Screen.orientation == ScreenOrientation.Portrait ? 1280 : 720;


        // Returns early when the current resolution already matches, so cameras are only resized
        // when the resolution actually changes.
        if (Screen.currentResolution.width == width && Screen.currentResolution.height == height)
        {
            return;
        }

        Debug.Log("SetAppropriateResolution " + width + "x" + height);

        Screen.SetResolution(width, height, true);

        SetCameraOrthographicSize();
    }

    /// <summary>
    /// Acts only on Android full screens, and unlike SetAppropriateResolution it does not resize
    /// cameras.
    /// </summary>
    public static void resetDesignRatio()
    {
        if (PlatformUtil.isAndroid() && isAllScreen)
        {
            width = 1280;
            height = 720; 
            if (Screen.orientation == ScreenOrientation.Portrait)
            {

                width = 720;
                height = 1280;
            }
            Debug.Log("resetDesignRatio________"+width+ "____"+ height);
            Screen.SetResolution(width, height, true);
        }
       
    }

    public static void resetRealRatio()
    {
        if (PlatformUtil.isAndroid() && isAllScreen)
        {

            width = allScreenWidth;
            height = allScreenHeight;
            if (Screen.orientation == ScreenOrientation.Portrait)
            {
                // The stored full-screen values are landscape-shaped, so portrait swaps them.
                width = allScreenHeight;
                height = allScreenWidth;
            }
            Debug.Log("设置真实分辨率11----width ="+width+ "---height = "+ height);
            Screen.SetResolution(width, height, true);
        } else if (PlatformUtil.isEditor()) {
            width = allScreenWidth;
            height = allScreenHeight;
        }
    }

    public static void resetUIRealRatio()
    {
        Screen.SetResolution(originalWidth, originalHeight, true);
    }

    public static void SetCameraOrthographicSize()
    {
        // Half the design height in units of 100 pixels; for example, height 720 gives 3.6.
        float orthographicSize = height / 2f / 100f;

        Camera.main.orthographicSize = orthographicSize;

        Camera[] cameras = Camera.allCameras;
        foreach (Camera camera in cameras)
        {
            camera.orthographicSize = orthographicSize;
        }
    }

    /// <summary>
    /// Matches exactly two model strings; init uses PlatformUtil.isiPhoneX instead.
    /// </summary>
    public static bool isiPhoneX()
    {
        if (SystemInfo.deviceModel == "iPhone10,3" || SystemInfo.deviceModel == "iPhone10,6")
        {
            return true;
        }
        return false;
    }
}
