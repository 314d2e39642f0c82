// Stand-in for Unity's Input. The Player or a test sets its state: keys held or pressed, the mouse position and
// buttons. A press is seen by GetKeyDown/GetMouseButtonDown in the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8,
        Alpha1 = 49, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, C = 99, M = 109, N = 110, X = 120, Z = 122,
        Keypad1 = 257, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3];
        static readonly bool[] mouseDown = new bool[3];

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }

        /// <summary>Holds a key down (true) or lets it go (false).</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) released.Add(key);
        }

        /// <summary>A key pressed for one frame: down now, let go at the end of the next frame.</summary>
        public static void PressKey(KeyCode key) { SetKey(key, true); released.Add(key); }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !mouseHeld[button]) mouseDown[button] = true;
            mouseHeld[button] = pressed;
        }

        internal static void EndFrame()
        {
            down.Clear();
            foreach (KeyCode k in released) held.Remove(k);
            released.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = false;
        }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); released.Clear();
            for (int i = 0; i < 3; i++) { mouseHeld[i] = false; mouseDown[i] = false; }
            mousePosition = Vector3.zero;
        }
    }
}
