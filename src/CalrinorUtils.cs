/*
 * App-wide enums and small structs: UI panel names, per-track display settings, game, play and log
 * modes, tuner presets, sharing platform ids and app event types.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// Panel names are numbered by position, so inserting or reordering a panel changes the value of
/// every later name.
/// </summary>
public enum UIName {
    ToastPanel,
    DialogPanel,
    MusicLibraryListPanel,
    MusicLibrarySearchPanel,
    PayPanel,
    SettingPanel,
    MessageCenterPanel,
    FeedbackPanel,
    EditPanel,
    CouponPanel,
    SigninPanel,
    MinePanel,
    CollectionsDetailPanel,
    CollectPanel,
    ProductionPanel,
    PrivilegePanel,
    GameSharePanel,
    AudioDelayTestPanel,
    PayModalPanel,
}

public struct TrackSettings
{
    public int instrument;//"音色"
    public string instrumentName;
    public string trackName;//"音轨名"
    public bool isPlay;//"演奏"
    public bool isShow;//"显示"
}

public enum GameMode {
    Play = 0,
    Listen,
    Study
}
public enum LogTrackerType {
    Default = 0,
    DownloadError = 1,       // 下载回放课程报错
    PayError = 2,      // 支付课程报错
    NetworkError = 3, // 网络报错
    LoginError = 4 // 登陆报错
}

public enum PlayMode {
    VirtualKeyboard = 0,
    OTGKeyboard,
    AudioProcess,
}
/// <summary>
/// One tuner preset with a name and three separate arrays: keys, int values and frequencies.
/// TunerData wraps it with a type, a string count and a voice list.
/// </summary>
public struct TunerInfo{
    public string name;
    public string[] keys;
    public int[] values;
    public float[] freArr;
}
public struct TunerData{
    public int type;
    public byte stringNum;
    public TunerInfo tunerInfo;
    public string[] voiceArr;
}

/// <summary>
/// Values are explicit and not contiguous, so casting an int other than 1, 6, 22, 23 or 24 gives an
/// unnamed value rather than an error.
/// </summary>
public enum SSDKPlatformType{
    SSDKPlatformTypeSinaWeibo = 1,//新浪微博;
    SSDKPlatformSubTypeQZone = 6,//QQ空间;
    SSDKPlatformSubTypeWechatSession = 22,//微信好友
    SSDKPlatformSubTypeWechatTimeline = 23,//微信朋友圈
    SSDKPlatformSubTypeQQFriend = 24,//QQ好友
}

public enum AIEventType{
    ConnectSucceed,
    OnLessonDownloading,
    OnGetMessage,
    RefreshLoginStatus,
    BackCoursePage,
    ChangeViewFromHomePanel,
    OnGetNewNotice,
    OnDownloadAppProgress,
    ReloadMine
}
