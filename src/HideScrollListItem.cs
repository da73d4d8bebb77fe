/*
 * Every 0.1 seconds, activates hideGO while this item's world Y lies between the parent Mask's
 * bottom and top edges, widened by minOffset and maxOffset. Outside those bounds it deactivates
 * hideGO.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideScrollListItem : MonoBehaviour 
{
	public GameObject hideGO;
	public float maxOffset;
	public float minOffset;

	private Mask mask;

	private void Start()
	{
		mask = GetComponentInParent<Mask>();
		// Without a parent Mask or a hideGO there is nothing to check, so the component disables
		// itself.
		if(mask == null || hideGO == null)
		{
			enabled = false;
			return;
		}

		InvokeRepeating("CheckBounds", 0.1f, 0.1f);
	}

	private void CheckBounds()
	{
		Vector2 center = mask.rectTransform.rect.center;
		center.y = mask.rectTransform.rect.yMax;
		float maskMax = mask.rectTransform.TransformPoint(center).y + maxOffset;

		center.y = mask.rectTransform.rect.yMin;
		float maskMin = mask.rectTransform.TransformPoint(center).y - minOffset;

		float itemPos = transform.position.y;

		// Testing activeSelf first means SetActive is called only when visibility actually
		// changes.
		if(!hideGO.activeSelf && itemPos <= maskMax && itemPos >= maskMin)
		{
			hideGO.SetActive(true);
		}
		else if(hideGO.activeSelf && (itemPos > maskMax || itemPos < maskMin))
		{
			hideGO.SetActive(false);
		}
	}
}
