// Stand-in for the Unity engine's UnityAction delegates (UnityEngine.Events): the listener types of UnityEvent.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}
