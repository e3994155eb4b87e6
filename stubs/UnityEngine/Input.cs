// Stand-in for Unity's legacy Input: a device whose keys, mouse buttons, named buttons, axes and
// mouse position are set by the host or a test (Set* methods, mousePosition setter). The *Down/*Up
// queries are true during the one frame (Engine.Step) after the state changed.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        sealed class Switches<T>
        {
            readonly HashSet<T> held = new HashSet<T>(), pendingDown = new HashSet<T>(), pendingUp = new HashSet<T>();
            HashSet<T> down = new HashSet<T>(), up = new HashSet<T>();

            public void Set(T key, bool pressed)
            {
                if (pressed && held.Add(key)) pendingDown.Add(key);
                else if (!pressed && held.Remove(key)) pendingUp.Add(key);
            }

            public bool Held(T key) { return held.Contains(key); }
            public bool Down(T key) { return down.Contains(key); }
            public bool Up(T key) { return up.Contains(key); }

            public void BeginFrame()
            {
                down = new HashSet<T>(pendingDown);
                up = new HashSet<T>(pendingUp);
                pendingDown.Clear();
                pendingUp.Clear();
            }

            public void Clear()
            {
                held.Clear(); pendingDown.Clear(); pendingUp.Clear(); down.Clear(); up.Clear();
            }
        }

        static readonly Switches<KeyCode> s_Keys = new Switches<KeyCode>();
        static readonly Switches<int> s_Mouse = new Switches<int>();
        static readonly Switches<string> s_Buttons = new Switches<string>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode key, bool pressed) { s_Keys.Set(key, pressed); }
        public static void SetMouseButton(int button, bool pressed) { s_Mouse.Set(button, pressed); }
        public static void SetButton(string name, bool pressed) { s_Buttons.Set(name, pressed); }
        public static void SetAxis(string name, float value) { s_Axes[name] = value; }

        public static bool GetKey(KeyCode key) { return s_Keys.Held(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Down(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Keys.Up(key); }

        public static bool GetMouseButton(int button) { return s_Mouse.Held(button); }
        public static bool GetMouseButtonDown(int button) { return s_Mouse.Down(button); }

        /// <summary>
        /// A button name that was never set reads as not held here, unlike Unity, which throws an
        /// ArgumentException for a button not set up in the Input Manager.
        /// </summary>
        public static bool GetButton(string name) { return s_Buttons.Held(name); }
        public static bool GetButtonDown(string name) { return s_Buttons.Down(name); }

        /// <summary>
        /// An axis that was never set gives 0 here, unlike Unity, which throws an ArgumentException
        /// for an axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string name) { float v; return s_Axes.TryGetValue(name, out v) ? v : 0f; }
        /// <summary>
        /// Gives exactly what GetAxis gives in this stub, since nothing is smoothed here, while
        /// Unity's GetAxis smooths keyboard and joystick axes and GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string name) { return GetAxis(name); }

        internal static void BeginFrame()
        {
            s_Keys.BeginFrame();
            s_Mouse.BeginFrame();
            s_Buttons.BeginFrame();
        }

        internal static void Clear()
        {
            s_Keys.Clear();
            s_Mouse.Clear();
            s_Buttons.Clear();
            s_Axes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
