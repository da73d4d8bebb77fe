/*
 * Makes a static effect by mirroring the object every 0.05 seconds, alternating between flipping
 * its X scale and its Y scale.
 */
using UnityEngine;

public class ActivateWar_ScreenScript : MonoBehaviour {

	private bool flipX = true;
	// Use this for initialization
	void Start () {
		InvokeRepeating("flipStatic", 0, .05f);
	}
	
	// Update is called once per frame
	void Update () {
	}

	void flipStatic()
	{

		if (flipX) {
			transform.localScale = new Vector3(-transform.localScale.x,transform.localScale.y, transform.localScale.z );
		} else {
			transform.localScale = new Vector3(transform.localScale.x,-transform.localScale.y, transform.localScale.z );
		}
		// Alternating means each pair of calls flips both axes once.
		flipX = !flipX;


	}


}
