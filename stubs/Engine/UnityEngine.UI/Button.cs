// Stand-in for the Unity engine's UI Button component (UnityEngine.UI): holds its click event; the host presses
// it by invoking onClick.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
