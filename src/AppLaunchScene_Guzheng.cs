/*
 * Guzheng variant: assigns its analytics keys and instrument type in Awake, before the shared init
 * reads them.
 */
using UnityEngine;

public class AppLaunchScene_Guzheng : AppLaunchScene
{
    void Awake()
    {
        umengKey_iOS = "YOUR_UMENG_IOS_APP_KEY_GUZHENG";
        umengKey_Android = "YOUR_UMENG_ANDROID_APP_KEY_GUZHENG";
        Singleton<ApplicationData>.Instance.instrumentType = ApplicationData.InstrumentType.Guzheng;

        init();
    }
}
