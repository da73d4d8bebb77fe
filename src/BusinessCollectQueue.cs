/*
 * Specializes RecycleQueue for BusinessCollectPSScript and adds no members of its own.
 */
using UnityEngine;

public class BusinessCollectQueue : RecycleQueue<BusinessCollectPSScript> {


}
