/*
 * Serializable guzheng string record: name, type, tone and tune arrays, plus point-position,
 * point-count and number arrays.
 */
using System;
using UnityEngine;

[Serializable]
public class GuZhengStringData
{
    //名称
    public String name;
    //类型
    public String type;

    public String[] toneArr;
    public int[] tuneArr;

    public int[] pointPosIndexArr;
    public int[] pointNumArr;
    public int[] numArr;

    public GuZhengStringData()
    {
    }
}
