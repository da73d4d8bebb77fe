/*
 * Finds pooled dropped money that is still on screen, in either the Spawned or SpawnedCriticalTap
 * state, by scanning the pool circularly.
 */
using UnityEngine;

public class MoneyQueue : RecycleQueue<DroppedMoneyScript> {

	public override DroppedMoneyScript GetSpawned(){
		// The scan starts at spawnIndex and wraps, then leaves spawnIndex on the match so the next
		// search resumes there; it returns null when nothing qualifies.
		for (int i = 0; i < objectCount; ++i){
			int idx = (spawnIndex + i)%objectCount;
			if (recycleArr[idx].state == DroppedMoneyScript.State.Spawned
			    || recycleArr[idx].state == DroppedMoneyScript.State.SpawnedCriticalTap){
				spawnIndex = idx;
				return recycleArr[spawnIndex];
			}
		}
		return null;
	}

	public override DroppedMoneyScript GetRandomSpawned(){
		DroppedMoneyScript ret = null;
		// A random start point lets repeated calls pick among spawned items instead of always the
		// first.
		spawnIndex = Random.Range(0, this.recycleArr.Length);
		for (int i = 0; i < objectCount; ++i){
			int idx = (spawnIndex + i)%objectCount;
			if (recycleArr[idx].state == DroppedMoneyScript.State.Spawned
			    || recycleArr[idx].state == DroppedMoneyScript.State.SpawnedCriticalTap){
				spawnIndex = idx;
				ret = recycleArr[spawnIndex];
				break;
			}
		}
		return ret;
	}
}
