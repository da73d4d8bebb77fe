// Stand-in for the Unity engine's Input and Touch: the touches that the host sets for a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Only fingerId, position and phase exist in this stub; Unity's Touch also carries
    /// deltaPosition, deltaTime and tapCount.
    /// </summary>
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly List<Touch> queued = new List<Touch>();
        private static Touch[] current = new Touch[0];

        public static int touchCount { get { return current.Length; } }

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }

        internal static void Queue(Touch touch) { queued.Add(touch); }

        internal static void BeginFrame() {
            current = queued.ToArray();
            queued.Clear();
        }

        internal static void EndFrame() { current = new Touch[0]; }
    }
}
