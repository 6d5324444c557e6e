/*
 * A string-keyed event bus. Register adds a delegate to the key's list, creating the list on first
 * use and rejecting a delegate already present. Send calls the key's delegates in registration
 * order with the given arguments and reports whether the key exists. UnRegister removes one
 * delegate or the whole key, and OnRecycled clears every key.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// 有关事件的管理 包括: 添加监听对象 删除 和 触发等
/// </summary>
public class EventManager : Singleton<EventManager>
{
    /// <summary>
    /// 事件传递的方法
    /// </summary>
    public delegate void OnEvent(params object[] param);

    /// <summary>
    /// The initial capacity of 50 only presizes the dictionary; more keys are still accepted.
    /// </summary>
    private Dictionary<string, ListenerWrap> mAllListenerMap = new Dictionary<string, ListenerWrap>(50);

    public bool Register(string key, OnEvent fun)
    {
        ListenerWrap listener;

        if (!mAllListenerMap.TryGetValue(key, out listener))
        {
            listener = new ListenerWrap();
            mAllListenerMap.Add(key, listener);
        }

        // Add fails when an equal delegate is already listed; delegate equality compares both
        // target and method, so the same method on the same instance counts as a duplicate.
        if (listener.Add(fun))
        {
            return true;
        }

        Debug.Log("Already Register Same Event:" + key);
        return false;
    }

    public void UnRegister(string key, OnEvent fun)
    {
        ListenerWrap listener;

        if (mAllListenerMap.TryGetValue(key, out listener))
        {
            listener.Remove(fun);
        }
    }

    public void UnRegister(string key)
    {
        ListenerWrap listener;
        if (mAllListenerMap.TryGetValue(key, out listener))
        {
            listener.RemoveAll();
            listener = null;
            // Once the key is removed, Send for it returns false until something registers again.
            mAllListenerMap.Remove(key);
        }
    }

    /// <summary>
    /// Returns true whenever the key exists, even if every delegate was removed one by one and
    /// nothing is called.
    /// </summary>
    public bool Send(string key, params object[] param)
    {
        ListenerWrap listener;
        if (mAllListenerMap.TryGetValue(key, out listener))
        {
            return listener.Fire(param);
        }

        return false;
    }

    public void OnRecycled()
    {
        mAllListenerMap.Clear();
    }
    
    /// <summary>
    /// 这个类就是对于一个事件，分别对应处理方法的一个链表
    /// </summary>
    private class ListenerWrap
    {
        private LinkedList<OnEvent> mEventList;

        public bool Fire(params object[] param)
        {
            if (mEventList == null)
            {
                return false;
            }

            var node = mEventList.First;
            OnEvent callback = null;
            LinkedListNode<OnEvent> next = null;
            LinkedListNode<OnEvent> stepNext = null;

            while (node != null)
            {
                callback = node.Value;
                // The next node is saved before the call. A handler that removes itself leaves its
                // node's Next null, so the loop falls back to the saved node; a handler appended
                // right after the current one is still reached through node.Next.
                next = node.Next;

                callback(param);

                stepNext = node.Next == null ? next : node.Next;
                node = stepNext;
            }

            return true;
        }

        public bool Add(OnEvent listener)
        {
            if (mEventList == null)
                mEventList = new LinkedList<OnEvent>();

            // Contains scans the whole list, so each Register costs time linear in the number of
            // handlers for that key.
            if (mEventList.Contains(listener))
                return false;

            mEventList.AddLast(listener);
            return true;
        }

        public void Remove(OnEvent listener)
        {
            if (mEventList == null)
                return;
            mEventList.Remove(listener);
        }

        public void RemoveAll()
        {
            if (mEventList == null)
                return;
            mEventList.Clear();
        }
    }
}
