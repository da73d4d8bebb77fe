/*
 * Keeps a fixed-size pool of prefab instances. Awake creates objectCount copies off screen,
 * subscribes to each one's OnRecycle and recycles it. GetRecycled spawns and returns the next
 * object in the Recycled state. GetSpawned and GetRandomSpawned look for objects in the Spawned
 * state. All three search round-robin with wraparound. RecycleAll recycles every object still in
 * use and can stop OnObjectRecycled from firing while it does.
 */
using System;
using UnityEngine;

public class RecycleQueue<T> : MonoBehaviour where T : Recyclable
{
    public GameObject gameObjectContainer;
    public GameObject spawnPrefab;
    /// <summary>
    /// Read in Awake to size the array, and later used as the search modulus, so it must equal
    /// recycleArr.Length after Awake.
    /// </summary>
    public int objectCount = 10;
    public Action<T> OnObjectRecycled;

    protected T[] recycleArr;
    protected int getIndex;
    protected int spawnIndex;
    private bool ignoreCollection;

    void Awake()
    {
        recycleArr = new T[objectCount];

        for (int i = 0; i < recycleArr.Length; i++)
        {
            GameObject go = Instantiate(spawnPrefab, GHConst.POS_OFF_SCREEN, Quaternion.identity) as GameObject;
            if (gameObjectContainer != null)
            {
                go.transform.parent = gameObjectContainer.transform;
            }
            // The prefab must carry a T component, or the next line fails on a null reference.
            T recycledObj = go.GetComponent<T>();
            recycledObj.OnRecycle += RecycledHandler;
            recycledObj.Recycle();
            recycleArr[i] = recycledObj;
        }
    }

    public virtual T GetRecycled()
    {
        for (int i = 0; i < objectCount; i++)
        {
            // With objectCount 10 and getIndex 8, the slots are checked in the order 8, 9, 0, 1 …
            // 7.
            int index = (getIndex + i) % objectCount;
            if (recycleArr[index].recycleState == Recyclable.RecycleState.Recycled)
            {
                T recycledObject = recycleArr[index];
                getIndex = index;
                recycledObject.Spawn();
                return recycledObject;
            }
        }
        // Null means every pooled object is in use, and the pool never grows.
        return null;
    }

    public virtual T GetSpawned()
    {
        for (int i = 0; i < objectCount; i++)
        {
            int index = (spawnIndex + i) % objectCount;
            if (recycleArr[index].recycleState == Recyclable.RecycleState.Spawned)
            {
                spawnIndex = index;
                return recycleArr[spawnIndex];
            }
        }

        return null;
    }

    public virtual T GetRandomSpawned()
    {
        T randomSpawnedObj = null;
        // The random start index also replaces spawnIndex, so this changes where the next
        // GetSpawned begins. It returns null when nothing is spawned.
        spawnIndex = UnityEngine.Random.Range(0, recycleArr.Length);

        for (int i = 0; i < objectCount; i++)
        {
            int index = (spawnIndex + i) % objectCount;
            if (recycleArr[index].recycleState == Recyclable.RecycleState.Spawned)
            {
                spawnIndex = index;
                randomSpawnedObj = recycleArr[spawnIndex];
                break;
            }
        }

        return randomSpawnedObj;
    }

    public void RecycleAll(bool ignoreCollect)
    {
        // The flag only suppresses handler calls that happen during this loop, and it is cleared
        // right afterwards.
        ignoreCollection = ignoreCollect;
        for (int i = 0; i < recycleArr.Length; i++)
        {
            if (recycleArr[i].recycleState != Recyclable.RecycleState.Recycled)
            {
                recycleArr[i].Recycle();
            }
        }
        ignoreCollection = false;
    }

    void RecycledHandler(Recyclable recycledObj)
    {
        if (OnObjectRecycled != null && !ignoreCollection)
        {
            OnObjectRecycled((T)recycledObj);
        }
    }
}
