using UnityEngine;

/// <summary>
/// Called for a touch phase of one touch, with the touch position in world space.
/// </summary>
public delegate void TouchEventDelegate(int touchIndex, TouchType touchType, Vector3 position);
