using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of toggles of which exactly one is on, like radio buttons. Turning a toggle on selects
/// it and reports its index; turning the selected one off puts it back on.
/// </summary>
public class ToggleSelection : MonoBehaviour
{
	public Toggle[] toggles;

	/// <summary>
	/// Index into toggles. Writing it directly does not move the toggles until the next
	/// SetSelection (Start applies it once).
	/// </summary>
	public int selectedIndex;

	/// <summary>
	/// Called with the new index when the player picks a toggle, or by SetSelection(index, true).
	/// </summary>
	public Action<int> onSelectionChanged;

	// Set while the toggles are being moved here, so their change events are not taken as picks.
	private bool updatingToggles;

	void Awake()
	{
		for (int i = 0; i < toggles.Length; i++)
		{
			// A copy per toggle: the loop variable is shared by every closure.
			int index = i;
			toggles[i].onValueChanged.AddListener((bool isOn) => ToggleValueChanged(index, isOn));
		}
	}

	void Start()
	{
		SetSelection(selectedIndex, false);
	}

	/// <summary>
	/// Selects the toggle at index and turns the others off; notify says whether
	/// onSelectionChanged is called. An index outside the toggles is ignored.
	/// </summary>
	public void SetSelection(int index, bool notify)
	{
		if (index < 0 || index >= toggles.Length)
		{
			Debug.LogWarning("ToggleSelection " + name + ": no toggle at index " + index);
			return;
		}

		selectedIndex = index;
		updatingToggles = true;
		for (int i = 0; i < toggles.Length; i++)
		{
			toggles[i].isOn = i == index;
		}
		updatingToggles = false;

		if (notify && onSelectionChanged != null)
		{
			onSelectionChanged(index);
		}
	}

	private void ToggleValueChanged(int index, bool isOn)
	{
		if (updatingToggles)
		{
			return;
		}

		if (isOn)
		{
			SetSelection(index, true);
		}
		else if (index == selectedIndex)
		{
			updatingToggles = true;
			toggles[index].isOn = true;
			updatingToggles = false;
		}
	}
}
