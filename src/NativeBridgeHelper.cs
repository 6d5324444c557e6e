/*
 * Connects Unity code to the Android activity through AndroidJavaObject calls, with fallbacks for
 * other platforms. Most static methods get the current activity from getAndroidInstance and call a
 * Java method of a given name on it, guarded by PlatformUtil, and return fixed defaults when not
 * on Android. The singleton component takes in single-string messages and forwards them to
 * caller-assigned delegates or to EventManager. Flashlight control keeps an
 * android.hardware.Camera and its parameters in static fields, so initFlashLight must run before
 * startFlash or stopFlash, and releaseAndroidCamera resets that state. A few helpers read device
 * and app data straight from Unity's SystemInfo, Application and Network.
 */
using System;
using LitJson;
using UnityEngine;
using System.Runtime.InteropServices;
using SimpleJSON;
using System.Collections.Generic; //用于Dictionary
using DG.Tweening;

public class NativeBridgeHelper : MonoBehaviour
{

    /// <summary>
    /// Shape of every callback below: it receives the raw string delivered to the matching on*
    /// method, unparsed.
    /// </summary>
    public delegate void NativeCallback(string content);

    /// <summary>
    /// Assigned by the caller before starting an upload; onQiniuUploadComplete invokes it, and only
    /// logs if it is still null.
    /// </summary>
    public NativeCallback onQiniuUploadComplateCallback;
    /// <summary>
    /// Assigned by the caller before opening the picker; onImagePicked passes the picked path to
    /// it.
    /// </summary>
    public NativeCallback onImagePickedCallback;

    public NativeCallback onAndroidRecordFinish;

    /// <summary>
    /// Java String objects for the two flash modes, created on first use by startFlash and
    /// stopFlash and then reused for every later call.
    /// </summary>
    static AndroidJavaObject torchJavaStringObj;
    static AndroidJavaObject offJavaStringObj;
    static bool bIsFlashLightOn = false;

    /// <summary>
    /// Camera state shared by all flashlight methods: filled by initFlashLight, read by
    /// isFlashLightOn, startFlash and stopFlash, and set back to null by releaseAndroidCamera.
    /// </summary>
    static AndroidJavaClass androidCameraClz;
    static AndroidJavaObject androidCamera;
    static AndroidJavaObject cameraParameter;
    
    const string torchModeStr = "torch";
    const string offModeStr = "off";
    //--------------
    public int messageCount=0;
    /// <summary>
    /// Counters held on the singleton; init resets messageCount but leaves noticeCount unchanged.
    /// </summary>
    public int noticeCount=0;

    /// <summary>
    /// Lazily created singleton. The first access builds a GameObject named NativeBridgeHelper; the
    /// single-string public methods have the shape Unity's SendMessage delivers to a GameObject
    /// found by name, so the name should stay as set here.
    /// </summary>
    public static NativeBridgeHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject();
                go.name = "NativeBridgeHelper";
                _instance = go.AddComponent<NativeBridgeHelper>();
                // Keeps the object and its callback delegates alive across scene loads, so a reply
                // from native code is not lost on a scene change.
                DontDestroyOnLoad(go);
            }
            return NativeBridgeHelper._instance;
        }
    }

    /// <summary>
    /// Cache for getChannelName; while it is empty, the next call asks again.
    /// </summary>
    static string mChannel = string.Empty;
    //给伊三个界面获取dpi
    public float GetDPI()
    {
        // Unlike most methods here, this has no platform guard and always goes through the Android
        // Java classes.
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject displayMetricsObj = new AndroidJavaObject("android.util.DisplayMetrics");
        currentActivity.Call<AndroidJavaObject>("getWindowManager").
                        Call<AndroidJavaObject>("getDefaultDisplay").Call("getMetrics", displayMetricsObj);
        // Averages horizontal and vertical density; for example xdpi 400 and ydpi 420 give 410.
        return (displayMetricsObj.Get<float>("xdpi") + displayMetricsObj.Get<float>("ydpi")) * 0.5f;
    }
    
    //------------------服务器返回推送数量信息-----------
    public void init(){
        messageCount=0;
    }
    
    //----------------下载新版本APK_webGL---------------
    public void onDownloadApkProgress(string progress)
    {
        // Progress arrives as text. int.TryParse leaves value at 0 when parsing fails, so a
        // non-numeric string such as "abc" passes the range check as 0; "150" or "-5" is dropped.
        if (!string.IsNullOrEmpty(progress))
        {
            int value = -1;
            int.TryParse(progress, out value);
            if (value > -1 && value <= 100)
            {
                Singleton<EventManager>.Instance.Send(AIEventType.OnDownloadAppProgress.ToString(), value);
            }
        }
    }

    //----------------上传图片，反馈信息---------------
    public void onQiniuUploadComplete(string paramsStr)
    {
        // Forwards the native result string unchanged; parsing it is left to the assigned
        // delegate.
        Debug.Log("onQiniuUploadComplete " + paramsStr);
        if (onQiniuUploadComplateCallback != null)
        {
            onQiniuUploadComplateCallback(paramsStr);
        }
        else
        {
            Debug.Log("onQiniuUploadComplateCallback is null ");
        }
    }

    //-----------------ios使用的，android不用，现在android用的uri-----
    public void onPictureUrl(string uri)
    {
        // Passes the received uri on to the activity's cropImageUri through sendUrl2Android.
        sendUrl2Android(uri);
    }

    public void setShareInstallParams(string paramsStr)
    {
        // Stored under the key shareInstallParams; Save writes it to disk at once rather than
        // waiting for a normal application exit.
        PlayerPrefs.SetString ("shareInstallParams",paramsStr);
        PlayerPrefs.Save ();
    }
     
    public void setShareInstallOpenParams (string paramsStr)
    {
        Debug.LogError ("setShareInstallOpenParams=" + paramsStr);
    }

    public void onImagePicked(string path)
    {
        Debug.Log("onImagePicked " + path);
        if (onImagePickedCallback != null)
        {
            onImagePickedCallback(path);
        }
        else
        {
            Debug.Log("onImagePickedCallback is null ");
        }
    }
   
    //---------------收到android原生URL/data传过来后，在unity层打开URL，转到webview做解析--------
    public void openUnity(string data)
    {
        // Forwards the data through EventManager under the ONURLCLOSE event name, so listeners of
        // that event do the parsing.
        Singleton<EventManager>.Instance.Send("ONURLCLOSE", data);
        Debug.Log("openUnity_______" + data);
    }
    
    //-------------------------IOS 使用 目前android无用  已弃用------------------
    public static void ActiveWindow_IOS()
    {
    }
    //---------------plugin安卓监听耳机插拔---------------------

    public static void registerHeadsetStatusReceiver()
    {
        // Register and unregister calls are expected in pairs; each side only calls the Java
        // method of the same name.
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("registerHeadsetStatusReceiver");
        }
    }

    public static void unregisterHeadsetStatusReceiver()
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("unregisterHeadsetStatusReceiver");
        }
    }
    //---------------plugin安卓音量键改变---------------------

    public static void registerVolumeChangeReceiver()
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("registerVolumeChangeReceiver");
        }
    }

    public static void unregisterVolumeChangeReceiver()
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("unregisterVolumeChangeReceiver");
        }
    }

    //------------------监听状态------------
    public static bool getHeadsetStatus()
    {
        bool headset = false;
        if (PlatformUtil.isAndroid())
        {
            // The native side returns an int; only 1 counts as connected, and any other value,
            // like any platform other than Android, gives false.
            int state = getAndroidInstance().Call<int>("getHeadsetStatus");
            if (state == 1)
            {
                headset = true;
            }
            else
            {
                headset = false;
            }
        }
        return headset;
    }

    //-----------------监听音量---------------
    public static int getCurrentVolume()
    {
        int volume = 0;
        if (PlatformUtil.isAndroid())
        {
            // Returns 0 off Android, so callers that divide by getMaxVolume should handle a zero
            // maximum.
            volume = getAndroidInstance().Call<int>("getCurrentVolume");
        }
        return volume;
    }

    public static int getMaxVolume()
    {
        int volume = 0;
        if (PlatformUtil.isAndroid())
        {
            volume = getAndroidInstance().Call<int>("getMaxVolume");
        }
        return volume;
    }

    //------------删除文件--------中间有空格---------
    public static void deleteSelf()
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("deleteSelf");
        }
    }
    //-------------打开应用商店-----------------

    public static void openAppMarket(string url)
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("openAppMarket",url);
        }
    }

    public static void openWebBrowse(string url)
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("launchWebBrowse",url);
        }
    }

    //------------------检查安装包的签名-------------------
    public static bool checkSign()
    {
        bool bval = true;;

        // The two strings are compared exactly, by ordinal equality, against what the native
        // getSign returns.
        string debugSign = "AD:71:8F:5D:CA:EF:06:98:80:77:B6:30:C9:36:27:6D:AF:01:63:44";//MD5:32:6C:99:FA:F8:08:2E:AB:AD:D3:45:48:1E:BF:4B:70
        string releaseSign = "EE:4D:F6:5A:40:ED:8E:B3:2E:3B:F1:3B:7F:27:1C:BF:83:29:12:B3";//MD5:D6:04:49:AB:61:3B:1C:F6:5E:61:3F:4E:C2:52:1A:67
        if (PlatformUtil.isAndroid())
        {
            string sign = getAndroidInstance().Call<string>("getSign");
            bool isRelease = releaseSign.Equals(sign);
            bool isDebug = debugSign.Equals(sign);
            // On Android the result is true only when the signature equals one of the two strings;
            // a null or differently formatted value gives false. Off Android the default true is
            // returned.
            bval = isRelease || isDebug;
        }

        return bval;
    }

    //------------------检查测试类型-------------------------
    public static int getNativeTestType()
    {
        // Off Android the type is always 0.
        int type = 0;
        if (PlatformUtil.isAndroid())
        {
            type = getAndroidInstance().Call<int>("getNativeTestType");
        }
        else
        {
            type = 0;
        }
        return type;
    }
    //-------------程序员内部测试-----------
    public static bool isNativeDebugBuild()
    {
        // Also reports true in the Windows editor, where isAndroidDebugBuild below reports false.
        bool debugBuild = false;
        if (PlatformUtil.isAndroid())
        {
            debugBuild = getAndroidInstance().Call<bool>("isDebugBuild");
        }
        else if (PlatformUtil.isWinEditor())
        {
            debugBuild = true;
        }

        return debugBuild;
    }

    public static bool isAndroidDebugBuild()
    {
        bool debugBuild = false;
        if (PlatformUtil.isAndroid())
        {
            debugBuild = getAndroidInstance().Call<bool>("isDebugBuild");
        }
        return debugBuild;
    }
   
    //--------------------调用电话-----------------
    public static void CallTelephone(string telephone)
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("callTelephone", telephone);
        }
        else
        {
        }
    }
    
    #region jpush
    /// <summary>
    /// 为本机器的注册ID设置标签（本机器每次注册启动app后都会为其绑定一个标签）
    /// </summary>
    /// <param name="tag"></param>
    public static void addJPushTag(string tag)
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("addTag", tag);
        }
        else
        {
        }
    }

    /// <summary>
    /// 为本机器的注册ID删除标签
    /// </summary>
    /// <param name="tag"></param>
    public static void deleteJPushTag(string tag)
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("deleteTag", tag);
        }
        else
        {
        }
    }
     public static bool IsIPhoneXSeries()
    {
        return false;
    }

    /// <summary>
    /// 清楚为本机器注册ID的账号设置的所有标签
    /// </summary>
    public static void cleanJPushTag()
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("cleanTag");
        }
        else {
        }
    }

    /// <summary>
    /// 为本机器的注册ID设置标签集合
    /// </summary>
    /// <param name="tags"></param>
    public static void setJPushTags(HashSet<string> tags)
    {
        if (PlatformUtil.isAndroid())
        {
            // The HashSet is handed to AndroidJavaObject.Call as an argument without any
            // conversion.
            getAndroidInstance().Call("setTags", tags);
        }
        else
        {

        }
    }
    #endregion

    #region 权限设置
    public static void gotoPermissionSetting()
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("gotoPermissionSetting");
        }
    }
    public static bool getRecordPermisson()
    {
        if (PlatformUtil.isAndroid())
        {
            // Off Android the permission is assumed granted and true is returned.
            return getAndroidInstance().Call<bool>("getRecordPermisson");
        }
        return true;
    }
    #endregion
    /// <summary>
    /// 分享视频到七牛服务器
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="key"></param>
    /// <param name="token"></param>
    public static void UploadVideo(string filePath, string key, string token)
    {
        if (PlatformUtil.isAndroid())
        {
            // The upload result is not returned here; it comes back later through
            // onQiniuUploadComplete.
            getAndroidInstance().Call("uploadVideo", filePath, key, token);
        }
        else
        {
        }
    }
    //文本复制到粘贴板

    public static void CopyTextToClipboard(string text)
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("CopyTextToClipboard", text);
        }
    }

    public static void OpenPhotoLibrary(string uid)
    {
        if (PlatformUtil.isAndroid())
        {
            // The uid argument is not passed on; the picked image comes back later through
            // onImagePicked.
            getAndroidInstance().Call("openPic");
        }
        else
        {
        }
    }

    /// <summary>
    /// 打开应用内部的延迟云图测试界面
    /// </summary>
    public static void OpenDelayCal()
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("OpenDelayCal");
        }
    }

    public static void IsAppInstalled(string pkgname)
    {
        // These three methods check only for the editor, so any non-editor build, Android or not,
        // takes the branch that calls the Android activity.
        if (PlatformUtil.isEditor())
        {
            Debug.Log("appName:" + pkgname);
        }
        else
        {
            getAndroidInstance().Call("isAppInstalled", pkgname);
        }
    }

    /// <summary>
    /// 是否安装微信客户端
    /// </summary>
    /// <returns></returns>
    public static bool IsWechatInstalled()
    {
        if (PlatformUtil.isEditor())
        {
            Debug.Log("CkeckWechatInstalled");
            // The editor always reports the app as installed, so code paths that need it can be
            // tested there.
            return true;
        }
        else
        {
            return getAndroidInstance().Call<bool>("isWechatInstalled");
        }
    }
    /// <summary>
    /// 打开微信小程序
    /// </summary>
    /// <param name="appletName">小程序端ID</param>
    /// <param name="path">指定小程序打开的页面</param>
    public static void OpenWeChatApplet(string appletName,string path)
    {
        if (PlatformUtil.isEditor())
        {
            Debug.Log("ID:" + appletName+"\t path:"+path);
        }
        else
        {
            getAndroidInstance().Call("openWXApp", appletName,path);
        }
    }

    /// <summary>
    /// 打开URL的方法
    /// </summary>
    /// <param name="url"></param>
    /// 0  默认使用外部浏览器打开，不带参数
    /// 1  户调用android的内部webview打开
    /// 2  web界面（小飞机商店）加上参数是Android自述，便于调用PayWithCharge（ping++收银台）
    public static void OpenURL(string url,int mode=0)
    {
        // Null or empty urls are ignored before any platform call.
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        // Appends a t parameter with a random value so each open gets a distinct address, using &
        // when a query string already exists. For example "page" becomes "page?t=42" and
        // "page?x=1" becomes "page?x=1&t=42"; the integer Range excludes its upper bound, so t
        // runs from 0 to 9998.
        if (url.Contains("?"))
        {
            url = url + "&t=";
        }
        else
        {
            url = url + "?t=";
        }
        url = url + UnityEngine.Random.Range(0, 9999).ToString();
        Debug.Log("OpenUrl: " + url);
        
        // The editor opens the address with Application.OpenURL and ignores mode; mode only
        // reaches the Android side, and other platforms open nothing.
        if (PlatformUtil.isEditor())
        {
            Debug.Log("Native OpenUrl: " + url);
            Application.OpenURL(url);
        }
        else if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("nativeBridge_openURL", url,mode);
        }
    }

    public static void PayWithCharge(string charge)
    {
        if (PlatformUtil.isAndroid())
        {
            // The charge string is passed to the native payment call unchanged; this method
            // returns no result.
            getAndroidInstance().Call("nativeInfo_payWithCharge", charge);
        }
       
    }

    //IAP查询商品是否已经购买
    public static bool isIAPPurchased(string payIdentifier)
    {
        bool bval = false;
        if (PlatformUtil.isIOS())
        {
        }
        return bval;
    }
    //IOS IAP 支付恢复 老客户购买恢复
    public static void restoreIAPProducts()
    {
        if (PlatformUtil.isIOS())
        {
        }
    }
    public static void ShareUrl(string url, string content, SSDKPlatformType type)
    {
        if (PlatformUtil.isAndroid())
        {
            // The enum is sent as its underlying int value, so its numeric values must match what
            // the Java ShareUrl and ShareImage expect.
            int mtype = (int)type;
            getAndroidInstance().Call("ShareUrl", url, content, mtype);
        }
    }
    public static void ShareImage(string imagePath, SSDKPlatformType type)
    {
        if (PlatformUtil.isAndroid())
        {
            int mtype = (int)type;
            getAndroidInstance().Call("ShareImage", imagePath,mtype);
        }
          
    }
    public static void share(string imgUrl, string title, string url)
    {
        Debug.Log("share url " + imgUrl);
        if (PlatformUtil.isAndroid())
        {
            // Only imgUrl and a fixed 0 reach the native share; title and url are used for nothing
            // but the log line.
            getAndroidInstance().Call("share", imgUrl, 0);
        }
    }

    //返回设备型号 
    public static string getDeviceModel()
    {
        string deviceModel;
        deviceModel = SystemInfo.deviceModel.ToString();
        return deviceModel;
    }
    public static string getSystemVersion()
    {
        string system;
        system = SystemInfo.operatingSystem;
        return system;
    }
    public static string getAppVersion()
    {
        string appVersion;
        appVersion = Application.version;
        return appVersion;
    }

    //是不是3G or 4G
    public static bool isMobileNet()
    {
        bool mobilenet = false;
        // True only for a carrier data connection; Wi-Fi and no connection both give false.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            mobilenet = true;
        }
        return mobilenet;
    }

    //获得本机IP地址
    public static string getIPAddress()
    {
        string mIP;
        mIP = Network.player.ipAddress;

        return mIP;
    }

    //获得渠道名称
    public static string getChannelName()
    {
        // The initial "Android" value is always replaced, by the native channel on Android or by
        // "AppStore" elsewhere.
        string channelName = "Android";
        if (!string.IsNullOrEmpty(mChannel))
        {
            return mChannel;
        }
        if (PlatformUtil.isAndroid())
        {
            // When the native call returns null or empty, mChannel stays empty and the value is
            // fetched again on the next call.
            channelName = getAndroidInstance().Call<string>("getChannel");
        }
        else
        {
           channelName = "AppStore";
        }
        mChannel = channelName;
        return channelName;
    }

    public static bool hasNavigationBar()
    {
        bool hasNavigationBar = false;
        if (PlatformUtil.isAndroid())
        {
            hasNavigationBar = getAndroidInstance().Call<bool>("hasNavigationBar");
        }
        return hasNavigationBar;
    }

    public static void androidUpdate(string apkUrl)
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("updateApk", apkUrl);
        }
    }

    public static Dictionary<string, string> getRequestHeaderDict()
    {
        Dictionary<string, string> headerDict = new Dictionary<string, string>();
        // On every platform other than Android, headers stays null and an empty dictionary is
        // returned.
        string headers = null;
        if (PlatformUtil.isAndroid())
        {
            headers = getAndroidInstance().Call<string>("getRequestHeaderDictStr");
        }
        else
        {
        }
        if (!string.IsNullOrEmpty(headers))
        {
            Debug.Log("headers " + headers);
            // The native string is parsed as one JSON object; each key is copied with its value
            // cast to string into the returned dictionary.
            JSONNode jsonNode = JSON.Parse(headers);
            var headJson = jsonNode.AsObject;
            var headkeys = headJson.AllKeys();
            var headlen = headkeys.Length;
            for (int i = 0; i < headlen; i++)
            {
                string key = headkeys[i];
                string val = (string)headJson[key];
                headerDict.Add(key, val);
            }
        }
        return headerDict;
    }


    public void sendUrl2Android(string url)
    {
        Debug.Log("sendUrl2Android____________" + url);
        // Instance method without a platform guard; on any platform it calls the activity's
        // cropImageUri.
        getAndroidInstance().Call("cropImageUri", url);
    }
    //是否支持蓝牙
    public static bool isBluetoothEnable()
    {
        // Off Android Bluetooth is reported as available.
        bool enable = true;
        if (PlatformUtil.isAndroid())
        {
            enable = getAndroidInstance().Call<bool>("isBlueToothEnable");
        }
        return enable;
    }

    public static string getRegistrationID()
    {
        string registrationID = string.Empty;
        if (PlatformUtil.isAndroid())
        {
          registrationID = getAndroidInstance().Call <string>("getRegistrationID");
        }
        return registrationID;
    }
    //调节音量  滑杆的取值为0.0 ~ 1.0  级数1~15
    public static int updateVolume(float off)
    {
        int progress = 0;
        if (PlatformUtil.isAndroid())
        {
            // Only the direction reaches the native side: any positive off sends true and zero or
            // a negative value sends false, so 0.3 and 0.9 act the same. The int returned by the
            // native call is passed back.
            progress = getAndroidInstance().Call<int>("updateVolume", off > 0.0f);
        }
        return progress;
    }
    //调节亮度 滑杆的取值为0.0 ~ 1.0  级数0~255
    public static int updateBrightness(float off)
    {
        int progress = 0;

        if (PlatformUtil.isAndroid())
        {
            // Unlike updateVolume, the float itself is passed to the native call.
            progress = getAndroidInstance().Call<int>("updateBrightness", off);
        }
        return progress;
    }
    //打开蓝牙
    public static void enableBluetooth()
    {
        if (PlatformUtil.isAndroid())
        {
            getAndroidInstance().Call("enableBluetooth");
        }
    }

    /// <summary>
    //使用闪光灯 ： android 除了需要获取Native提供的返回值,
    //获取闪关灯是否打开，还需要初始化，启动摄像头，肯定不是关闭灯...
    //调用中止时，退出activity时，使用闪关灯动作也被释放
    /// </summary>
    public static bool isFlashLightOn()
    {
        // Reads the flash mode from the cached parameters object rather than fetching it again
        // from the camera, so it reflects the last mode set through this class. Returns false
        // whenever initFlashLight has not run or releaseAndroidCamera has cleared the fields.
        bool bval = false;
        if (PlatformUtil.isAndroid())
        {
            if (androidCameraClz == null)
            {
                return false;
            }
            if (androidCamera == null)
            {
                return false;
            }
            if (cameraParameter == null)
            {
                return false;
            }
            string mode = cameraParameter.Call<string>("getFlashMode");
            bval = torchModeStr.Equals(mode);
            return bval;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Must run before startFlash and stopFlash. Each field is filled only while it is null, so
    /// repeated calls reuse the open camera, and the return value tells whether torch mode is
    /// already set.
    /// </summary>
    public static bool initFlashLight()
    {
        bool bval = false;
        if (PlatformUtil.isAndroid())
        {
            if (androidCameraClz == null)
            {
                androidCameraClz = new AndroidJavaClass("android.hardware.Camera");
            }
            if (androidCamera == null)
            {
                // Camera.open with no arguments opens the default camera, and preview is started
                // on it right after opening.
                androidCamera = androidCameraClz.CallStatic<AndroidJavaObject>("open");
                androidCamera.Call("startPreview");
            }
            if (cameraParameter == null)
            {
                cameraParameter = androidCamera.Call<AndroidJavaObject>("getParameters");
            }
            string mode = cameraParameter.Call<string>("getFlashMode");
            bval = torchModeStr.Equals(mode);
            return bval;
        }
        else
            return false;
    }

    public static void startFlash()
    {

        if (PlatformUtil.isAndroid())
        {

            try
            {
                // Returns early when the torch is already on. The mode change works by changing
                // the cached parameters object and then pushing it back to the camera with
                // setParameters; without that second call the camera keeps its old mode.
                if (isFlashLightOn())
                {
                    Debug.Log("startFlash_______________________________AllReadyOn");
                    return;
                }
                
                if (torchJavaStringObj == null)
                {
                    torchJavaStringObj = new AndroidJavaObject("java.lang.String", torchModeStr);
                }
                cameraParameter.Call("setFlashMode", torchJavaStringObj);
                androidCamera.Call("setParameters", cameraParameter);
            }
            catch (AndroidJavaException e)
            {
                // Only AndroidJavaException is caught and logged; the torch state stays as it was.
                Debug.LogError(e.StackTrace);
            }
        }
        else
        {
            Debug.Log("startFlash_______________________________");
        }


    }
    public static void stopFlash()
    {
        if (PlatformUtil.isAndroid())
        {
            try
            {
                // Returns early when the torch is already off, which includes the case where
                // initFlashLight was never called.
                if (!isFlashLightOn())
                {
                    Debug.Log("stopFlash_______________________________AllReadyOFF");
                    return;
                }
                
                if (offJavaStringObj == null)
                {
                    offJavaStringObj = new AndroidJavaObject("java.lang.String", offModeStr);
                }
                cameraParameter.Call("setFlashMode", offJavaStringObj);
                androidCamera.Call("setParameters", cameraParameter);
            }
            catch (AndroidJavaException e)
            {
                Debug.LogError(e.StackTrace);
            }

        }
        else
        {
            Debug.Log("stopFlash_______________________________");
        }
    }

    public static void releaseAndroidCamera()
    {
        if (PlatformUtil.isAndroid())
        {
            if (androidCamera != null)
            {
                // The camera is released before the references are cleared, so the next
                // initFlashLight opens it again and fetches fresh parameters.
                androidCamera.Call("release");
            }

            androidCameraClz = null;
            androidCamera = null;
            cameraParameter = null;
        }
        bIsFlashLightOn = false;
    }
    /// <summary>
    /// The activity reference is looked up once and reused by every native call in this class.
    /// </summary>
    static AndroidJavaObject currentActivityObj;
    public static AndroidJavaObject getAndroidInstance()
    {
        if (currentActivityObj == null)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");  
            currentActivityObj = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }
        return currentActivityObj;
    }

    /// <summary>
    /// Copies the string into unmanaged memory as ANSI; the caller owns the pointer and must pass
    /// it to freePtr. Null or empty input gives IntPtr.Zero and allocates nothing.
    /// </summary>
    static IntPtr stringToPtr(string str)
    {
        IntPtr ptr = IntPtr.Zero;
        if(!string.IsNullOrEmpty(str))
        {
            ptr = Marshal.StringToHGlobalAnsi(str);
        }
        return ptr;
    }

    /// <summary>
    /// IntPtr.Zero is skipped, so results of stringToPtr for null or empty input can be passed here
    /// without a check.
    /// </summary>
    static void freePtr(IntPtr ptr)
    {
        if (ptr != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(ptr);
        }
    }

    /// <summary>
    /// Backing field for Instance; null until first access.
    /// </summary>
    private static NativeBridgeHelper _instance;
}
