// Stand-in for the Umeng Unity analytics SDK (Umeng.Analytics, Umeng.GA): each call is only logged.
using UnityEngine;

namespace Umeng
{
    public class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { Debug.Log("[umeng] start appKey=" + appKey + " channel=" + channelId); }
        public static void SetLogEncryptEnabled(bool value) { Debug.Log("[umeng] log encrypt " + value); }
        public static void Event(string eventId, string label) { Debug.Log("[umeng] event " + eventId + " " + label); }
        public static void onPause() { Debug.Log("[umeng] pause"); }
        public static void onResume() { Debug.Log("[umeng] resume"); }
        public static void onKillProcess() { Debug.Log("[umeng] kill process"); }
    }

    public class GA : Analytics
    {
        public static void ProfileSignIn(string userId) { Debug.Log("[umeng] profile sign-in " + userId); }
        public static void ProfileSignOff() { Debug.Log("[umeng] profile sign-off"); }
    }
}
