// Stand-in for the Unity engine's UI Mask component (UnityEngine.UI): marks the area that clips its children;
// nothing is clipped on screen.
using System;

namespace UnityEngine.UI
{
    public class Mask : MonoBehaviour
    {
        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }
}
