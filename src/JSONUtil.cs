/*
 * Reads JSON text from StreamingAssets or an absolute path and copies SimpleJSON arrays into typed
 * C# arrays. It also wraps arrays in a serializable class, because Unity's JsonUtility cannot read
 * or write a bare top-level array. The wrapper's field name becomes the JSON key: "items" for
 * FromJson and ToJson, "resources" for ToResJson.
 */
using System;
using System.IO;
using SimpleJSON;
using UnityEngine;

public class JSONUtil
{
    /// <summary>
    /// Serializes as {"resources":[...]} for ToResJson.
    /// </summary>
    [Serializable]
    private class Res<T>
    {
        public T[] resources;
    }

    /// <summary>
    /// With absPath false the name is joined to streamingAssetsPath with "/". A missing file
    /// returns null rather than throwing.
    /// </summary>
    public static string LoadJsonFromFile(string fileName, bool absPath = false)
    {
        var jsonPath = fileName;
        if (!absPath) jsonPath = Application.streamingAssetsPath + "/" + fileName;

        if (!File.Exists(jsonPath)) return null;

        var reader = new StreamReader(jsonPath);
        if (reader == null) return null;

        var json = reader.ReadToEnd();
        reader.Close();
        return json;
    }

    /// <summary>
    /// Each element is read through AsArray, so the result is jagged and keeps each inner length:
    /// [[1,2],[3]] becomes {{1,2},{3}}. This method, ConvertStringArrArr, ConvertSByteArr,
    /// ConvertFloatArr and ConvertDoubleArr read Count with no null check, so callers must pass a
    /// non-null array.
    /// </summary>
    public static int[][] ConvertIntArrArr(JSONArray jsonArray)
    {
        var jsonCount = jsonArray.Count;
        var resultArr = new int[jsonCount][];
        for (var i = 0; i < jsonCount; i++)
        {
            var tmpArr = jsonArray[i].AsArray;
            var innerCount = tmpArr.Count;
            var tmpIntArr = new int[innerCount];
            for (var n = 0; n < innerCount; n++) tmpIntArr[n] = tmpArr[n].AsInt;

            resultArr[i] = tmpIntArr;
        }

        return resultArr;
    }

    public static string[][] ConvertStringArrArr(JSONArray jsonArray)
    {
        var jsonCount = jsonArray.Count;
        var resultArr = new string[jsonCount][];
        for (var i = 0; i < jsonCount; i++)
        {
            var tmpArr = jsonArray[i].AsArray;
            var innerCount = tmpArr.Count;
            var tmpStringArr = new string[innerCount];
            // Relies on SimpleJSON's implicit conversion from a node to its string value.
            for (var n = 0; n < innerCount; n++) tmpStringArr[n] = tmpArr[n];

            resultArr[i] = tmpStringArr;
        }

        return resultArr;
    }

    /// <summary>
    /// Null input gives null here, and likewise in ConvertByteArr. ConvertIntArr also treats a JSON
    /// null node as null.
    /// </summary>
    public static string[] ConvertStringArr(JSONArray jsonArray)
    {
        if (jsonArray == null) return null;

        var jsonCount = jsonArray.Count;
        var resultArr = new string[jsonCount];
        for (var i = 0; i < jsonCount; i++) resultArr[i] = jsonArray[i];

        return resultArr;
    }

    public static byte[] ConvertByteArr(JSONArray jsonArray)
    {
        if (jsonArray == null) return null;
        var jsonCount = jsonArray.Count;
        var resultArr = new byte[jsonCount];
        // In the default unchecked context the cast keeps the low 8 bits: 300 becomes 44 and -1
        // becomes 255.
        for (var i = 0; i < jsonCount; i++) resultArr[i] = (byte)jsonArray[i].AsInt;

        return resultArr;
    }

    public static sbyte[] ConvertSByteArr(JSONArray jsonArray)
    {
        var jsonCount = jsonArray.Count;
        var resultArr = new sbyte[jsonCount];
        // Values outside -128..127 wrap around, so 200 becomes -56.
        for (var i = 0; i < jsonCount; i++) resultArr[i] = (sbyte)jsonArray[i].AsInt;

        return resultArr;
    }

    public static int[] ConvertIntArr(JSONArray jsonArray)
    {
        if (jsonArray == null || jsonArray.IsNull) return null;

        var jsonCount = jsonArray.Count;
        var resultArr = new int[jsonCount];
        for (var i = 0; i < jsonCount; i++) resultArr[i] = jsonArray[i].AsInt;
        return resultArr;
    }

    public static float[] ConvertFloatArr(JSONArray jsonArray)
    {
        var jsonCount = jsonArray.Count;
        var resultArr = new float[jsonCount];
        // Values are read as double and then narrowed to float, which can lose precision.
        for (var i = 0; i < jsonCount; i++) resultArr[i] = (float)jsonArray[i].AsDouble;
        return resultArr;
    }

    public static double[] ConvertDoubleArr(JSONArray jsonArray)
    {
        var jsonCount = jsonArray.Count;
        var resultArr = new double[jsonCount];
        for (var i = 0; i < jsonCount; i++) resultArr[i] = jsonArray[i].AsDouble;
        return resultArr;
    }


    /// <summary>
    /// Expects an object with an "items" key: {"items":[1,2]} with T = int gives [1,2].
    /// </summary>
    public static T[] FromJson<T>(string json)
    {
        var wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.items;
    }

    public static string ToJson<T>(T[] array)
    {
        var wrapper = new Wrapper<T>();
        wrapper.items = array;
        return JsonUtility.ToJson(wrapper);
    }

    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        var wrapper = new Wrapper<T>();
        wrapper.items = array;
        return JsonUtility.ToJson(wrapper, prettyPrint);
    }

    public static string ToResJson<T>(T[] array)
    {
        var wrapper = new Res<T>();
        wrapper.resources = array;
        return JsonUtility.ToJson(wrapper);
    }

    /// <summary>
    /// Serializes as {"items":[...]} and is shared by FromJson and both ToJson overloads.
    /// </summary>
    [Serializable]
    private class Wrapper<T>
    {
        public T[] items;
    }
}
