// Stand-in for UnityEngine.Input (Unity engine): no device is attached, so nothing is pressed until a
// device sets the state with SetKey / SetMouseButton / mousePosition; each frame takes a snapshot of it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Tab = 9, Escape = 27, I = 105, P = 112, U = 117, Y = 121, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, F5 = 286, F9 = 290 }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        private const int Mouse0 = 323;
        private static readonly HashSet<int> _state = new HashSet<int>();
        private static HashSet<int> _now = new HashSet<int>(), _before = new HashSet<int>();

        /// <summary>
        /// Settable here so a device can move the pointer; in Unity it is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static int touchCount => 0;

        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

        public static void SetKey(KeyCode key, bool pressed) => Set((int)key, pressed);

        public static void SetMouseButton(int button, bool pressed) => Set(Mouse0 + button, pressed);

        private static void Set(int code, bool pressed)
        {
            if (pressed) _state.Add(code); else _state.Remove(code);
        }

        internal static void NextFrame()
        {
            _before = _now;
            _now = new HashSet<int>(_state);
        }

        public static bool anyKey => _now.Count > 0;

        public static bool GetKey(KeyCode key) => _now.Contains((int)key);

        public static bool GetKeyDown(KeyCode key) => _now.Contains((int)key) && !_before.Contains((int)key);

        public static bool GetKeyUp(KeyCode key) => !_now.Contains((int)key) && _before.Contains((int)key);

        public static bool GetMouseButton(int button) => GetKey((KeyCode)(Mouse0 + button));

        public static bool GetMouseButtonDown(int button) => GetKeyDown((KeyCode)(Mouse0 + button));

        public static bool GetMouseButtonUp(int button) => GetKeyUp((KeyCode)(Mouse0 + button));
    }
}
