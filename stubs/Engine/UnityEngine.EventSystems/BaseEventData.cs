// Stand-in for the Unity engine's BaseEventData (UnityEngine.EventSystems): the event data handed to UI handlers;
// it carries nothing the game reads.
using System;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
