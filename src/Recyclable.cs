using System;
using UnityEngine;

/// <summary>
/// Base of the pooled objects of a RecycleQueue. A recycled object waits inactive off screen; a
/// spawned one is active where its user puts it. OnRecycle tells the queue that the object is back.
/// </summary>
public abstract class Recyclable : MonoBehaviour
{
    public enum RecycleState
    {
        Recycled,
        Spawned,
    }

    public RecycleState recycleState;
    public Action<Recyclable> OnRecycle;

    /// <summary>
    /// Activates the object first, so overrides calling this before their own work can start
    /// coroutines and particle systems on it.
    /// </summary>
    public virtual void Spawn()
    {
        recycleState = RecycleState.Spawned;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Overrides stop their own work before calling this; the handlers of OnRecycle run last and
    /// see the object's final values.
    /// </summary>
    public virtual void Recycle()
    {
        recycleState = RecycleState.Recycled;
        transform.position = GHConst.POS_OFF_SCREEN;
        gameObject.SetActive(false);

        if (OnRecycle != null)
        {
            OnRecycle(this);
        }
    }
}
