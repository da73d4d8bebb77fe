using UnityEngine;
using UnityEngine.UI;

public class HUDFPS : MonoBehaviour {
	public float updateInterval = 0.5f;
	
	void Start() {
		timeleft = updateInterval;  
	}
	
	void Update() {
		timeleft -= Time.deltaTime;
		// Adds this frame's rate scaled by timeScale, so the readout is 0 while paused. At 60 FPS
		// over 0.5 s, 30 frames add 1800 and 1800/30 gives 60.
		accum += Time.deltaTime > 0f ? Time.timeScale/Time.deltaTime : 0f;
		
		++frames;

		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			FPSText.text = format;
			
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}

	public Text FPSText;
	
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
}
