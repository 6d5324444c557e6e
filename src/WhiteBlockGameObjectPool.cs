/*
 * Hands out reusable GameObjects for the game through two schemes that share one static instance,
 * which Awake sets. The keyed scheme maps a type name to a list of idle objects. When that list is
 * empty, the caller's factory builds a new object from the prefab that Init loaded for that name.
 * Lyric, fret-number and fret-XO objects each have their own list. Every list hands out its front
 * entry and takes recycled objects at the back, and idle objects are kept inactive. ResetPool
 * fills the lyrics list ahead of time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class WhiteBlockGameObjectPool : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so it is null before any pool has woken. If several pools exist, the one that
    /// woke last wins.
    /// </summary>
    public static WhiteBlockGameObjectPool objPoolInstance;
    public List<GameObject> lyricsPoolList = new List<GameObject>();
    public List<GameObject> fretNumberPoolList = new List<GameObject>();
    public List<GameObject> fretXOPoolList = new List<GameObject>();
    private GameObject lyricsObj;
    private GameObject fretNumberObj;
    private GameObject fretXOObj;
    /// <summary>
    /// Each ResetPool call adds this many items on top of whatever is already idle, so two calls
    /// with the default of 40 leave 80 objects in the list.
    /// </summary>
    public int lyricsPoolMaxNum = 40;
    private WhiteBlockGamePrefabsPathManager gamePrefabsObjManager = new WhiteBlockGamePrefabsPathManager();
    /// <summary>
    /// A type key only appears after the first GetGameObject call for that type. StoreObj relies on
    /// that key being present.
    /// </summary>
    public Dictionary<string, List<GameObject>> gameObjPoolDic = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Holds the prefab templates keyed by type name, filled once in Init. They are passed to the
    /// caller's factory and never instantiated by the pool itself.
    /// </summary>
    Dictionary<string, GameObject> objCloneDic = new Dictionary<string, GameObject>();
    private GameObject gameObj;
    Action<GameObject> active;
    Func<GameObject, GameObject> func;

    private void Awake()
    {
        objPoolInstance = this;
        // Dictionary.Add throws on a duplicate key, so Init must run only once per component.
        Init();
    }

    private void Init()
    {
        GameObject whiteBlock = Resources.Load(WhiteBlockGamePrefabsPathManager.WhiteBlockBeatGameObjPath) as GameObject;
        GameObject moveBG = Resources.Load(WhiteBlockGamePrefabsPathManager.MoveBGGameObjPath) as GameObject;
        GameObject whiteBlockNote = Resources.Load(WhiteBlockGamePrefabsPathManager.WhiteBlockNoteGameObjPath) as GameObject;
        GameObject checkNote = Resources.Load(WhiteBlockGamePrefabsPathManager.CheckNoteGameObjPath) as GameObject;
        // These exact, case-sensitive strings are the objType values that callers must pass.
        objCloneDic.Add("WhiteBlockBeat", whiteBlock);
        objCloneDic.Add("moveBG", moveBG);
        objCloneDic.Add("WhiteBlockNote", whiteBlockNote);
        objCloneDic.Add("checkNote", checkNote);
    }

    /// <summary>
    /// Returns an idle pooled object when one exists. Otherwise it returns whatever funcs builds
    /// from the stored template. On the first request for a type it also registers an empty list,
    /// so later StoreObj calls for that type are accepted.
    /// </summary>
    public GameObject GetGameObject(string objType,Func<GameObject,GameObject> funcs, Action<GameObject> actions = null)
    {
        if (gameObjPoolDic.ContainsKey(objType))
        {
            if (gameObjPoolDic[objType].Count != 0)
            {
                List<GameObject> whiteBlockList = gameObjPoolDic[objType];
                // Takes the front object and reactivates it before removing it. RemoveAt(0) shifts
                // the remaining entries down.
                gameObj = whiteBlockList[0];
                gameObj.SetActive(true);
                whiteBlockList.RemoveAt(0);
                // The actions callback runs only on reused objects. A freshly built object gets
                // only what funcs does to it.
                if (actions != null)
                {
                    actions(gameObj);
                }
                return gameObj;
            }
            else
            {
                if (objCloneDic.ContainsKey(objType))
                {
                    // The pool does not track the new object until the caller hands it back
                    // through StoreObj.
                    return funcs(objCloneDic[objType]);
                }
                else
                {
                    Debug.LogError("路径字典中不包含该键");
                    return null;
                }
            }
        }
        else
        {
            gameObjPoolDic.Add(objType, new List<GameObject>());
            return funcs(objCloneDic[objType]);
        }
    }

    /// <summary>
    /// An object whose type was never requested through GetGameObject is ignored: it stays active
    /// and is not pooled.
    /// </summary>
    public void StoreObj(string objType, GameObject obj)
    {
        if (gameObjPoolDic.ContainsKey(objType))
        {
            gameObjPoolDic[objType].Add(obj);
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Only the list is dropped. Idle objects it held remain in the scene, inactive, and the next
    /// GetGameObject call for the type starts a fresh empty list.
    /// </summary>
    public void DestroyPool(string objType)
    {
        if (gameObjPoolDic.ContainsKey(objType))
        {
            gameObjPoolDic.Remove(objType);
        }
    }

    /// <summary>
    /// 获取字对象
    /// </summary>
    /// <param name="obj">clone字对象</param>
    /// <param name="parentTrans">clone字对象的父类</param>
    /// <returns></returns>
    public GameObject GetLyricsObj(GameObject obj, Transform parentTrans)
    {
        if (lyricsPoolList.Count !=0)
        {
            lyricsObj = lyricsPoolList[0];
            lyricsObj.SetActive(true);
            lyricsPoolList.RemoveAt(0);
            // Both branches reparent the object and reset its local transform, so a reused item
            // and a new item arrive in the same state.
            SetObjectParent(lyricsObj, parentTrans);
        }
        else
        {
            lyricsObj = Instantiate(obj);
            SetObjectParent(lyricsObj, parentTrans);
        }
        return lyricsObj;
    }

    /// <summary>
    /// 获取弹拨数对象
    /// </summary>
    /// <param name="obj">弹拨数对象</param>
    /// <returns></returns>
    public GameObject GetFretNumberObj(GameObject obj)
    {
        // Unlike the lyrics getter, the fret getters do not reparent, so the caller places the
        // object.
        if (fretNumberPoolList.Count != 0)
        {
            fretNumberObj = fretNumberPoolList[0];
            fretNumberObj.SetActive(true);
            fretNumberPoolList.RemoveAt(0);
        }
        else
        {
            fretNumberObj = Instantiate(obj);
        }
        return fretNumberObj;
    }
    public GameObject GetFretXOObj(GameObject obj)
    {
        if (fretXOPoolList.Count != 0)
        {
            fretXOObj = fretXOPoolList[0];
            fretXOObj.SetActive(true);
            fretXOPoolList.RemoveAt(0);
        }
        else
        {
            fretXOObj = Instantiate(obj);
        }
        return fretXOObj;
    }

    /// <summary>
    /// The three local assignments after SetParent overwrite whatever SetParent kept, leaving the
    /// object at the parent's origin with unit scale and no rotation.
    /// </summary>
    private void SetObjectParent(GameObject obj, Transform parentTrans)
    {
        obj.transform.SetParent(parentTrans);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// 回收字对象
    /// </summary>
    /// <param name="obj"></param>
    public void RecycleLyricsObject(GameObject obj)
    {
        // The object keeps its current parent while idle. There is no duplicate check, so an
        // object recycled twice sits in the list twice.
        obj.SetActive(false);
        lyricsPoolList.Add(obj);
    }
    public void RecycleFretNumberObject(GameObject obj)
    {
        obj.SetActive(false);
        fretNumberPoolList.Add(obj);
    }
    public void RecycleFretXOObject(GameObject obj)
    {
        obj.SetActive(false);
        fretXOPoolList.Add(obj);
    }

    /// <summary>
    /// 重置对象池
    /// </summary>
    public void ResetPool()
    {
        // Instantiates lyricsPoolMaxNum copies of the LyricsItem prefab under this pool's
        // transform and routes each through RecycleLyricsObject, so all start inactive and queued.
        GameObject lyricsItem = Resources.Load("AIGame/Prefabs/LyricsItem") as GameObject;
        for (int i = 0; i < lyricsPoolMaxNum; i++)
        {
            lyricsObj = Instantiate(lyricsItem);
            lyricsObj.transform.SetParent(transform);
            lyricsObj.transform.localPosition = Vector3.zero;
            lyricsObj.transform.localScale = Vector3.one;
            lyricsObj.transform.localRotation = Quaternion.identity;
            RecycleLyricsObject(lyricsObj);
        }
    }

}
