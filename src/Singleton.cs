using UnityEngine;

/// <summary>
/// Base of the scene's single components. instance is looked up through InstanceController on
/// each access; it must stay a public static property, SaveFile reads it by reflection.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

	public static T instance {
		get {
			return (T)InstanceController.GetInstance(typeof(T));
		}
	}
}
