/*
 * Piano variant: its analytics keys and instrument type are set in Awake, before the base init
 * call.
 */
using UnityEngine;

public class AppLaunchScene_Piano : AppLaunchScene
{
    void Awake()
    {
        umengKey_iOS = "YOUR_UMENG_IOS_APP_KEY_PIANO";
        umengKey_Android = "YOUR_UMENG_ANDROID_APP_KEY_PIANO";
        Singleton<ApplicationData>.Instance.instrumentType = ApplicationData.InstrumentType.Piano;
        init();
    }
}
