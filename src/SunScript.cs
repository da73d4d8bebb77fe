/*
 * About 60 times a second, reads SkyController.currentTime and, between hours 7 and 17, sets the
 * particles' start size on a rise-and-fall curve. The size is 0.5 at both ends and 1.5 at 12, and
 * 9.5 gives 1.0. Outside that range the size is left as it was.
 */
using UnityEngine;

public class SunScript : MonoBehaviour {

	private float currTime;

	// Use this for initialization
	void Start () 
	{
		InvokeRepeating ("UpdateSun", 0.0f, 0.0166f);
	}
	
	void UpdateSun()
	{
		currTime = SkyController.currentTime;
				
		if(currTime > 7 && currTime < 17)
		{
			float size = Mathf.Lerp(0, 2, (float)(currTime - 7)/(float)10);
			
			if(size > 1)
			{
				size = 2-size;
			}
			
			GetComponent<ParticleSystem>().startSize = (size + .5f);
		}
	}
}
