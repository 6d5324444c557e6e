/*
 * Keeps a stack of screen panels: PushPanel loads a prefab by name once, caches it, shows it
 * through its CanvasGroup and pushes it; PopPanel hides the top panel and pops it. panelList holds
 * the order, count its length and top the newest index, and push_panel and pop_panel keep the
 * three in step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NavigationBar : MonoBehaviour {

    private static NavigationBar nav = null;

    private Button backBtn;
    private Text title;
    private Button moreBtn;
    private Dictionary<string, GameObject> panelDict = new Dictionary<string, GameObject>();
    private List<GameObject> panelList = new List<GameObject>();
    private enum NavigationBar_Type { NavigationBar_Type_Normal, NavigationBar_Type_Search, NavigationBar_Type_More, NavigationBar_Type_Segment }
    private int top;
    private int count;
    private NavigationBar GetInstance()
    {
        if(nav == null)
        {
            nav = new GameObject("NavigationBar").AddComponent<NavigationBar>();
        }
        return nav;
    }
    void Start () {
		
	}
	
	void Update () {
		
	}
    private void PushPanel(string panelName, NavigationBar_Type type,string title,string moreTitle="更多")
    {
        GameObject curPanel;
        panelDict.TryGetValue(panelName, out curPanel);

        // A miss loads and instantiates the prefab and caches it under panelName for later pushes.
        if (curPanel == null)
        {
            var target =  Resources.Load("Prefab/" + panelName);
            if(target == null)
            {
                Debug.Log("找不到Panel");
                return;
            }
            curPanel = (GameObject)Instantiate(target);
            panelDict[panelName] = curPanel;
           
        }
        //可返回
        if (count>0)
        {
            // count is the stack size before this push, so the back button shows only when another
            // panel lies underneath.
            backBtn.gameObject.SetActive(true);
        }
        
        //显示该页面
        CanvasGroup canvasGroup = curPanel.GetComponent<CanvasGroup>();
        // ShowPanel reads the CanvasGroup without checking it, so one is added when missing.
        if(canvasGroup == null)
        {
            curPanel.AddComponent<CanvasGroup>();
        }
        ShowPanel(curPanel);


       

        //入栈
        push_panel(curPanel);
       
    }
    private void PopPanel()
    {
        if (count == 0)
        {
            return;
        }

        //当前页面
        GameObject curPanel = get_panel();

        DisablePanel(curPanel);
        //页面出栈
        pop_panel();
        // Only the root panel is left, so there is nothing to go back to.
        if (count == 1)
        {
            backBtn.gameObject.SetActive(false);
        }
    }
    private void ShowPanel(GameObject panel)
    {
        CanvasGroup canvasGroup = panel.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    private void DisablePanel(GameObject panel)
    {
        CanvasGroup canvasGroup = panel.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// Starts the panel at local X 750 and tweens it to 0 over 0.3 s, keeping Y and Z.
    /// </summary>
    private void animation_show(GameObject panel)
    {
        //设置它的初始位置
        panel.transform.localPosition = new Vector3(750, panel.transform.localPosition.y, panel.transform.localPosition.z);
        panel.transform.DOLocalMoveX(0, 0.3f);


    }

    private void animation_hidden(GameObject panel)
    {

    }

    private void animation_destory(GameObject panel)
    {


    }

    private void push_panel(GameObject panel)
    {
        panelList.Add(panel);

        // top is taken before count grows, so after two pushes count is 2 and top is 1.
        top = count;
        count++;
    }

    private GameObject get_panel()
    {
        return panelList[top];
        
    }
    private void pop_panel()
    {
        // An empty stack is left as it is; with count 2, RemoveAt(1) runs and top ends at 0.
        if (count == 0)
        {
            return;
        }
        count--;
        top = count;
        panelList.RemoveAt(top);
        top = count - 1;

    }
}
