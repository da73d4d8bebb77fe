/*
 * Looks up one component per type. On first use it finds the controller in the scene and indexes
 * every MonoBehaviour beneath it by exact type. GetInstance falls back to a scene-wide search for
 * types not yet cached and stores whatever it finds. Components can also add themselves through
 * RegisterInstance.
 */
using UnityEngine;
using System.Collections.Generic;

public class InstanceController : MonoBehaviour {

    private static InstanceController sharedInstance;

	private static InstanceController instance {
		get {
			// The quitting flag is set in OnDestroy and stops this lookup from searching the scene
			// again during teardown.
			if(sharedInstance == null && !applicationIsQuitting) {
				sharedInstance = FindObjectOfType(typeof(InstanceController)) as InstanceController;

                Component[] monobehaviors = sharedInstance.GetComponentsInChildren(typeof(MonoBehaviour));
                foreach(Component mb in monobehaviors) {
                    // Keyed by exact runtime type, so a later component of the same type replaces
                    // an earlier one.
                    sharedInstance.allInstances[mb.GetType()] = mb;
                }
			}
			return sharedInstance;
		}
	}
    private Dictionary<System.Type, object> allInstances = new Dictionary<System.Type, object>();
    private static bool applicationIsQuitting = false;

    public static object GetInstance(System.Type instanceType) {
		object obj = null;
		if(instance.allInstances.ContainsKey(instanceType)) {
			obj = instance.allInstances[instanceType];
		}
        // A missing or null entry triggers a scene search, and the result is cached even if it is
        // null.
        if(obj == null) {
			obj = FindObjectOfType(instanceType);
			instance.allInstances[instanceType] = obj;
		}
		return obj;
	}

    public static void RegisterInstance(object instance) {
        // Replaces any entry already stored for the same runtime type.
        InstanceController.instance.allInstances[instance.GetType()] = instance;
    }

    void Awake() {
		applicationIsQuitting = false;
	}

	void OnDestroy() {
		applicationIsQuitting = true;
	}

}
