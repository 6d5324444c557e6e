/*
 * Shows a paged list of scores, either the collection list or the plain score list, and feeds it
 * page by page into a MusicLibraryScrollView. Start wires the back and search buttons, reads the
 * page type, request type and category from the panel parameter, picks the endpoint and requests
 * the first page. The scroll view's onRequestMoreData advances curPage, and each reply either
 * initialises the view (page 0) or appends to it.
 */
using BestHTTP;
using BestHTTP.Forms;
using LitJson;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MusicLibraryListPanel : BasePanel
{

    /// <summary>
    /// 0 selects score/collections and any other value selects score; the value is also handed to
    /// InitData.
    /// </summary>
    int pageType = 1;
    public Button backButton;
    public Button searchButton;
    public MusicLibraryScrollView scrollView;

    int reqType;
    string categoryValue;
    string reqStr;
    int curPage;

    void Start()
    {

        backButton.onClick.AddListener(() =>
        {
            PanelManager.Instance.ClosePanelWidthAnim(UIName.MusicLibraryListPanel);
        });
        searchButton.onClick.AddListener(() =>
        {
            Debug.Log("searchButton");
            PanelManager.Instance.ShowPanleWithAnim(UIName.MusicLibrarySearchPanel, null);
        });

        // Without a parameter the buttons still work but no list is requested. The parameter must
        // hold an int, an int and a string, in that order, or the casts throw.
        if (parameter == null)
        {
            return;
        }
        pageType = (int)parameter[0];
        reqType = (int)parameter[1];
        categoryValue = (string)parameter[2];


        if (pageType == 0)
        {
            reqStr = "score/collections";
        }
        else
        {
            reqStr = "score";
        }

        scrollView.onRequestMoreData = () =>
        {
            // Advances the page before the request; the response's paging.page then overwrites
            // curPage, and a failed request steps it back.
            curPage += 1;
            reqNetwork();
        };

        reqNetwork();
    }

    void reqNetwork()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param["type"] = reqType.ToString();
        param["category"] = categoryValue;
        param["page"] = curPage.ToString();

        // The loading toast and the scroll view's static isLoading flag are both cleared in the
        // callback, whatever the outcome.
        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);

        APIRequest.Create(string.Empty)
             .Send(HTTPMethods.Get, reqStr, param, (APIRequest request, bool success, string text) =>
             {
                 MusicLibraryScrollView.isLoading = false;
                 PanelManager.Instance.ClosePanel(UIName.ToastPanel);
                 if (success)
                 {
                     var rnData = JSON.Parse(text);
                     var error = rnData["error"].AsInt;
                     if (error == 0)
                     {
                         var data = rnData["data"].AsArray;
                         int total = rnData["paging"]["total"].AsInt;
                         // The server's page number picks the path. Page 0 initialises the view
                         // with total; any later page is appended. Example: curPage 2 advances to
                         // 3, the reply says page 3, and its data is appended.
                         curPage = rnData["paging"]["page"].AsInt;
                         int size = rnData["paging"]["size"].AsInt;
                         if (curPage > 0)
                         {
                             scrollView.loadMoreData(data);
                         }
                         else
                         {
                             scrollView.InitData(pageType, data, total);
                         }
                     }
                 }
                 else if (curPage > 0)
                 {
                     curPage -= 1;
                 }
             });
    }



}
