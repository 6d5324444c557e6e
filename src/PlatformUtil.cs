/*
 * Static platform checks built on Application.platform, plus one that asks the native bridge about
 * iPhone X series devices.
 */
using UnityEngine;

public class PlatformUtil
{
    public static bool isAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static bool isAndroidOrEditorSimulate()
    {
        return true;
    }

    public static bool isWin()
    {
        return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer;
    }

    public static bool isWinEditor()
    {
        return Application.platform == RuntimePlatform.WindowsEditor;
    }

    public static bool isIOS()
    {
        // The macOS editor also counts as iOS, so editor runs on a Mac take iOS branches such as
        // the one in ScreenResolution.init.
        return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor;
    }

    public static bool isEditor()
    {
        // Only the Windows and macOS editors count here.
        return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor;
    }

    public static bool isIpad()
    {
        return false;
    }

    public static bool isiPhoneX()
    {
        // Delegates to the native bridge; ScreenResolution has its own isiPhoneX that matches
        // device model strings instead.
        return NativeBridgeHelper.IsIPhoneXSeries();
    }

    public static bool isMacOS()
    {
        return Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXDashboardPlayer;
    }

}
