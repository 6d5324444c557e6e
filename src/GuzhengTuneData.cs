/*
 * Serializable tuning record holding a name, a type, tone resources and tune numbers.
 */
using System;
using UnityEngine;

[Serializable]
public class GuzhengTuneData
{
    //名称
    public String name;
    //类型
    public String type;
    //音资源
    public String[] toneArr;
    public int[] tuneArr;
    public GuzhengTuneData()
    {
    }
}
