/*
 * Collects unrelated static helpers used across the program: stack-trace logging, a tie check
 * between consecutive beats, list and array formatting, screen-coordinate conversion, colour
 * parsing, array element conversion, camera capture, random strings, file storage and inspection,
 * MD5 hashing, version comparison, time and date formatting, reflection on integer properties, and
 * a login gate. The helpers share no state. The coordinate converters read ScreenResolution, and
 * the string storage helpers resolve file names under Application.persistentDataPath.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;

public class UtilTools
{
    /// <summary>
    /// Logs the whole current call stack as a single error message.
    /// </summary>
    public static void PrintStackStr()
    {
        var st = new StackTrace().ToString();
        Debug.LogError(st);
    }
    public static void PrintStack(int deep = 3)
    {
        StackFrame sf = null;
        StackTrace st = null;
        st = new StackTrace(true);
        // A negative depth means up to 64 frames, and zero means one frame. Both are then capped
        // at the frames actually present, e.g. deep 3 with 2 frames logs 2. Logging starts with
        // this method's own frame.
        int realDeep = st.FrameCount;

        //判断取多深
        if (deep < 0)
        {
            deep = 64;
        }
        else if (deep == 0)
        {
            deep = 1;
        }

        if (deep > realDeep)
        {
            deep = realDeep;
        }

        //获取调用堆栈
        for (int n = 0; n < deep; n++)
        {
            sf = st.GetFrame(n);
            if (sf != null)
                Debug.LogError(sf.GetFileName() + "Method:" + sf.GetMethod().Name + "(" + sf.GetFileLineNumber() + ")");
        }
    }

    /// <summary>
    /// Prefixes the local long time string only when asked.
    /// </summary>
    private void DebugLogErr(string str, bool needTimestamp = false)
    {
        if (needTimestamp)
        {
            string time = DateTime.Now.ToLongTimeString();
            Debug.LogError(time + ": " + str);
        }
        else
        {
            Debug.LogError(str);
        }
    }

    /// <summary>
    /// Returns false at the first note of beatRender whose isTied is not 1. It also returns false
    /// as soon as a same-index note in preBeatRender has a different fret. Otherwise it returns
    /// true only if at least one same-index, same-fret pair was found. An empty beatRender, or one
    /// whose notes have no counterpart, gives false.
    /// </summary>
    public static bool isTieBeatRender(ZenriRen.BeatRender beatRender, ZenriRen.BeatRender preBeatRender)
    {
        bool result = false;

        foreach (var item in beatRender.noteRenderArr)
        {
            if(item.isTied != 1)
            {
                result = false;
                break;
            }
            
            // Only the first preBeatRender.length entries of noteRenderArr are compared.
            int length = preBeatRender.length;
            var noteRenderArr = preBeatRender.noteRenderArr;
            for (int i = 0; i < length; i++)
            {
                if (item.index == noteRenderArr[i].index)
                {
                    if (item.fret == noteRenderArr[i].fret)
                    {
                        result = true;
                    }
                    else
                    {
                        return false;
                    }

                }


            }
        }

        return result;
    }

    /// <summary>
    /// 从Resources文件夹获取文本
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string GetTextFromResources(string path)
    {
        // Resources.Load gives null for a missing asset, so a bad path throws at the .text access.
        return Resources.Load<TextAsset>(path).text;
    }

    /// <summary>
    /// Every element is followed by a comma, so {1,2} gives "[1,2,]" and an empty list gives "[]".
    /// </summary>
    public static string listToString<T>(List<T> list) {

        string res = "[";

        foreach (var item in list)
        {
            res = res + item.ToString() + ",";
        }

        res += "]";

        return res;
    }

    /// <summary>
    /// Same format as listToString, for arrays.
    /// </summary>
    public static string arrToString<T>(T[] arr) {

        string res = "[";

        foreach (var item in arr)
        {
            res = res + item.ToString() + ",";
        }

        res += "]";

        return res;
    }

    /// <summary>
    /// Scales a relative position by ScreenResolution and negates both axes, e.g. (0.5, 0.25) on
    /// 1920×1080 gives (-960, -270).
    /// </summary>
    public static Vector2 convertAbsPos(Vector2 pos) {
        Vector2 result = new Vector2(0, 0);

        float absWidth = ScreenResolution.width;
        float absHeight = ScreenResolution.height;

        //平板相对坐标转绝对坐标
        float absX = pos.x * absWidth;
        float absY = pos.y * absHeight;

        float pl = -(absX);
        float bottomf = -(absY);

        result = new Vector2(pl, bottomf);
        return result;
    }

    /// <summary>
    /// Like GetTextFromResources, but uses an untyped load and a cast. A missing or non-text asset
    /// leaves null, and the .text access then throws.
    /// </summary>
    public static string GetJsonFromLocal(string path)
    {
        //返回目标json数据
        return (Resources.Load(path) as TextAsset).text;
    }

    /// <summary>
    /// Divides by ScreenResolution and negates both axes, e.g. (960, 270) on 1920×1080 gives (-0.5,
    /// -0.25).
    /// </summary>
    public static Vector2 convertRelPos(Vector2 pos) {
        Vector2 result = new Vector2(0, 0);

        float absWidth = ScreenResolution.width;
        float absHeight = ScreenResolution.height;

        float relX = pos.x / absWidth;
        float relY = pos.y / absHeight;

        float pl = -(relX);
        float bottomf = -(relY);

        result = new Vector2(pl, bottomf);
        return result;
    }

    /// <summary>
    /// Base64 of the UTF-8 bytes, e.g. "A" gives "QQ==".
    /// </summary>
    public static string base64String(string str) {
        var bytes = Encoding.UTF8.GetBytes(str);
        return Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// Accepts 6 or 8 hex digits after removing "0x" and "#", e.g. "#FF8000" gives r 255, g 128, b
    /// 0 and alpha 255. Alpha is read only at exactly 8 characters, so 7 characters use the first
    /// six. Fewer than 6 throws from Substring.
    /// </summary>
    public static Color hexToColor(string hex)
    {
        hex = hex.Replace ("0x", string.Empty);
        hex = hex.Replace ("#", string.Empty);
        byte a = 255;
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
        if(hex.Length == 8)
            a = byte.Parse(hex.Substring(6,2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r,g,b,a);



    }

    /// <summary>
    /// Keeps the first byte BitConverter produces for each int. On little-endian platforms that is
    /// the low byte, so 300 becomes 44 there.
    /// </summary>
    public static Color getColor(int r, int g, int b, int a)
    {
        byte[] bytesR = System.BitConverter.GetBytes(r);
        byte[] bytesG = System.BitConverter.GetBytes(g);
        byte[] bytesB = System.BitConverter.GetBytes(b);
        byte[] bytesA = System.BitConverter.GetBytes(a);
        return new Color32(bytesR[0], bytesG[0], bytesB[0], bytesA[0]);
    }

    /// <summary>
    /// byte[]转化为int[]
    /// </summary>
    /// <param name="bArr">源</param>
    /// <returns></returns>
    public static int[] byteArrToIntArr(byte[] bArr)
    {
        int length = 0;
        int[] result = null;
        // Each byte widens to 0–255. Null gives null and empty gives empty.
        if(null != bArr)
        {
            length = bArr.Length;
            result = new int[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = bArr[i];
            }
        }

        return result;
    }

    /// <summary>
    /// int[]转化为byte[]
    /// </summary>
    /// <param name="intArr">源</param>
    /// <returns></returns>
    public static byte[] intArrToByteArr(int[] intArr ){
        int length = 0;
        byte[] result = null;
        if(null != intArr)
        {
            length = intArr.Length;
            result = new byte[length];
            for (int i = 0; i < length; i++)
            {
                // The cast keeps the low 8 bits in the default unchecked context, e.g. 256 becomes
                // 0 and -1 becomes 255.
                result[i] = (byte)intArr[i];
            }
        }

        return result;
    }

    /// <summary>
    /// Signed bytes keep their sign, so -56 stays -56. Null gives null.
    /// </summary>
    public static int[] sbyteArrToIntArr(sbyte[] bArr)
    {
        int length = 0;
        int[] result = null;
        if (null != bArr)
        {
            length = bArr.Length;
            result = new int[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = bArr[i];
            }
        }

        return result;
    }

    /// <summary>
    /// int[]转化为sbyte[]
    /// </summary>
    /// <param name="intArr">源</param>
    /// <returns></returns>
    public static sbyte[] intArrToSByteArr(int[] intArr)
    {
        int length = 0;
        sbyte[] result = null;
        if (null != intArr)
        {
            length = intArr.Length;
            result = new sbyte[length];
            for (int i = 0; i < length; i++)
            {
                // The cast keeps the low 8 bits as a signed value, e.g. 200 becomes -56 and 128
                // becomes -128.
                result[i] = (sbyte)intArr[i];
            }
        }

        return result;
    }

    /// <summary>
    /// True only for positive powers of two. den &amp; (den-1) clears the lowest set bit, so 8
    /// &amp; 7 = 0 gives true and 6 &amp; 5 = 4 gives false. Zero and negatives give false.
    /// </summary>
    public static bool checkDen(int den)
    {
        bool result = false;

        if(den > 0)
        {
            result = (den & (den - 1)) == 0;
        }

        return result;
    }

    /// <summary>
    /// Renders camera once into a temporary RenderTexture of the rect's size. It then copies the
    /// rect's pixels into a new RGB24 texture that the caller owns.
    /// </summary>
    public static Texture2D CaptureCamera(Camera camera, Rect rect)
    {
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 0);
        camera.targetTexture = rt;
        camera.Render();
        // ReadPixels reads from the active render texture, so this must be set before it.
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();

        // The camera target and the active texture are detached before the RenderTexture is
        // destroyed.
        camera.targetTexture = null;
        RenderTexture.active = null;
        GameObject.Destroy(rt);
        return screenShot;
    }
    
    /// <summary>
    /// 获取指定长度随机字符
    /// </summary>
    /// <param name="length"></param>
    /// <param name="useNum"></param>
    /// <param name="useLow"></param>
    /// <param name="useUpp"></param>
    /// <param name="useSpe"></param>
    /// <param name="custom"></param>
    /// <returns></returns>
    public static string GetRandomString(int length, bool useNum = false, bool useLow = true, bool useUpp = true, bool useSpe = false, string custom = "")
    {
        // Seeds System.Random from four cryptographic random bytes, so calls made close together
        // get different seeds.
        byte[] b = new byte[4];
        new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(b);
        System.Random r = new System.Random(BitConverter.ToInt32(b, 0));
        // The pool is custom plus each enabled set, and characters that appear twice are picked
        // more often. length 0 returns null because s starts as null. An empty pool makes
        // Substring throw.
        string s = null, str = custom;
        if (useNum == true) { str += "0123456789"; }
        if (useLow == true) { str += "abcdefghijklmnopqrstuvwxyz"; }
        if (useUpp == true) { str += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"; }
        if (useSpe == true) { str += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~"; }
        for (int i = 0; i < length; i++)
        {
            s += str.Substring(r.Next(0, str.Length), 1);
        }
        return s;
    }

    /// <summary>
    /// 保存图片至某个路径
    /// </summary>
    /// <param name="screenShot">图片Texture2D</param>
    /// <param name="savePath">保存路径</param>
    /// <param name="moveToPhotoalbum">保存到相册</param>
    public static void SavePNG (Texture2D screenShot, string savePath, bool moveToPhotoalbum = false)
    {
        string screenShotName = GetRandomString(10, false, true, true, false, "") + ".png";

        //保存图片
        byte[] bytes = screenShot.EncodeToPNG();
        // Overwrites any existing file at savePath with the PNG bytes.
        System.IO.File.WriteAllBytes(savePath, bytes);

        if (moveToPhotoalbum)
        {
        }
    }

    //保存string值到本地某个文件的唯一方法，通过函数的参数来指定保存的文件名字
    public static void saveStringFile(string strContent, string fileName)   //没有去重  只存了最新的
    {
        // fileName is appended after a slash, so it may name a subfolder, which must already exist
        // for the write to succeed.
        string p_s = Application.persistentDataPath + "/" + fileName;   //p_s 是文件名
        File.WriteAllText(p_s, strContent);
    }

    /// <summary>
    /// A missing file reads as an empty string.
    /// </summary>
    public static string getSavedString(string fileName)
    {
        string p_s = Application.persistentDataPath + "/" + fileName;
        string r_s = "";
        if (File.Exists(p_s))
        {
            r_s = File.ReadAllText(p_s);
        }
        return r_s;
    }
    /// <summary> 
    /// 比较两个版本号，并判断哪个版本高，返回值有：-1:ver1低于ver2,1:ver1高于ver2,0:ver1与ver2相等 
    /// </summary> 
    /// <param name="ver1">第一个版本号</param> 
    /// <param name="ver2">第二个版本号</param> 
    /// <returns>-1:ver1低于ver2,1:ver1高于ver2,0:ver1与ver2相等</returns> 
    public static int compareVersion(string ver1, string ver2)
    {
        // Starts at -1, so any case that is neither greater nor equal reports ver1 as lower.
        // System.Version needs two to four numeric parts and throws otherwise. An unspecified part
        // counts below zero, so "1.2" against "1.2.0" returns -1.
        int result = -1;
        Version v1 = new Version(ver1);
        Version v2 = new Version(ver2);
        if (v1 > v2)
        {
            result = 1;
        }
        else if (v2 == v1)
        {
            result = 0;
        }
        return result;

    }

    public static string Unicode2String(string source)
    {

        return Regex.Unescape(source);
    }

    /// <summary>
    /// Sums only the files directly in path, not those in subfolders. A missing or empty directory
    /// gives 0.
    /// </summary>
    public static long getDirectorySize(string path)
    {
        long result = 0;
        int countFile = 0;
        if (!Directory.Exists(path))
        {
            return 0;
        }

        DirectoryInfo folder = new DirectoryInfo(path);

        FileInfo[] fileInfos = folder.GetFiles();

        if (null == fileInfos || fileInfos.Length == 0)
        {
            return 0;
        }

        countFile = fileInfos.Length;

        for (int i = 0; i < fileInfos.Length; i++)
        {
            result += fileInfos[i].Length;
        }

        return result;
    }

    /// <summary>
    /// -1 marks a missing file, which keeps it distinct from an empty file of size 0.
    /// </summary>
    public static long getFileSize(string filePath)
    {
        long resultSize = 0;
        if (!File.Exists(filePath))
        {
            resultSize = -1;
        }
        else
        {
            FileInfo fileInfo = new FileInfo(filePath);
            resultSize = fileInfo.Length;
        }
        return resultSize;
    }
    /// <summary>
    /// MD5文件校验
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public static string md5file(string file)
    {
        // The hash comes back as 32 lowercase hex characters. Any failure, including a missing
        // file, is rethrown with only the original message.
        try
        {
            FileStream fs = new FileStream(file, FileMode.Open);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(fs);
            fs.Close();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }


    /// <summary>
    /// 获取当前时间毫秒级 
    /// </summary>
    /// <returns></returns>
    public static ulong currentMillisecond() {
        // Ticks are 100 ns each, so after the fixed offset is subtracted, dividing by 10000 gives
        // milliseconds.
        return (ulong)(DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000;
    }

    /// <summary>
    /// Raw UTC tick count, at 10,000,000 ticks per second.
    /// </summary>
    public static long Ticks()
    {
        return DateTime.Now.ToUniversalTime().Ticks;
    }

    /// <summary>
    /// 计算开始结束时间显示的文本
    /// </summary>
    /// <param name="beginTime">开始时间戳</param>
    /// <param name="endTime">结束时间戳</param>
    /// <returns></returns>
    public static string calDiplomaTime(long beginTime, long endTime) {
        // Both timestamps are seconds added to the Unix epoch converted to local time.
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        DateTime PostTime = startTime.AddSeconds(beginTime);
        
        DateTime now = startTime.AddSeconds(endTime);
        // An end of zero or less, or one before the start, is replaced by the current time, e.g.
        // begin 100 with end 50 shows today as the end date.
        if (endTime <= 0 || endTime < beginTime)
        {
            now = DateTime.Now;
        }
        return string.Format("{0:yyyy年MM月dd日} - {1:yyyy年MM月dd日}", PostTime, now);
    }

    /// <summary>
    /// 计算文凭编号
    /// </summary>
    /// <param name="number"></param>
    /// <param name="endTime"></param>
    /// <returns></returns>
    public static string getDiplomaNumber(string number, long endTime) {
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        
        DateTime now = startTime.AddSeconds(endTime);
        // Built as "10", then the end date as yyyyMMdd, then endTime % 601 padded to three digits.
        // For example, endTime 1000 gives remainder 399, so the number ends in "399".
        return string.Format("10{0:yyyyMMdd}", now) + string.Format("{0:D3}", endTime % 601);
    }


    /// <summary>
    /// 删除某文件
    /// </summary>
    /// <param name="filePath"></param>
    public static void deleteFile(string filePath)
    {
        // File.Delete does not throw for an absent file, so the log line appears either way.
        File.Delete(filePath);
        Debug.Log("deleteFile " + filePath);
    }

    /// <summary>
    /// Returns null for null and the input itself if it is already outType. It returns an Int32
    /// conversion when outType is int, and otherwise the input unchanged.
    /// </summary>
    private static object convert(object oin, Type outType)
    {
        object toChange = oin;
        if (oin == null)
            return null;
        if (oin.GetType() == outType)
            return oin;
        if (outType == typeof(int))
        {
            toChange = Convert.ToInt32(oin);
        }
        return toChange;
    }


    /// <summary>
    /// 获取对象的私有属性
    /// </summary>
    /// <param name="obj">对象实: LockNotice</param>
    /// <param name="fieldName">属性名: "_layerManager"</param>
    /// <returns></returns>
    public static int getPrivateIntValue(object obj, string fieldName)
    {
        int result = -1;
        try
        {
            Type type = obj.GetType();
            
            // Looks up a property, not a field, whether public or not. A missing property leaves
            // pArray null, and the resulting exception is caught, so every failure is logged and
            // gives -1.
            var pArray = type.GetProperty(fieldName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            var value = pArray.GetValue(obj, null);
            int intvalue = Convert.ToInt32(value);
            result = intvalue;
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        return result;
    }

    /// <summary>
    /// 修改对象私有属性
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="fieldName"></param>
    /// <param name="va"></param>
    /// <returns></returns>
    public static bool setPrivateIntValue(object obj, string fieldName, int va)
    {
        bool result = true;
        try
        {
            Type type = obj.GetType();

            // Convert.ChangeType fits the int to the property's type, e.g. 3 into a float property
            // becomes 3f. Any failure is logged and returns false.
            object objValue = Convert.ChangeType(va, type.GetProperty(fieldName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).PropertyType);
            type.GetProperty(fieldName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(obj, objValue, null);
            result = true;
        }
        catch (Exception e)
        {
            result = false;
            Debug.LogError(e.ToString());
        }

        return result;
    }

    
    /// <summary>
    /// 时间戳转换为时间字符串
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <returns>返回本地时间字符串，yyyy.MM.dd</returns>
    public static string GetTime(string timeStamp, int type = 0)
    {
        // The string holds seconds since the Unix epoch, which is taken as local time.
        DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        string timestamp = timeStamp;
        // Any fractional part is dropped before parsing, e.g. "1.5" becomes "1".
        if (timeStamp.Contains("."))
            timestamp = timeStamp.Substring(0, timeStamp.IndexOf("."));
        // Appending seven zeros multiplies the seconds by 10,000,000 to get ticks, e.g. "1"
        // becomes 10000000 ticks, one second.
        long lTime = long.Parse(timestamp + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        string formatStr = "yyyy.MM.dd";
        // Types 1 to 5 choose the formats below. 0 or any other value keeps "yyyy.MM.dd".
        switch (type)
        {
            case 1:
                formatStr = "yyyy/MM/dd";
                break;
            case 2:
                formatStr = "yyyy/MM/dd HH:mm:ss";
                break;
            case 3:
                formatStr = "yyyy-MM-dd";
                break;
            case 4:
                formatStr = "yyyy-MM-dd HH:mm:ss";
                break;
            case 5:
                formatStr = "HH:mm:ss";
                break;
        }
        return dateTimeStart.Add(toNow).ToString(formatStr);
    }

    /// <summary>
    /// When the user is not logged in, opens the sign-in panel and returns false so the caller can
    /// stop the action.
    /// </summary>
    public static bool checkLoginForAction() {

        if (!Singleton<UserHelper>.Instance.isLogin)
        {
            PanelManager.Instance.ShowPanleWithAnim(UIName.SigninPanel, null, new object[0]);
            return false;
        }
        return true;
    }

}
