/*
 * Reuses scene objects by name. GetObj returns an inactive pooled instance when one exists;
 * otherwise it instantiates a prefab cached from Resources. RecycleObj deactivates an object and
 * files it under its GameObject name. Because GetObj names new instances after their key, recycled
 * objects return to the list they came from.
 */
using System.Collections.Generic;
using UnityEngine;

public class DancingballObjectPool
{
    private static DancingballObjectPool instance;
    private Dictionary<string, List<GameObject>> pool;
    private Dictionary<string, GameObject> prefabs;

    private DancingballObjectPool()
    {
        pool = new Dictionary<string, List<GameObject>>();
        prefabs = new Dictionary<string, GameObject>();
    }

    /// <summary>
    /// The pool is created on the first call and shared after that.
    /// </summary>
    public static DancingballObjectPool GetInstance()
    {
        if (instance == null)
        {
            instance = new DancingballObjectPool();
        }
        return instance;
    }

    public GameObject GetObj(string objName)
    {
        GameObject gameObj = null;
        // Takes the instance at index 0, the earliest recycled, and removes it from the list so it
        // is not handed out twice.
        if (pool.ContainsKey(objName) && pool[objName].Count > 0)
        {
            gameObj = pool[objName][0];
            gameObj.SetActive(true);
            pool[objName].Remove(gameObj);
            return gameObj;
        }

        GameObject prefab = null;
        if (prefabs.ContainsKey(objName))
        {
            prefab = prefabs[objName];
        }
        else
        {
            // An unregistered name loads from "Prefabs/" plus the name, so "Ball" loads
            // "Prefabs/Ball", and the prefab stays cached.
            prefab = Resources.Load<GameObject>("Prefabs/" + objName);
            prefabs.Add(objName, prefab);
        }
        gameObj = GameObject.Instantiate(prefab);
        gameObj.name = objName;
        return gameObj;
    }

    /// <summary>
    /// Drops the references only; pooled instances are not destroyed.
    /// </summary>
    public void Clear()
    {
        pool = new Dictionary<string, List<GameObject>>();
        prefabs = new Dictionary<string, GameObject>();
    }

    /// <summary>
    /// Acts only when the prefab is registered. It destroys the inactive pooled instances, while
    /// active ones stay in the scene.
    /// </summary>
    public void RemovePrefab(string name)
    {
        if (prefabs.ContainsKey(name))
        {
            prefabs.Remove(name);
            if (pool.ContainsKey(name))
            {
                for (int i = 0; i < pool[name].Count; i++)
                {
                    GameObject.Destroy(pool[name][i]);
                }
                pool[name].Clear();
            }
        }
    }

    /// <summary>
    /// The first registration of a name wins, and later calls with another path are ignored.
    /// </summary>
    public void AddPrefab(string name, string path)
    {
        if (!prefabs.ContainsKey(name))
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            prefabs.Add(name, prefab);
        }
    }

    public void RecycleObj(GameObject obj)
    {
        obj.SetActive(false);
        if (pool.ContainsKey(obj.name))
        {
            pool[obj.name].Add(obj);
        }
        else
        {
            pool.Add(obj.name, new List<GameObject>() {obj} );
        }
    }

}
