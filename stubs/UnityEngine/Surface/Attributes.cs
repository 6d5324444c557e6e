// Stand-in for UnityEngine's inspector/serialization attributes and AOT.MonoPInvokeCallback.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    /// <summary>
    /// Both constructors drop their arguments here, whereas Unity's SpaceAttribute keeps the given
    /// height in a readonly height field.
    /// </summary>
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Class, Inherited = false)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
        public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
    }
    /// <summary>
    /// Both constructors drop the menu name and order here, whereas Unity's AddComponentMenu keeps
    /// them for the component menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    /// <summary>
    /// The item name is dropped here, whereas Unity's ContextMenu keeps it as the menu item path.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }
}

namespace UnityEngine.Assertions
{
    // Stand-in for UnityEngine.Assertions.Assert: a failed assertion is logged as an error.
    public static class Assert
    {
        public static bool raiseExceptions = false;
        static void Fail(string message, string user)
        {
            string text = "Assertion failed. " + message + (string.IsNullOrEmpty(user) ? "" : "\n" + user);
            if (raiseExceptions) throw new AssertionException(text, user);
            Debug.LogError(text);
        }
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        public static void IsNull(object value, string message = null) { if (!IsNullLike(value)) Fail("Value was not Null", message); }
        public static void IsNotNull(object value, string message = null) { if (IsNullLike(value)) Fail("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null) { if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are not equal. Expected: " + expected + " == " + actual, message); }
        public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are equal. Expected: " + expected + " != " + actual, message); }
        static bool IsNullLike(object v) => v == null || v is Object o && o == null;
    }
    public class AssertionException : System.Exception
    {
        public AssertionException(string message, string userMessage) : base(message) { }
    }
}
