// Stand-in for the Unity engine's RaycastResult (UnityEngine.EventSystems): one UI object hit by a raycast.
using System;

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
