/*
 * Keeps named pools of Unity Objects for reuse. createPool makes `size` copies of a template and
 * parks them under a shared root GameObject. Reading the indexer pops one, or instantiates an
 * extra copy when the stack is empty. Assigning through the indexer returns an object: it is
 * deactivated and stacked while there is room, and destroyed otherwise. getInstance hands out the
 * single instance that is created when the type loads.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 对象池 ccNode
/// </summary>
public class ObjectPool
{
    /// <summary>
    /// Idle objects waiting to be handed out, per pool name.
    /// </summary>
    private readonly Dictionary<string, Stack<Object>> stackDict;
    /// <summary>
    /// The template each pool copies, both when it is created and when it runs empty.
    /// </summary>
    private readonly Dictionary<string, Object> objDict;
    /// <summary>
    /// The most objects a pool keeps when they are handed back. It does not limit how many can be
    /// handed out.
    /// </summary>
    private readonly Dictionary<string, int> sizeDict;

    private static readonly ObjectPool _eagerInstance = new ObjectPool();
    private static volatile ObjectPool _lazyInstance;
    private static object _lock = new object();

    private ObjectPool()
    {
        stackDict = new Dictionary<string, Stack<Object>>();
        objDict = new Dictionary<string, Object>();
        sizeDict = new Dictionary<string, int>();
    }

    private static ObjectPool getEagerInstance() { return _eagerInstance; }

    private static ObjectPool getLazyInstance()
    {
        if (_lazyInstance == null)
        {
            lock (_lock)
            {
                if (_lazyInstance == null) _lazyInstance = new ObjectPool();
            }
        }

        return _lazyInstance;
    }

    public static ObjectPool getInstance() { return getEagerInstance(); }

    public GameObject rootObject;

    /// <summary>
    /// The root is created lazily on first use and reused afterwards.
    /// </summary>
    public GameObject getPoolRootObject()
    {
        if (rootObject == null)
        {
            rootObject = new GameObject();
            rootObject.name = "ObjectPoolRoot";
        }

        return rootObject;
    }

    public delegate T CreateDelegate<T>();


    public void createPool<T>(string name, int size, T obj) where T : Object
    {
        if (hasPool(name)) stackDict[name].Clear();

        // The template itself is also moved under the root when it is a GameObject.
        stackDict[name] = new Stack<Object>(size);
        sizeDict[name] = size;
        objDict[name] = obj;

        var tmpTar = objDict[name] as GameObject;
        if (tmpTar != null) tmpTar.transform.SetParent(getPoolRootObject().transform, false);

        for (var i = 0; i < size; i++)
        {
            Object temp = Object.Instantiate<T>(obj);
            temp.name = name;
            var tmpGO = temp as GameObject;
            if (tmpGO != null)
            {
                // Copies from these four pools stay active while they sit in the pool. All others
                // start deactivated.
                if (name != "lyricsNode" && name != "chordNameNode" && name != "nsChordNameNode" && name != "mnChordNameNode") tmpGO.SetActive(false);
                tmpGO.transform.SetParent(rootObject.transform, false);
            }

            stackDict[name].Push(temp);
        }
    }

    public bool hasPool(string name) { return stackDict.ContainsKey(name); }

    /// <summary>
    /// Reading an unknown name gives null. For a pool of size 10 with all 10 out, the next read
    /// logs "left count 0 / 10" and instantiates an 11th copy from the template.
    /// </summary>
    public Object this[string name]
    {
        get
        {
            Object tmpObj = null;
            var tmpLeftCount = 0;
            if (stackDict.ContainsKey(name))
            {
                var stack = stackDict[name];
                tmpLeftCount = stack.Count;
                if (tmpLeftCount != 0)
                {
                    tmpObj = stack.Pop();
                    var tmpGO = tmpObj as GameObject;
                    if (tmpGO != null) tmpGO.SetActive(true);
                }
                else
                {
                    Debug.LogWarning($"ObjectPool get [{name}] left count {tmpLeftCount} / {sizeDict[name]}");
                    tmpObj = Object.Instantiate(objDict[name]);
                    var tmpGO = tmpObj as GameObject;
                    if (tmpGO != null) tmpGO.SetActive(true);
                    tmpObj.name = name;
                }
            }

            return tmpObj;
        }
        set
        {
            var tmpLeftCount = 0;
            // Returned names are folded onto their base pool, so "ccNode_3" goes back to "ccNode"
            // and "imageNode7" to "imageNode".
            if (name.StartsWith("ccNode")) name = "ccNode";
            if (name.StartsWith("imageNode")) name = "imageNode";

            if (stackDict.ContainsKey(name))
            {
                var stack = stackDict[name];
                tmpLeftCount = stack.Count;
                // With size 10 and 10 objects already stacked, the returned object is destroyed
                // immediately instead of stacked. A name with no pool is destroyed as well.
                if (tmpLeftCount < sizeDict[name])
                {
                    var go = value as GameObject;
                    if (go != null) go.SetActive(false);

                    if (name == "ccNode") go.setScale(1f);

                    // Kills any DOTween animation on the node's Image so that it does not keep
                    // running while pooled.
                    if (name == "imageNode" || name.StartsWith("noteNumNode")) go.GetComponent<UnityEngine.UI.Image>().DOKill();
                    stack.Push(value);
                }
                else
                {
                    Object.DestroyImmediate(value);
                }
            }
            else
            {
                Object.DestroyImmediate(value);
            }
        }
    }

    /// <summary>
    /// Destroys the stacked objects and every template, and drops the names, so hasPool returns
    /// false and reading gives null until createPool runs again. Objects currently handed out are
    /// left alone.
    /// </summary>
    public void clear()
    {
        foreach (var item in stackDict)
        {
            var stack = item.Value;
            while (stack.Count != 0)
            {
                var obj = stack.Pop();
                Object.DestroyImmediate(obj);
            }
        }

        foreach (var item in objDict) Object.DestroyImmediate(item.Value);
        stackDict.Clear();
        objDict.Clear();
    }
}
