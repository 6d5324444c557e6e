/*
 * Opens panels from Prefabs/Panels under the object named Canvas or a given parent, lays them out,
 * and tracks one instance per UIName in panelDic through a lazily created singleton. ShowPanle
 * replaces a tracked panel; ShowNewPanel keeps it and parks the extra instance in chordPanels,
 * which only ClearChordPanelData destroys. Closing destroys the tracked instance at once or after
 * a slide to the right.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PanelManager
{
    private static string basePanelPath = "Prefabs/Panels/";

    private static PanelManager _instance = null;
    public static PanelManager Instance{
        get{
            if (_instance == null){
                _instance = new PanelManager();
            }
            return _instance;
        }
    }
    private List<GameObject> chordPanels;
	private Dictionary<UIName,GameObject> panelDic = new Dictionary<UIName, GameObject>();
    public Dictionary<UIName,GameObject> GetPanelDic(){
        return panelDic;
    }

    /**
     * name 面板名、 parent 面板（父控件）：为不指定，直接赋值给canvas、parameter :传入参数      
     **/
    public GameObject ShowPanle(UIName name,GameObject parent=null,params object[] parameter){

		// An existing panel of this name is destroyed first so each name maps to a single live
		// instance.
		if (panelDic.ContainsKey (name)) {
			ClosePanel (name);
		}
        GameObject gameObject = Resources.Load(basePanelPath + name.ToString(), typeof(GameObject)) as GameObject;
        GameObject go = GameObject.Instantiate<GameObject>(gameObject, parent == null ? GameObject.Find("Canvas").transform : parent.transform);

        if(parameter.Length > 0){
            BasePanel basePanel = go.GetComponent<BasePanel>();
            basePanel.setActiveParameter(parameter);
        }

        // The name must be set before SetPosition, which compares it to pick the panels that keep
        // the full height.
        go.name = name.ToString();
        SetPosition(go);
		panelDic [name] = go;
        NativeBridgeHelper.ActiveWindow_IOS();
        return panelDic[name];
    }
    /**
     * name 面板名、 parent 面板（父控件）：为不指定，直接赋值给canvas、parameter :传入参数      
     **/
    public GameObject ShowNewPanel(UIName name,GameObject parent = null, params object[] parameter){

        GameObject gameObject = Resources.Load(basePanelPath + name.ToString(), typeof(GameObject)) as GameObject;
        GameObject go = GameObject.Instantiate<GameObject>(gameObject, parent == null ? GameObject.Find("Canvas").transform : parent.transform);

        if(parameter.Length > 0){
            BasePanel basePanel = go.GetComponent<BasePanel>();
            basePanel.setActiveParameter(parameter);
        }

        go.name = name.ToString();
        SetPosition(go);


		// A second instance of a tracked name is not put in panelDic, so ClosePanel still reaches
		// only the first one.
		if (panelDic.ContainsKey (name)) {//缺少生命周期方法，永一个变量来管理
            if(chordPanels == null)
            {
                chordPanels= new List<GameObject>();
            }
            chordPanels.Add(go);
        }else{
            panelDic[name] = go;
        }


        return go;
    }




    public GameObject ShowPanleWithAnim(UIName name,GameObject parent = null, params object[] parameter){
        GameObject go = ShowPanle(name,parent,parameter);
        // The panel starts 750 units to the right and its anchored X tweens to 0 over 0.3 s.
        go.setPositionX(750);
        RectTransform rect = go.transform as RectTransform;
        rect.DOAnchorPosX(0,0.3f).SetAutoKill();
        return go;
    }
    /**
     * 打开下一个面板时让上一个面板关闭
     **/
    private void showAnimation(GameObject go,int inPosition,int outPosition,bool isClose = false,UIName name = UIName.ToastPanel){
        RectTransform rect = go.transform as RectTransform;
        // When isClose is set, the panel named by name is destroyed after the 0.3 s tween.
        rect.DOAnchorPosX(inPosition,0.3f).OnComplete (()=>{
			if(isClose)
            {
				ClosePanel (name);
            }

        }).SetAutoKill();

        int index = go.transform.GetSiblingIndex();
		GameObject parent = go.getParent();
        int parentCount = parent.getChildrenCount();
        List<GameObject> children = parent.getChildren();

        // The sibling just below moves to outPosition at the same time; index 3 moves child 2, and
        // index 0 moves none.
        int upIndex =  index - 1;
        if(upIndex >= 0 && upIndex < parentCount){
            //取上一层
            GameObject upGo = children[upIndex];

            RectTransform upRect = upGo.transform as RectTransform;
            upRect.DOAnchorPosX(outPosition, 0.3f).SetAutoKill();
        }
    }
    //判断是否为iphonex 留出44
    private void SetPosition(GameObject go){
        // Resets the transform and moves the panel to last sibling so it draws above the others.
        go.transform.localScale = Vector2.one;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localPosition = Vector3.zero;
        go.transform.SetAsLastSibling();
        // On phones PlatformUtil reports as iPhone X, the top edge is pulled down 44 units, except
        // for share, toast and dialog panels, which stay full height.
        if(PlatformUtil.isiPhoneX() && go.name != UIName.GameSharePanel.ToString() && go.name != UIName.ToastPanel.ToString() && go.name != UIName.DialogPanel.ToString()){
            go.GetComponent<RectTransform>().offsetMax = new Vector2(0,-44);
        }else{
            go.GetComponent<RectTransform>().offsetMax = new Vector2(0,0);
        }

        // A zero offsetMin keeps the bottom and left edges flush with the parent.
        go.GetComponent<RectTransform>().offsetMin = new Vector2(0,0);

    }
	/*直接关掉面板，不要动画
     * 
     * 
     */
    public void ClosePanel(UIName name)
    {
		if (panelDic.ContainsKey (name)) {
			GameObject.Destroy(panelDic[name]);
			panelDic.Remove(name);
		}
    }
	/*带动画关掉面板，panel右滑出去
     * 
     * 
     */
    public void ClosePanelWidthAnim(UIName name)
    {
		if (panelDic.ContainsKey(name))
        {
			GameObject go = panelDic[name];
            RectTransform rect = go.transform as RectTransform;
            // ClosePanel runs after the slide finishes, looking the panel up again by name.
            rect.DOAnchorPosX(750,0.3f).OnComplete(() =>{
				ClosePanel (name);
            }).SetAutoKill();   
        }

    }
    public void ClearChordPanelData()
    {
        bool flag = false;
        // Keys are gathered into a list first because removing from panelDic while enumerating its
        // Keys throws.
        List<UIName> list = new List<UIName>();
        foreach (UIName item in panelDic.Keys)
        {
            if (flag)
            {
                list.Add(item);
                Debug.Log("添加"+item);
            }
        
            
        }
        foreach (var item in list)
        {
            GameObject.Destroy(panelDic[item]);
            panelDic.Remove(item);
        }
        if (chordPanels != null)
        {
            foreach (GameObject go in chordPanels)
            {
                GameObject.Destroy(go);
            }
        }
    }
    /// <summary>
    /// Same effect as ClosePanel: a name that is not tracked is ignored.
    /// </summary>
    public void removePanelData(UIName uiName)
    {
        if (panelDic.ContainsKey(uiName))
        {
            GameObject.Destroy(panelDic[uiName]);
            panelDic.Remove(uiName);
        }
    }
}
