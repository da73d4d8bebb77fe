using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the screen touches each frame and reports when a touch begins and when it ends, with its
/// position in the world. A touch is known by its finger id from Began to Ended; a cancelled touch
/// is reported as ended. Moves are not reported, only tracked for GetTouchVelocity.
/// </summary>
public class TouchController : Singleton<TouchController>
{
    public Action<int, TouchType, Vector3> touchEvent;

    private Dictionary<int, Vector2> lastPositions = new Dictionary<int, Vector2>();
    private Dictionary<int, Vector2> velocities = new Dictionary<int, Vector2>();

    void Update()
    {
        Touch[] touches = Input.touches;

        for (int i = 0; i < touches.Length; i++)
        {
            Touch touch = touches[i];
            TrackVelocity(touch);

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    SendTouchEvent(touch, TouchType.Began);
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    SendTouchEvent(touch, TouchType.Ended);
                    // Forgotten after the event, so listeners of Ended can still read the velocity.
                    lastPositions.Remove(touch.fingerId);
                    velocities.Remove(touch.fingerId);
                    break;
            }
        }
    }

    /// <summary>
    /// Screen distance per second that the touch moved since the previous frame; zero for a touch
    /// that is not down or has just begun.
    /// </summary>
    public Vector2 GetTouchVelocity(int touchIndex)
    {
        Vector2 velocity;
        if (velocities.TryGetValue(touchIndex, out velocity))
        {
            return velocity;
        }
        return Vector2.zero;
    }

    void TrackVelocity(Touch touch)
    {
        Vector2 lastPosition;
        Vector2 velocity = Vector2.zero;

        if (touch.phase != TouchPhase.Began && Time.deltaTime > 0 && lastPositions.TryGetValue(touch.fingerId, out lastPosition))
        {
            velocity = new Vector2((touch.position.x - lastPosition.x) / Time.deltaTime, (touch.position.y - lastPosition.y) / Time.deltaTime);
        }

        velocities[touch.fingerId] = velocity;
        lastPositions[touch.fingerId] = touch.position;
    }

    void SendTouchEvent(Touch touch, TouchType touchType)
    {
        if (touchEvent == null)
        {
            return;
        }

        Vector3 worldPosition = Singleton<MainCamera>.instance.camera.ScreenToWorldPoint(touch.position);
        touchEvent(touch.fingerId, touchType, worldPosition);
    }
}
