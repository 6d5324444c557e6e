/*
 * Keeps the resource paths of the four white-block prefabs as shared static strings, next to one
 * static GameObject slot; nothing here loads them.
 */
using UnityEngine;

public class WhiteBlockGamePrefabsPathManager {
    public static GameObject gameObj;

    /// <summary>
    /// WhiteBlockManager游戏对象预制件的绝对路径
    /// </summary>
    public static string WhiteBlockBeatGameObjPath = "Prefabs/WhiteBlock/WhiteBlockBeatItem";

    /// <summary>
    /// MoveBG游戏对象预制件的绝对路径
    /// </summary>
    public static string MoveBGGameObjPath = "Prefabs/WhiteBlock/MoveBGItem";

    /// <summary>
    /// WhiteBlockNote游戏对象预制件的绝对路径
    /// </summary>
    public static string WhiteBlockNoteGameObjPath = "Prefabs/WhiteBlock/WhiteBlockNoteItem";

    /// <summary>
    /// 行数检测器预制件的绝对路径
    /// </summary>
    public static string CheckNoteGameObjPath = "Prefabs/WhiteBlock/CheckNoteItem";
}
