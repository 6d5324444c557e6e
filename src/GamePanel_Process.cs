/*
 * A two-entry tool or game page whose title, labels, icons and actions depend on the configured
 * instrument type. Start sets the title and initialises the warp list with two items.
 * onInitializeItem styles each item by its index and binds index 0 and 1 to two click handlers,
 * which check the login and then enter a scene chosen by instrument type.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class GamePanel_Process : MonoBehaviour
{
    private UIWarpContent _uiWarpContent;
    // Use this for initialization
    void Start()
    {
        PanelProcess_init();
    }

    void PanelProcess_init(bool PanelProcess_inReview = false)
    {
        // Drum and Piano get the same title; any other type keeps the title set in the scene.
        switch (Singleton<ApplicationData>.Instance.instrumentType)
        {
            case ApplicationData.InstrumentType.Drum:
                gameObject.getChildByName("TitleBar/TitleText").GetComponent<Text>().text = "节奏律动";
                break;
            case ApplicationData.InstrumentType.Guzheng:        //工具
                gameObject.getChildByName("TitleBar/TitleText").GetComponent<Text>().text = "工具";
                break;
            case ApplicationData.InstrumentType.Piano:
                gameObject.getChildByName("TitleBar/TitleText").GetComponent<Text>().text = "节奏律动";
                break;
        }

        _uiWarpContent = transform.Find("GamePanel").GetComponent<UIWarpContent>();
        _uiWarpContent.onInitializeItem = onInitializeItem;
            // The count is fixed at 2, so onInitializeItem only sees num 0 and 1.
            _uiWarpContent.Init(2);

    }

    void onInitializeItem(GameObject item, int num)
    {
        var bg = item.transform.Find("BgBtn").gameObject;
        // Item 0 loads game_bg2 and item 1 loads game_bg3.
        bg.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Game/game_bg" + (num + 2));
        string v_name = string.Empty;
        switch (Singleton<ApplicationData>.Instance.instrumentType)
        {
            // Drum leaves the label empty and keeps the default icon.
            case ApplicationData.InstrumentType.Drum:
                break;
            case ApplicationData.InstrumentType.Guzheng:     //工具
                v_name = (num == 0) ? "调音器" : ((num == 1) ? "虚拟古筝" : string.Empty);
                // Any num other than 0 gets the play icon here.
                Sprite spr = (num == 0) ? Resources.Load<Sprite>("Textures/Game/icon_tools_adjust") : Resources.Load<Sprite>("Textures/Game/icon_tools_play");
                item.transform.Find("BgBtn/Image").GetComponent<Image>().sprite = spr;
                item.transform.Find("BgBtn/Image").GetComponent<Image>().SetNativeSize();
                break;
            case ApplicationData.InstrumentType.Piano:
                v_name = (num == 0) ? "跳舞小球" : ((num == 1) ? "别踩白块" : string.Empty);
                // Piano icons follow the same num + 2 naming as the backgrounds: game2 and game3.
                item.transform.Find("BgBtn/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Game/game" + (num + 2));
                item.transform.Find("BgBtn/Image").GetComponent<Image>().SetNativeSize();
                break;
        }

        item.transform.Find("BgBtn/Text").GetComponent<Text>().text = v_name;

        // Only indexes 0 and 1 get a click handler.
        switch (num)
        {
            case 0:
                ClickListener.Get(item).onClick = PanelProcess_DancingBallClick;
                break;
            case 1:
                ClickListener.Get(item).onClick = PanelProcess_WhiteBlocksScene;
                break;

        }
    }

    /// <summary>
    /// Item 0's action: after the login check, Guzheng opens the tuner and Piano the rhythm ball;
    /// Drum does nothing.
    /// </summary>
    void PanelProcess_DancingBallClick(GameObject go)
    {
        if (UtilTools.checkLoginForAction())
        {
            switch (Singleton<ApplicationData>.Instance.instrumentType)
            {
                case ApplicationData.InstrumentType.Guzheng:        //工具
                    AIGameEntrance.enterTuner();
                    break;
                case ApplicationData.InstrumentType.Piano:
                    AIGameEntrance.enterRhythmBall();
                    break;
            }
        }
    }

    /// <summary>
    /// Item 1's action: after the login check, Guzheng opens the virtual guzheng and Piano the note
    /// waterfall; Drum does nothing.
    /// </summary>
    void PanelProcess_WhiteBlocksScene(GameObject go)
    {
        if (UtilTools.checkLoginForAction())
        {
            switch (Singleton<ApplicationData>.Instance.instrumentType)
            {
                case ApplicationData.InstrumentType.Guzheng:
                    AIGameEntrance.enterGuZheng();
                    break;
                case ApplicationData.InstrumentType.Piano:
                    AIGameEntrance.enterNoteWaterfall();
                    break;
            }
        }
    }
}
