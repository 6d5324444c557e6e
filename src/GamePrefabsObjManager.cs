/*
 * Static holder for a shared GameObject and the guzheng string prefab path.
 */
using UnityEngine;

public class GamePrefabsObjManager {
    public static GameObject gameObj;
    public static string guZhengStringObjPath = "Prefabs/GuZheng/GuZhengString";

    public GamePrefabsObjManager()
    {
    }
}
