// Stand-in for UnityEngine's Input; Unity is not on this machine, so the host or a test sets the input state (Set* and mousePosition).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>
    /// State set between frames applies to the next frame: GetXDown/GetXUp are true during the one frame
    /// after the change (Time.frameCount + 1 at the time of the Set call), GetX while held.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<object> held = new HashSet<object>();
        static readonly Dictionary<object, int> downFrame = new Dictionary<object, int>();
        static readonly Dictionary<object, int> upFrame = new Dictionary<object, int>();

        /// <summary>
        /// Settable here so the host can move the mouse; Unity's mousePosition is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static void SetKey(KeyCode key, bool down) { Set(key, down); }
        public static void SetMouseButton(int button, bool down) { Set(KeyCode.Mouse0 + button, down); }
        public static void SetButton(string buttonName, bool down) { Set(buttonName, down); }

        static void Set(object key, bool down)
        {
            if (down ? !held.Add(key) : !held.Remove(key)) return;
            (down ? downFrame : upFrame)[key] = Time.frameCount + 1;
        }
        static bool Edge(Dictionary<object, int> frames, object key) => frames.TryGetValue(key, out int f) && f == Time.frameCount;

        public static bool GetKeyDown(KeyCode key) => Edge(downFrame, key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => Edge(downFrame, KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => Edge(upFrame, KeyCode.Mouse0 + button);
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
    }
}
