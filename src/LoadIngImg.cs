/*
 * Full-screen loading overlay shown while AISceneManager loads a scene with the "loading" param.
 * Built on first use on its own canvas above every scene and kept across scene switches. Show
 * resets the progress, SetProgress takes 0..1 and shows it as a percentage, Hide removes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadIngImg : MonoBehaviour
{
    private Text progressText;

    private static LoadIngImg _instance;
    public static LoadIngImg instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("LoadIngImg");
                go.AddComponent<Canvas>().sortingOrder = 1000;
                _instance = go.AddComponent<LoadIngImg>();
                DontDestroyOnLoad(go);
                go.SetActive(false);
            }
            return _instance;
        }
    }

    void Awake()
    {
        GameObject bg = new GameObject("Bg");
        bg.transform.SetParent(transform, false);
        bg.AddComponent<Image>().color = new Color(0, 0, 0, 0.8f);
        stretch(bg);
        GameObject text = new GameObject("Text");
        text.transform.SetParent(transform, false);
        progressText = text.AddComponent<Text>();
        progressText.font = Resources.Load<Font>("Font/PingFang");
        progressText.fontSize = 30;
        progressText.alignment = TextAnchor.MiddleCenter;
        progressText.color = Color.white;
        stretch(text);
    }

    static void stretch(GameObject go)
    {
        RectTransform rt = go.GetComponent<RectTransform>();
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector2.zero;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        SetProgress(0);
    }

    public void SetProgress(float progress)
    {
        progressText.text = "加载中 " + (int)(Mathf.Clamp01(progress) * 100) + "%";
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
