using UnityEngine;

/// <summary>
/// Base for screen objects that forward every touch phase to one delegate, whatever the touch
/// position.
/// </summary>
public class TouchableObject : MonoBehaviour
{
	public TouchEventDelegate touchEventDelegate;

	/// <summary>
	/// Used if every touch action listens to button behaviour
	/// </summary>
	/// <param name="touchIndex">Touch index.</param>
	/// <param name="touchType">Touch type.</param>
	/// <param name="position">Position.</param>
	public virtual void TouchAction(int touchIndex, TouchType touchType, Vector3 position)
	{
		// With no listener assigned, touches are silently ignored.
		if(touchEventDelegate != null)
		{
			touchEventDelegate(touchIndex, touchType, position);
		}
	}
}
