/*
 * Keeps one list of inactive beat objects behind a static instance that Awake sets and GetInstance
 * exposes. GetObj reuses the front entry or instantiates the given prefab, and RecycleObject
 * deactivates an object and appends it. ResetPool fills the list with maxPoolNum BeatItem copies.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class WhiteBlockObjectPool : MonoBehaviour
{

    public List<GameObject> objPool = new List<GameObject>();
    public bool isMove = true;
    public int maxPoolNum = 40;
    public static WhiteBlockObjectPool objectPoolInstance;
    private void Awake()
    {
        objectPoolInstance = this;
    }
    public static WhiteBlockObjectPool GetInstance
    {
        get
        {
            return objectPoolInstance;
        }
        set
        {
            objectPoolInstance = value;
        }
    }

    public GameObject GetObj(GameObject obj, Transform parentTrans)
    {
        GameObject beatObj;
        // With an empty pool a new copy of obj is returned. Otherwise the front object is
        // reactivated and removed. Either way it is placed under parentTrans with a reset transform.
        if (objPool.Count == 0)
        {
            beatObj = Instantiate(obj);
            SetObjectParent(beatObj, parentTrans);
            return beatObj;
        }
        else
        {
            beatObj = objPool[0];
            beatObj.SetActive(true);
            objPool.RemoveAt(0);
            SetObjectParent(beatObj, parentTrans);
            return beatObj;
        }
    }

    public void RecycleObject(GameObject obj)
    {
        // The object is deactivated before it is queued, so every idle entry is inactive.
        obj.SetActive(false);
        objPool.Add(obj);
    }

    /// <summary>
    /// 设置拍子对象的父类对象
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="parentTrans"></param>
    private void SetObjectParent(GameObject obj, Transform parentTrans)
    {
        obj.transform.SetParent(parentTrans);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// 重置对象池
    /// </summary>
    public void ResetPool()
    {
        // Each call adds maxPoolNum copies under this transform without clearing the list first.
        GameObject beatItem = Resources.Load("AIGame/Prefabs/BeatItem") as GameObject;
        for (int i = 0; i < maxPoolNum; i++)
        {
            GameObject beatObj = Instantiate(beatItem);
            beatObj.transform.SetParent(transform);
            beatObj.transform.localPosition = Vector3.zero;
            beatObj.transform.localScale = Vector3.one;
            beatObj.transform.localRotation = Quaternion.identity;
            RecycleObject(beatObj);
        }
    }
}
