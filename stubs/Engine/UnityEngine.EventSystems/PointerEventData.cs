// Stand-in for the Unity engine's PointerEventData (UnityEngine.EventSystems): a pointer's screen position for a
// UI raycast.
using System;

namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }
}
