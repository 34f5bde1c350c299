// Plain stand-in for Unity's engine (not Unity itself): input that the host holds for each frame,
// the cursor, time, the log and gizmos.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        A, D, R, S, W, Escape, LeftShift, Mouse0, Mouse1
    }

    public static class Input
    {
        // Set by the host: the keys and buttons held, those that went down this frame, and the
        // mouse's movement this frame.
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static Vector2 mouse;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? mouse.x : axisName == "Mouse Y" ? mouse.y : 0f;
    }

    public enum CursorLockMode
    {
        None, Locked
    }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Time
    {
        public static float deltaTime => fixedDeltaTime;
        public static float fixedDeltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
