// Stand-in for UnityEngine.Input: key and mouse state that the host or a test sets between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        J = 106, L = 108, R = 114,
        KeypadEnter = 271
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        static readonly HashSet<int> _buttonsHeld = new HashSet<int>(), _buttonsDown = new HashSet<int>(), _buttonsUp = new HashSet<int>();

        /// <summary>Set by the host: the pointer's position in pixels.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        public static bool GetMouseButtonDown(int button) => _buttonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => _buttonsUp.Contains(button);

        /// <summary>Host call: presses or releases a key; GetKeyDown/GetKeyUp hold for the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed) => Set(_held, _down, _up, key, pressed);

        /// <summary>Host call: presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool pressed) => Set(_buttonsHeld, _buttonsDown, _buttonsUp, button, pressed);

        static void Set<T>(HashSet<T> held, HashSet<T> down, HashSet<T> up, T key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
            _buttonsDown.Clear();
            _buttonsUp.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            _held.Clear();
            _buttonsHeld.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
