using UnityEngine;

public class PlatformUtil
{
    public static bool isAndroid()
    {
        bool result = false;
        result = Application.platform == RuntimePlatform.Android ;
        return result;
    }

    public static bool isAndroidOrEditorSimulate()
    {
        bool result = false;
        result = true;
        return result;
    }

    public static bool isWin()
    {
        bool result = false;
        result = Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer;
        return result;
    }

    public static bool isWinEditor()
    {
        bool result = false;
        result = Application.platform == RuntimePlatform.WindowsEditor;
        return result;
    }

    public static bool isIOS()
    {
        bool result = false;
        result = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor;
        return result;
    }

    public static bool isEditor()
    {
        bool result = false;
        result = Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor;
        return result;
    }

    public static bool isIpad()
    {
        bool result = false;
        result = false;
        return result;
    }

    public static bool isiPhoneX()
    {
        return NativeBridgeHelper.IsIPhoneXSeries();
    }

    public static bool isMacOS()
    {
        return Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXDashboardPlayer;
    }

}
