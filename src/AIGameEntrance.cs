/*
 * Static entry points that open each game-room scene through AISceneManager and later leave it.
 * Each enter method builds a string dictionary of scene parameters. That dictionary always holds a
 * "loading" key, so the scene manager shows its loading image for at least half a second. Each
 * method also keeps the screen awake, and the notation and tuner entries force landscape first.
 * enterNotation picks the staff or numbered notation scene from the selected instrument.
 * ExitGameScene undoes all of this: it pops back to the previous scene, restores portrait, resets
 * the UI ratio and returns sleep to the system setting.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class AIGameEntrance
{

    // 进入 乐谱预览
    public static void enterNotation(String ralvebexPath, JSONNode node)
    {
        // Only Piano and Guzheng are handled; any other instrument type falls through the switch
        // and opens nothing.
        switch (ApplicationData.Instance.instrumentType)
        {
            case ApplicationData.InstrumentType.Piano:
                enterMusicNotation(ralvebexPath,node);
                break;
            case ApplicationData.InstrumentType.Guzheng:
                enterNumberedNotation(ralvebexPath,node);
                break;
        }
    }

    // 进入 五线谱预览
    public static void enterMusicNotation(String ralvebexPath, JSONNode node)
    {
        Dictionary<String, String> paramsDict = new Dictionary<string, string>();
        paramsDict["ralvebexPath"] = ralvebexPath;
        // The JSONNode values convert implicitly to strings, so the score's "_id", "name" and
        // "is_vip" fields travel to the new scene as plain text read back through GetParams.
        paramsDict["score_id"] = node["_id"];
        paramsDict["score_name"] = node["name"];
        paramsDict["isVipScore"] = node["is_vip"];
        // Only the presence of "loading" matters: LoadSceneAsyncCoroutine tests ContainsKey and
        // never reads the value.
        paramsDict["loading"] = string.Empty;
        
        // Orientation is switched before Open, so the scene loads into a landscape screen.
        ScreenResolution.setOrientation(ScreenOrientation.LandscapeLeft, true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AISceneManager.Instance.Open("MusicalNotationScene", paramsDict);
    }

    // 进入 简谱预览
    public static void enterNumberedNotation(String ralvebexPath, JSONNode node)
    {
        Dictionary<String, String> paramsDict = new Dictionary<string, string>();
        paramsDict["ralvebexPath"] = ralvebexPath;
        paramsDict["score_id"] = node["_id"];
        paramsDict["score_name"] = node["name"];
        paramsDict["isVipScore"] = node["is_vip"];
        paramsDict["loading"] = string.Empty;

        ScreenResolution.setOrientation(ScreenOrientation.LandscapeLeft, true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AISceneManager.Instance.Open("NumberedNotationScene", paramsDict);
    }

    // 进入 五线谱瀑布流
    public static void enterNoteWaterfall()
    {
        Dictionary<String, String> paramsDict = new Dictionary<string, string>();
        // Add is safe here because the dictionary is new, so the key cannot already exist.
        paramsDict.Add("loading", string.Empty);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Waterfall, rhythm ball and guzheng scenes keep whatever orientation is current; only the
        // notation and tuner entries force landscape.
        AISceneManager.Instance.Open("WhiteBlocksScene", paramsDict);
    }



    // 进入 律动球
    public static void enterRhythmBall()
    {
        Dictionary<String, String> paramsDict = new Dictionary<string, string>();
        paramsDict.Add("loading", string.Empty);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AISceneManager.Instance.Open("DancingBall", paramsDict);
    }

    // 进入 古筝
    public static void enterGuZheng()
    {
        Dictionary<String, String> paramsDict = new Dictionary<string, string>();
        paramsDict.Add("loading", string.Empty);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AISceneManager.Instance.Open("GuZhengScene", paramsDict);
    }


    // 进入 调音器
    public static void enterTuner()
    {
        Dictionary<String, String> paramsDict = new Dictionary<string, string>();
        paramsDict.Add("loading", string.Empty);


        ScreenResolution.setOrientation(ScreenOrientation.LandscapeLeft, true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AISceneManager.Instance.Open("TunerScene", paramsDict);
    }

    // 离开 游戏间模块
    public static void ExitGameScene()
    {
        // BackScene runs first and may itself reset the real ratio when it lands on MainUIScene;
        // the portrait and UI-ratio reset below then apply to the scene that was returned to.
        AISceneManager.Instance.BackScene();

        ScreenResolution.setOrientation(ScreenOrientation.Portrait, true);
        ScreenResolution.resetUIRealRatio();
        // Pairs with the NeverSleep set by every enter method, so the device may dim again once
        // the game room is left.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }
}
