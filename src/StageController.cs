/*
 * Routes touches to the touchable object under them. On Began, a touch index is bound to the
 * TouchableObject hit at that point, or to null when the touch lands on UI. Every later event with
 * that index then goes to the same object, wherever the finger moves. The binding is dropped on
 * Ended.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class StageController : MonoBehaviour 
{
	private Dictionary<int, TouchableObject> allTouchedGOs = new Dictionary<int, TouchableObject> ();

	void Awake()
	{
		Singleton<TouchController>.instance.touchEvent += TouchEventHandler;
	}

	void OnDestroy()
	{
		Singleton<TouchController> .instance.touchEvent -= TouchEventHandler;
	}

	private void TouchEventHandler(int touchIndex, TouchType touchType, Vector3 worldPosition)
	{
		if (touchType == TouchType.Began) 
		{
            if (TouchedHUD(worldPosition))
            {
                allTouchedGOs[touchIndex] = null;
            }
            else
            {
                allTouchedGOs[touchIndex] = GetTouchableObject(worldPosition);
            }
		}

        // An index that never had a Began has no entry, so its events are ignored.
        if (allTouchedGOs.ContainsKey(touchIndex))
        {
            if (allTouchedGOs[touchIndex] != null)
            {
                allTouchedGOs[touchIndex].TouchAction(touchIndex, touchType, worldPosition);
            }

            if (touchType == TouchType.Ended)
            {
                allTouchedGOs.Remove(touchIndex);
            }
        }
	}

    private bool TouchedHUD(Vector3 worldPosition)
    {
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        // The EventSystem raycasts in screen space, so the world point is projected back through
        // the main camera. Any UI hit at all counts as a HUD touch.
        pointerData.position = Singleton<MainCamera>.instance.camera.WorldToScreenPoint(worldPosition);
        
        List<RaycastResult> results = new List<RaycastResult>();;
        EventSystem.current.RaycastAll(pointerData, results);

        return results.Count > 0;
    }

	public TouchableObject GetTouchableObject(Vector3 position)
	{
		// Cast a ray
		Ray ray = new Ray(position, Vector3.forward);
		RaycastHit hit;
		
		// The ray starts at the touch point and runs along +z. Only the first collider hit is
		// checked: if that collider has no TouchableObject, null is returned even when a touchable
		// object lies behind it.
		if(Physics.Raycast(ray, out hit, Mathf.Infinity))
		{
            GameObject touchedGO = hit.collider.gameObject;
			TouchableObject touchableObj = touchedGO.GetComponent<TouchableObject>();
			
			if(touchableObj != null)
			{
				return touchableObj;
			}
		}

		return null;
	}
}
