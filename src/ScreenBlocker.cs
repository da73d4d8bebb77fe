/*
 * Reference-counts requests to block input, each identified by an ID from Add and released by
 * Remove, by a timed coroutine or by Reset. Dim requests show the dim overlay and spinner. Add
 * shows the clear overlay only when no dim request is open, while Remove sets each overlay from
 * its own set's count. The ID sets and counter are static, shared across the singleton's objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenBlocker : Singleton<ScreenBlocker>
{
	static HashSet<int> clearBlockers = new HashSet<int>();
	static HashSet<int> dimBlockers = new HashSet<int>();
	/// <summary>
	/// Last ID handed out; IDs start at 1 and are never reused, since Reset leaves counter
	/// unchanged.
	/// </summary>
	static int counter = 0;
	
	public GameObject clearBlocker; // for transition purposes
	public GameObject dimBlocker; // for transition purposes
	public GameObject spinner;

    void Update ()
    {
        if (spinner.activeSelf)
        {
			// 0.5 × 360 = 180 degrees per second, half a turn each second regardless of frame
			// rate.
			spinner.transform.Rotate(0.5f * Vector3.back * 360 * Time.deltaTime);
        }
    }
	
	public static int Add(float duration = 0, bool dimScreen = true)
	{
		Singleton<ScreenBlocker>.instance.transform.SetAsLastSibling(); // make sure the blocker is on top
		counter++;
		if (dimScreen)
		{
			dimBlockers.Add(counter);
		}
		else 
		{
			clearBlockers.Add(counter);
		}
		
		// Only the first open dim request resets the spinner rotation; later ones find the overlay
		// already active.
		if (dimBlockers.Count > 0 )
		{
			if (!Singleton<ScreenBlocker>.instance.dimBlocker.activeSelf)
			{
	            Singleton<ScreenBlocker>.instance.dimBlocker.SetActive(true);
	            Singleton<ScreenBlocker>.instance.spinner.SetActive(true);
	            Singleton<ScreenBlocker>.instance.spinner.transform.rotation = Quaternion.identity;
			}
		}
		else if (!Singleton<ScreenBlocker>.instance.clearBlocker.activeSelf)
        {
         Singleton<ScreenBlocker>.instance.clearBlocker.SetActive(true);
        }

        if (duration > 0 )
		{
            // The ID is passed by value, so the coroutine removes this request even after later
            // Adds raise counter.
            Singleton<ScreenBlocker>.instance.StartCoroutine(Singleton<ScreenBlocker>.instance.DelayRemove(counter,duration));
		}

		return counter;
	}
	
	public static void Remove(int ID)
	{
		dimBlockers.Remove(ID);
		clearBlockers.Remove(ID);
		// Removing an unknown or already removed ID changes no set, but all three objects are
		// still refreshed.
		Singleton<ScreenBlocker>.instance.clearBlocker.SetActive(clearBlockers.Count > 0);
		Singleton<ScreenBlocker>.instance.dimBlocker.SetActive(dimBlockers.Count > 0);
		Singleton<ScreenBlocker>.instance.spinner.SetActive(dimBlockers.Count > 0);
	}

	public static void Reset()
	{
		clearBlockers.Clear();
        dimBlockers.Clear();
        Singleton<ScreenBlocker>.instance.clearBlocker.SetActive(false);
        Singleton<ScreenBlocker>.instance.dimBlocker.SetActive(false);
        Singleton<ScreenBlocker>.instance.spinner.SetActive(false);
		
	}
	
	IEnumerator DelayRemove(int ID, float duration)
	{
		yield return new WaitForSeconds(duration);
		Remove(ID);
	}
	
	
}
