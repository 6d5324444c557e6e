/*
 * Null-checks a Transform through Unity's overloaded ==, which also treats destroyed objects as
 * null.
 */
using UnityEngine;

public static class TransformPanelExtend
{
    public static bool IsNull(this Transform trans)
    {
        if (trans == null) return true;
        return false;
    }
}
