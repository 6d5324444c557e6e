/*
 * Shows a paged list of scores or collections for one category, opened with an object array
 * holding page type, request type and category value. Start wires the back and search buttons,
 * reads the parameters and picks the endpoint, then hooks the scroll view's load-more callback to
 * bump curPage and request again. Each reply overwrites curPage with the server's page number, and
 * that number decides whether the data starts the list or is appended to it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BestHTTP;
using SimpleJSON;
using System.Collections.Generic;

public class MusicLibraryListPanel_Process : BasePanel {

	public Button backButton;

	public Button searchButton;
    
    public MusicLibraryScrollView scrollView;

    int reqType;
    
    string categoryValue;

    string reqStr;
    
    private int curPage;
	void Start () {
        backButton.onClick.AddListener(delegate ()
        {
            PanelManager.Instance.ClosePanelWidthAnim(UIName.MusicLibraryListPanel);
        });

        searchButton.onClick.AddListener(delegate ()
        {
            Debug.Log("searchButton");
            PanelManager.Instance.ShowPanleWithAnim(UIName.MusicLibrarySearchPanel);
        });

        // With no parameters the method returns before the load-more hook and the first request
        // are set up, so the list stays empty.
        if (parameter == null)
        {
            return;
        }
        else
        {
            pageType = (int)parameter[0];
            reqType = (int)parameter[1];
            categoryValue = (string)parameter[2];
        }

        // pageType 0 asks for collections and any other value asks for scores; the field's default
        // of 1 is always overwritten from parameter[0] first.
        if(pageType == 0)
        {
            reqStr = "score/collections";
        }
        else
        {
            reqStr = "score";
        }
        
        scrollView.onRequestMoreData = delegate ()
        {
            curPage ++;
            PanelProcess_reqNetwork();
        };

        PanelProcess_reqNetwork();
    }

    int pageType = 1;

    void PanelProcess_reqNetwork(int PanelProcess_Count = -111)
    {
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        
        parameter["type"] = reqType.ToString(); //类型 0 欣赏 1 考级

        parameter["category"] = categoryValue;

        parameter["page"] = curPage.ToString(); //页面：加载更多时向此属性传递当前页码+1 EX:加载更多时，当前页面为2，则向页面参数传3
        if(PanelProcess_Count == 10000)
        {
            parameter["PanelProcess_Count"] = PanelProcess_Count.ToString();
        }

        PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
        APIRequest apiRequest = APIRequest.Create();
        apiRequest.Send(HTTPMethods.Get, reqStr, parameter,
 delegate (APIRequest request, bool success, string text)
 {
     // The scroll view's shared loading flag is cleared on every reply, failed or not, so
     // scrolling can ask for another page.
     MusicLibraryScrollView.isLoading = false;

     PanelManager.Instance.ClosePanel(UIName.ToastPanel);
     if (success)
     {
         JSONNode root = JSON.Parse(text);
         int error = root["error"].AsInt;
         if (error == 0)
         {
             JSONArray dataArray = root["data"].AsArray;
                    int totalcount = root["paging"]["total"].AsInt;
             // The server's page decides the branch: the first request sends page 0 and calls
             // InitData, and a scroll-triggered request sends 1 and appends with loadMoreData.
             curPage = root["paging"]["page"].AsInt;
                    int size = root["paging"]["size"].AsInt;
             if (curPage>0)
                    {
                scrollView.loadMoreData(dataArray);
             }
             else
             {
                scrollView.InitData(pageType,dataArray, totalcount);
                    }
         }
     }
        });
    }
}
