using UnityEngine;

public class TouchableButton : TouchableObject
{
	/// <summary>
	/// Occurs when button receives touches.
	/// </summary>
	public TouchEventDelegate	OnClick;

	/// <summary>
	/// The collider used in bounds comparing.
	/// </summary>
	protected Collider	thisCollider;

	/// <summary>
	/// Executes the button touch event on a given TouchType.
	/// </summary>
	private TouchType triggerType = TouchType.Ended;

	/// <summary>
	/// Executed on Init.
	/// </summary>
	private void Awake()
	{
		thisCollider = this.GetComponent<Collider>();

		if(thisCollider == null)
		{
			Debug.LogError("Button needs a collider!");
		}
	}

	public void SetTriggerType(TouchType touchType)
	{
		triggerType = touchType;
	}

	/// <summary>
	/// Used if only trigger buttons work
	/// </summary>
	/// <param name="touchIndex">Touch index.</param>
	/// <param name="touchType">Touch type.</param>
	/// <param name="position">Position.</param>
	public override void TouchAction (int touchIndex, TouchType touchType, Vector3 position)
	{
		// Touches at other phases never reach the bounds check, so a press that ends outside the
		// collider fires nothing.
		if(OnClick != null && touchType == triggerType) // only trigger on ended touches, if not specified different.
		{
			// The position passed to OnClick and to the base delegate is the original one, not the
			// copy whose Z is moved for the bounds test.
			Vector3 touchPosition = position;

			// sets the Z-Axis position equal to the colliders Z-Center to compare the touch touch with the given bounds
			touchPosition.z = thisCollider.bounds.center.z;

			// validate input click
			if(thisCollider.bounds.Contains(touchPosition))
			{
				OnClick (touchIndex, touchType, position);
			}
		}

		// The base delegate always runs, for every touch type and whether or not the touch hit the
		// collider, after any click.
		base.TouchAction (touchIndex, touchType, position);
	}

}
