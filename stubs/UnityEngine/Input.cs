// Stand-in for the Unity engine: Input, KeyCode and touches. Input answers from a state that
// a test sets, as a keyboard, mouse or touch screen would: keys (mouse buttons are the keys
// Mouse0, Mouse1...) go down with PressKey and up with ReleaseKey; GetKeyDown is true during
// the next frame that runs. The mouse position, scroll, axes and touches are held as set.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static bool touchPressureSupported { get; set; }

        // The state of a test's keyboard and mouse; a change is seen by the frame that runs next.
        public static void PressKey(KeyCode key)
        {
            if (held.Add(key)) downFrame[key] = Time.frameCount + 1;
        }
        public static void ReleaseKey(KeyCode key) { held.Remove(key); }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return downFrame.TryGetValue(key, out int f) && f == Time.frameCount; }
        // A finger on the screen holds the left button too, as the engine's mouse simulation with touches does.
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button) || button == 0 && touches.Length > 0; }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static float GetAxisRaw(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }

        // No joystick is attached to the stand-in.
        public static string[] GetJoystickNames() { return new string[0]; }

        // As in the engine: axes go back to zero and no key counts as held.
        public static void ResetInputAxes()
        {
            axes.Clear();
            held.Clear();
            downFrame.Clear();
        }

        internal static void Reset()
        {
            ResetInputAxes();
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
            touches = new Touch[0];
            GameControllerPlugin.Reset(); // no pad connected
        }
    }

    // The engine's key codes that the scripts name (in code or as bind names parsed with Enum.Parse).
    public enum KeyCode
    {
        Tab = 9,
        Escape = 27,
        Space = 32,
        A = 97, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, N = 110, Q = 113,
        R = 114, S = 115, U = 117, W = 119, X = 120, Y = 121,
        F8 = 289, F9 = 290,
        LeftShift = 304,
        Mouse0 = 323, Mouse1 = 324
    }

    public enum TouchPhase { Began, Moved, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
    }
}
