/*
 * Lists the ball-game levels and starts a chosen one. Each time the panel is enabled, it posts the
 * user's UID and the scene's current gameId to the ranking endpoint. It keeps a reply with error 0
 * in jsonNode and fills list items from the reply's "data" array through OnInitializeItem. Clicking
 * an unlocked item copies that level's settings onto DancingBallScene.instance and downloads the
 * level's beat file; the file's local path is then passed to the scene's Init. A loading toast
 * covers both requests.
 */
using BestHTTP;
using LitJson;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DancingBallSelectLevelPanel : MonoBehaviour
{
    //关卡列表
    public UIWarpContent warp;

    /// <summary>
    /// Holds the latest ranking reply with error 0. Click handlers read it when clicked, not when
    /// bound, so a newer reply changes what existing handlers see.
    /// </summary>
    public JSONNode jsonNode;
    
    //环境音类型，不同的背景音不同
    public int environment_type = 0;

    //初始化完成
    bool initOk = false;
    private List<UIWarpContentItem> items;

    private void OnEnable()
    {
        //获取游戏信息
        Dictionary<string, string> p = new Dictionary<string, string>();
        p.Add("god", Singleton<UserHelper>.Instance.UID);
        p.Add("pid", DancingBallScene.instance.gameId);

        PanelManager.Instance.ShowPanle(UIName.ToastPanel, this.GetComponentInParent<Canvas>().gameObject, 1, "加载中...");
        APIRequest.Create(string.Empty).Send(HTTPMethods.Post, "ranking/get_info/", p, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
        {
            PanelManager.Instance.ClosePanel(UIName.ToastPanel);
            if (isSuccess)
            {
                JSONNode reply = JSON.Parse(responseText);
                // Only error 0 is used. Any other reply, or a failed request, leaves the list as
                // it was.
                if (reply["error"].AsInt == 0)
                {
                    jsonNode = reply;
                    warp.onInitializeItem = new UIWarpContent.OnInitializeItem(OnInitializeItem);
                    //刷新之后重新初始化已显示的item
                    if (initOk)
                    {
                        // On later enables the list already exists, so the visible items are
                        // rebound in place. Each item's index is parsed from its GameObject name,
                        // and the catch skips items whose name is not a number.
                        items = warp.GetListItem;
                        for (int i = 0; i < items.Count; i ++)
                            if (items[i].gameObject.activeSelf)
                            {
                                try
                                {
                                    int index = int.Parse(items[i].name);
                                    OnInitializeItem(items[i].gameObject, index);
                                } catch(Exception e) { }
                            }
                    }
                    else
                    {
                        // Init runs only once and initOk never resets, so a later reply with a
                        // different level count does not resize the list.
                        initOk = true;
                        warp.Init(jsonNode["data"].AsArray.Count);
                    }
                }
            }
        });
    }

    /// <summary>
    /// A clock of 0 means the level is unlocked: the lock mask is hidden and score and play are
    /// shown. Any other value does the reverse. Title and best score are written in both cases.
    /// </summary>
    private void OnInitializeItem(GameObject obj, int index)
    {
        //0已解锁，非0为解锁的时间
        if (jsonNode["data"][index]["clock"].AsInt == 0)
        {
            obj.transform.Find("bg/lockmask").gameObject.SetActive(false);
            obj.transform.Find("bg/score").gameObject.SetActive(true);
            obj.transform.Find("bg/play").gameObject.SetActive(true);
        }
        else
        {
            obj.transform.Find("bg/lockmask").gameObject.SetActive(true);
            obj.transform.Find("bg/score").gameObject.SetActive(false);
            obj.transform.Find("bg/play").gameObject.SetActive(false);
        }

        obj.transform.Find("bg/title").GetComponent<Text>().text = jsonNode["data"][index]["name"];
        obj.transform.Find("bg/score").GetComponent<Text>().text = "最高分:" + jsonNode["data"][index]["my_score_max"];
        obj.SetActive(true);

        // Assigning onClick replaces any earlier handler, so a reused item responds only for its
        // current index. Clicks on locked levels return at once.
        ClickListener.Get(obj).onClick = delegate (GameObject go)
        {
            if (jsonNode["data"][index]["clock"].AsInt != 0)
            {
                return;
            }
            //游戏弹珠环境
            DancingBallScene.instance.InitEnvironmentType(jsonNode["data"][index]["environment_type"]);
            //游戏bgt地址
            DownloadRalvebex(jsonNode["data"][index]["score"][0]["ralvebex"]);
            //游戏track
            DancingBallScene.instance.trackNum = jsonNode["data"][index]["score"][0][".track_index"].AsInt;
            //游戏名,gameid,level
            DancingBallScene.instance.gameName = jsonNode["data"][index]["name"];
            // The chosen level's pid replaces the scene's gameId, which the next OnEnable sends to
            // the server.
            DancingBallScene.instance.gameId = jsonNode["data"][index]["pid"];
            // nextGameLevelLock then gets the following entry's clock, or -1 for the last level.
            // With 5 levels, index 4 gives -1 because 5 is not below the count.
            DancingBallScene.instance.gameLevel = jsonNode["data"][index]["id"];
            

            //下一个未解锁时间
            if (index + 1 < jsonNode["data"].AsArray.Count)
                DancingBallScene.instance.nextGameLevelLock = jsonNode["data"][index+1]["clock"].AsInt;
            else
                DancingBallScene.instance.nextGameLevelLock = -1;
        };
    }

    private void DownloadRalvebex(string ralvebexUrl)
    {
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, this.GetComponentInParent<Canvas>().gameObject, 1, "加载中...");
        // On success the local path, not the URL, goes into ralvebexUrl and Init. On failure only a log
        // line is written. The toast closes either way.
        FileUtil.downloadRalvebex(ralvebexUrl, delegate (APIRequest request, bool success, int code, string path) {
            PanelManager.Instance.ClosePanel(UIName.ToastPanel);
            if (success)
            {
                DancingBallScene.instance.ralvebexUrl = path;
                DancingBallScene.instance.Init(path);
            }
            else
            {
                Debug.Log("download failed");
            }
        });

    }
}
