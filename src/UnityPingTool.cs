/*
 * Lazily created, scene-persistent helper that pings an IP in a coroutine and reports the domain,
 * the IP and ping.time to a callback. SendPing returns silently for an empty IP or a null callback
 * and reports -1 at once when the device has no network. Otherwise it starts PingConnect, which
 * polls every 0.1 s and stops after roughly s_timeout seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityPingTool : MonoBehaviour
{

    static private UnityPingTool _instance = null;

    static private int s_timeout = 3;//超时时长 秒

    static public UnityPingTool Instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject();
                gameObject.name = "UnityPingTool";
                _instance = gameObject.AddComponent<UnityPingTool>();
                DontDestroyOnLoad(gameObject);
            }
            return _instance;
        }
    }

    public void SendPing(string domain,  string ip, System.Action<string,string,int> callback)
    {
        if (string.IsNullOrEmpty(ip))
        {
            //不进行检测的文件
            return;
        }

        if (null == callback)
        {
            //不需要回调
            return;
        }

        //检测网络是否连接
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            callback(domain, ip, -1);
            return;
        }

        //检测耗时相对比较长，使用协程
        StartCoroutine(PingConnect(domain, ip, callback));
    }

    IEnumerator PingConnect(string domain, string ip, System.Action<string, string, int> callback)
    {
        Ping ping = new Ping(ip);

        int addTime = 0;
        // With s_timeout at 3 this is 30; the counter must exceed 30, so the timeout branch runs
        // on the 32nd wait, about 3.2 s in.
        int requestCount = s_timeout * 10;

        while (!ping.isDone)
        {
            yield return new WaitForSeconds(0.1f);
            if (addTime > requestCount)
            {
                //超时
                addTime = 0;
                if (null != callback)
                {
                    // On timeout the callback gets whatever ping.time holds for the unfinished
                    // ping, and the ping is destroyed before the coroutine ends.
                    callback(domain,ip, ping.time);
                }
                ping.DestroyPing();

                yield break;
            }
            else
            {
                addTime++;
            }
        }

        //检测完成，回调
        if (ping.isDone)
        {

            // A finished ping reports its measured time and is destroyed, so each started
            // coroutine calls back exactly once.
            if (null != callback)
            {
                callback(domain, ip, ping.time);
            }
            ping.DestroyPing();

            yield return null;
        }
    }
}
