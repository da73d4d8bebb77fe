// Stand-in for the Unity engine's UI ScrollRect component (UnityEngine.UI): holds its vertical scroll position
// (1 is the top, 0 the bottom); nothing is scrolled on screen.
using System;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
