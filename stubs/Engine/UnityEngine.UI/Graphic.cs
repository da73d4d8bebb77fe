// Stand-in for the Unity engine's UI Graphic (UnityEngine.UI): the base of Text and Image; holds colour and
// raycast flag, nothing is drawn. EventSystem.RaycastAll looks through the active Graphics.
using System;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }
}
