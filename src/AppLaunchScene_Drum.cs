/*
 * Drum variant: sets its analytics keys and instrument type in Awake, before the shared init.
 */
using UnityEngine;

public class AppLaunchScene_Drum : AppLaunchScene
{
    void Awake()
    {
        umengKey_iOS = "YOUR_UMENG_IOS_APP_KEY_DRUM";
        umengKey_Android = "YOUR_UMENG_ANDROID_APP_KEY_DRUM";
        Singleton<ApplicationData>.Instance.instrumentType = ApplicationData.InstrumentType.Drum;

        init();
    }
}
