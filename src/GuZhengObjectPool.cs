/*
 * Pools inactive GameObjects under a type string. Awake publishes the static instance and loads
 * the guzheng string prefab as the template for "guZhengString". GetGameObject reuses the oldest
 * stored object of a type or, when none is stored, hands the template to the caller's funcs to
 * create one. StoreObj deactivates an object and returns it to its list.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuZhengObjectPool : MonoBehaviour
{
    public static GuZhengObjectPool objPoolInstance;
    public Dictionary<string, List<GameObject>> gameObjPoolDic = new Dictionary<string, List<GameObject>>();
    public Dictionary<string, GameObject> objCloneDic = new Dictionary<string, GameObject>();

    GameObject gameObj;
    GamePrefabsObjManager gamePrefabsObjManager = new GamePrefabsObjManager();

    private void Awake()
    {
        objPoolInstance = this;
        Init();
    }

    void Init()
    {
        GameObject go = Resources.Load(GamePrefabsObjManager.guZhengStringObjPath) as GameObject;
        objCloneDic.Add("guZhengString", go);
    }

    System.Action<GameObject> active;
    System.Func<GameObject, GameObject> func;

    public GameObject GetGameObject(string objType, System.Func<GameObject, GameObject> funcs, System.Action<GameObject> actions = null)
    {
        if (gameObjPoolDic.ContainsKey(objType))
        {
            if (gameObjPoolDic[objType].Count != 0)
            {
                // Objects are reused oldest-first from index 0, and RemoveAt(0) shifts the rest of
                // the list down.
                gameObj = gameObjPoolDic[objType][0];
                gameObj.SetActive(true);

                gameObjPoolDic[objType].RemoveAt(0);
                if (actions != null)
                {
                    // The optional actions callback runs only on reused objects, never on ones
                    // created through funcs.
                    actions(gameObj);
                }

                return gameObj;
            }
            else
            {
                if (objCloneDic.ContainsKey(objType))
                {
                    return funcs(objCloneDic[objType]);
                }
                else
                {
                    Debug.LogError("字典中不包含此类型");
                    return null;
                }
            }
        }
        else
        {
            // The first request for a type creates its empty list, which is what later lets
            // StoreObj accept objects of that type. The type must have a template in objCloneDic,
            // or the indexer throws KeyNotFoundException.
            gameObjPoolDic.Add(objType, new List<GameObject>());

            return funcs(objCloneDic[objType]);
        }
    }

    //存储对象
    public void StoreObj(string objType, GameObject obj)
    {
        // An object whose type was never requested is not pooled and stays active.
        if (gameObjPoolDic.ContainsKey(objType))
        {
            gameObjPoolDic[objType].Add(obj);
            obj.SetActive(false);
        }
    }

    //清空对象池
    public void DestroyPool(string objType)
    {
        if (gameObjPoolDic.ContainsKey(objType))
        {
            // Only the list is dropped; the inactive objects it held are not destroyed here.
            gameObjPoolDic.Remove(objType);
        }
    }

    private void SetObjectParent(GameObject obj, Transform parentTrans)
    {
        obj.transform.SetParent(parentTrans);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;
    }
}
