// Stand-in for UnityEngine.Input (Unity engine API), written for this port: one touch (finger 0, mirrored as
// mouse button 0) and keys, set by the host for each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Only None and Escape exist here, while Unity's KeyCode lists every key.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static bool touching, mouseHeld, mouseDown, mouseUp;
        static Touch touch;
        static Vector3 mouse;
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        /// <summary>
        /// Setting this changes nothing in the stub, which never reports more than one touch. Unity
        /// reports several fingers when it is enabled.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => touching ? 1 : 0;
        public static Touch[] touches => touching ? new[] { touch } : new Touch[0];
        public static Vector3 mousePosition => mouse;

        public static Touch GetTouch(int index)
        {
            if (!touching || index != 0) throw new ArgumentException("Index out of bounds.");
            return touch;
        }

        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        // The host's touch for the coming frame.
        internal static void SetTouch(TouchPhase phase, float x, float y)
        {
            var pos = new Vector2(x, y);
            var delta = touching ? new Vector2(x - touch.position.x, y - touch.position.y) : new Vector2(0, 0);
            if (phase == TouchPhase.Began || !touching) delta = new Vector2(0, 0);
            // tapCount is always 1 here, where Unity counts successive quick taps.
            touch = new Touch { fingerId = 0, position = pos, deltaPosition = delta, phase = phase, tapCount = 1 };
            touching = true;
            mouse = new Vector3(x, y, 0);
            mouseDown = phase == TouchPhase.Began;
            mouseUp = phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
            mouseHeld = !mouseUp;
        }

        internal static void PressKey(KeyCode key)
        {
            held.Add(key);
            down.Add(key);
        }

        // After a frame: edges end, a lifted touch is gone, a held one becomes Stationary, pressed keys come up.
        internal static void EndFrame()
        {
            if (touching)
            {
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) touching = false;
                else { var t = touch; t.phase = TouchPhase.Stationary; t.deltaPosition = new Vector2(0, 0); touch = t; }
            }
            mouseDown = mouseUp = false;
            up.Clear();
            foreach (var k in down) { held.Remove(k); up.Add(k); }
            down.Clear();
        }

        internal static void Reset()
        {
            touching = mouseHeld = mouseDown = mouseUp = false;
            touch = default(Touch);
            mouse = new Vector3(0, 0, 0);
            held.Clear(); down.Clear(); up.Clear();
            multiTouchEnabled = true;
        }
    }
}
