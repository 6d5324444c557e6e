// Stand-in for Unity's touch input module: the host's pointer commands become UI events, dispatched as Unity's module does.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// One touch (pointerId 0) driven by the host. The object named by a command is taken to be what the
    /// touch hits (the raycast result); objects that could not be hit (inactive, or under a CanvasGroup that
    /// does not block raycasts) receive nothing and the call returns false.
    /// press  : enter (exit/enter chains), pointer down up the hierarchy, potential drag.
    /// release: pointer up to the pressed object, click when released over the same click handler, end drag,
    ///          then exit (a lifted finger leaves).
    /// </summary>
    public static class HostInput
    {
        static PointerEventData s_Data;
        static bool s_Pressed;
        static GameObject s_LastUp;
        static int s_LastUpFrame = -10;
        public static PointerEventData Pointer => s_Data ?? (s_Data = NewData());
        public static bool IsPressed => s_Pressed;
        static PointerEventData NewData() => new PointerEventData(EventSystem.current) { pointerId = 0, button = PointerEventData.InputButton.Left };

        /// <summary>Whether a touch could hit go: active, and no enclosing CanvasGroup turns raycasts off.</summary>
        public static bool IsHittable(GameObject go) => go != null && go.activeInHierarchy && CanvasGroup.Allows(go, g => g.blocksRaycasts);

        /// <summary>The screen point used for go: its world position (on an overlay canvas that is its screen position).</summary>
        public static Vector2 ScreenPoint(GameObject go) => go != null ? (Vector2)go.transform.position : Vector2.zero;

        static void SetRaycast(PointerEventData d, GameObject go, Vector2 pos)
        {
            d.pointerCurrentRaycast = go == null ? default(RaycastResult) : new RaycastResult { gameObject = go, screenPosition = pos, worldPosition = go.transform.position };
        }

        static bool Check(GameObject go, string what)
        {
            if (IsHittable(go)) return true;
            Debug.Log("[input] " + what + ": " + (go == null ? "no object" : go.name + " cannot be touched (inactive or raycasts blocked)"));
            return false;
        }

        /// <summary>The finger moves onto go (pressed or not): exit/enter events, and a drag when pressed.</summary>
        public static bool Enter(GameObject go) => Enter(go, ScreenPoint(go));
        public static bool Enter(GameObject go, Vector2 position)
        {
            if (!Check(go, "enter")) return false;
            var d = Pointer;
            Move(d, go, position);
            return true;
        }

        /// <summary>The finger leaves go (to nothing).</summary>
        public static bool Exit(GameObject go)
        {
            var d = Pointer;
            if (go != null && d.pointerEnter == null)
            {   // not entered through us: treat go's chain as hovered
                for (var t = go.transform; t != null; t = t.parent) d.hovered.Add(t.gameObject);
                d.pointerEnter = go;
            }
            HandlePointerExitAndEnter(d, null);
            SetRaycast(d, null, d.position);
            return true;
        }

        /// <summary>The finger touches go.</summary>
        public static bool Down(GameObject go) => Down(go, ScreenPoint(go));
        public static bool Down(GameObject go, Vector2 position)
        {
            if (!Check(go, "down")) return false;
            if (s_Pressed) Up(Pointer.pointerEnter);
            var d = Pointer;
            d.Reset();
            d.position = position; d.delta = Vector2.zero; d.pressPosition = position;
            SetRaycast(d, go, position);
            d.pointerPressRaycast = d.pointerCurrentRaycast;
            d.eligibleForClick = true; d.dragging = false; d.useDragThreshold = true;
            s_Pressed = true;

            var es = EventSystem.current;
            if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(go) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, d);

            if (d.pointerEnter != go) HandlePointerExitAndEnter(d, go);

            var pressed = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            float now = Time.unscaledTime;
            if (pressed == d.lastPress && now - d.clickTime < 0.3f) d.clickCount++; else d.clickCount = 1;
            d.clickTime = now;
            d.pointerPress = pressed;
            d.rawPointerPress = go;
            d.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (d.pointerDrag != null) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.initializePotentialDrag);
            return true;
        }

        /// <summary>The finger lifts over go (null: over nothing).</summary>
        public static bool Up(GameObject go) => Up(go, go != null ? ScreenPoint(go) : Pointer.position);
        public static bool Up(GameObject go, Vector2 position)
        {
            var d = Pointer;
            if (!s_Pressed) { Debug.Log("[input] up: no touch is down"); return false; }
            if (go != null && !IsHittable(go)) go = null;
            d.delta = position - d.position; d.position = position;
            SetRaycast(d, go, position);
            s_Pressed = false;

            ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (d.pointerPress != null && d.pointerPress == clickHandler && d.eligibleForClick)
                ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerClickHandler);
            else if (d.pointerDrag != null && d.dragging)
                ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.dropHandler);
            d.eligibleForClick = false;
            d.pointerPress = null;
            d.rawPointerPress = null;
            if (d.pointerDrag != null && d.dragging) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
            d.dragging = false;
            d.pointerDrag = null;

            s_LastUp = d.pointerEnter ?? go; s_LastUpFrame = Time.frameCount;
            // a lifted finger leaves what it was over
            ExecuteEvents.ExecuteHierarchy(d.pointerEnter, d, ExecuteEvents.pointerExitHandler);
            d.pointerEnter = null;
            d.hovered.Clear();
            SetRaycast(d, null, position);
            return true;
        }

        /// <summary>A tap: down and up on go (enter, down, up, click, exit).</summary>
        public static bool Click(GameObject go)
        {
            if (!Down(go)) return false;
            return Up(go);
        }

        /// <summary>While pressed, the finger moves by delta in steps (drag events to the drag handler).</summary>
        public static bool Drag(Vector2 delta, int steps = 5)
        {
            var d = Pointer;
            if (!s_Pressed) { Debug.Log("[input] drag: no touch is down"); return false; }
            steps = Math.Max(1, steps);
            var over = d.pointerCurrentRaycast.gameObject;
            for (int i = 0; i < steps; i++) Move(d, over, d.position + delta / steps);
            return true;
        }

        /// <summary>Typing into the InputField at go (or its parents): the keyboard gives the whole text, then closes.</summary>
        public static bool Type(GameObject go, string text)
        {
            var field = go != null ? go.GetComponentInParent<InputField>() : null;
            if (field == null) { Debug.Log("[input] type: " + (go == null ? "no object" : go.name) + " has no InputField"); return false; }
            if (!Check(field.gameObject, "type")) return false;
            if (!field.isFocused) Click(field.gameObject);
            if (!field.isFocused) { Debug.Log("[input] type: " + field.name + " does not take input"); return false; }
            field.KeyboardInput(text ?? "", true);
            return true;
        }

        static void Move(PointerEventData d, GameObject go, Vector2 position)
        {
            d.delta = position - d.position;
            d.position = position;
            SetRaycast(d, go, position);
            HandlePointerExitAndEnter(d, go);
            if (!s_Pressed || d.pointerDrag == null) return;
            if (!d.dragging)
            {
                var es = EventSystem.current;
                float threshold = es != null ? es.pixelDragThreshold : 10;
                if (d.useDragThreshold && (d.pressPosition - d.position).sqrMagnitude < threshold * threshold) return;
                ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.beginDragHandler);
                d.dragging = true;
            }
            if (d.pointerPress != d.pointerDrag)
            {
                ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
                d.eligibleForClick = false;
                d.pointerPress = null;
                d.rawPointerPress = null;
            }
            ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
        }

        static GameObject FindCommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null) return null;
            for (var t1 = a.transform; t1 != null; t1 = t1.parent)
                for (var t2 = b.transform; t2 != null; t2 = t2.parent)
                    if (t1 == t2) return t1.gameObject;
            return null;
        }

        // Exit to the objects left (up to the common ancestor), enter to the objects newly under the finger.
        static void HandlePointerExitAndEnter(PointerEventData d, GameObject newEnter)
        {
            if (newEnter == null || d.pointerEnter == null)
            {
                foreach (var h in d.hovered.ToArray()) ExecuteEvents.Execute(h, d, ExecuteEvents.pointerExitHandler);
                d.hovered.Clear();
                if (newEnter == null) { d.pointerEnter = null; return; }
            }
            if (d.pointerEnter == newEnter && newEnter != null) return;
            var common = FindCommonRoot(d.pointerEnter, newEnter);
            if (d.pointerEnter != null)
            {
                for (var t = d.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (common != null && common.transform == t) break;
                    ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerExitHandler);
                    d.hovered.Remove(t.gameObject);
                }
            }
            d.pointerEnter = newEnter;
            for (var t = newEnter.transform; t != null && t.gameObject != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerEnterHandler);
                d.hovered.Add(t.gameObject);
            }
        }

        static bool IsUI(GameObject go) => go != null && go.activeInHierarchy && go.GetComponentInParent<Canvas>() != null;
        /// <summary>EventSystem.IsPointerOverGameObject: the touch is on a UI object, or one was lifted from it in this or the last frame.</summary>
        public static bool IsOverUI()
        {
            var d = Pointer;
            if (IsUI(d.pointerEnter) || IsUI(d.pointerPress)) return true;
            return Time.frameCount - s_LastUpFrame <= 1 && IsUI(s_LastUp);
        }

        /// <summary>Forget the touch (e.g. when the host loads a new start scene).</summary>
        public static void Reset() { s_Data = null; s_Pressed = false; s_LastUp = null; s_LastUpFrame = -10; }
    }
}
