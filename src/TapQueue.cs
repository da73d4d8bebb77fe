/*
 * Pool type for tap effects; it adds nothing to the generic recycle queue.
 */
using UnityEngine;

public class TapQueue : RecycleQueue<TapEffectScript> {
	
}
