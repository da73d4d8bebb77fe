using UnityEngine;
using System;

/// <summary>
/// Drives the sky tint, sun and moon angles, clouds and stars from the device clock, shifted by an
/// offset and by accumulated speed-up time.
/// </summary>
public class SkyController : MonoBehaviour 
{	
	public float SpeedUpTime; 
	public float OffsetTimeValue;

    public bool ActivateSpeedUpFunction;
    private bool ActivateSpeedUpFunctionPrev;

    public Transform Sun;
	public Transform Moon;

	public tk2dSprite SkyBack;
	public tk2dSprite SkyFront;
	public tk2dSprite GroundFog;

	/// <summary>
	/// Clock hour as a decimal, 0 up to but not including 24; static so other scripts such as the
	/// sun effect can read it.
	/// </summary>
	public static float currentTime;
	private float prevCurrentTime;
	private float lerpTime;

	private TimeSpan speedUp;
	private TimeSpan OffsetTime;

    public tk2dSprite StarCompilation;
	public tk2dSprite[] CloudList;
	public Transform StarGroup;

	// Midnight
	public Color MidnightColorFront = new Color(0,0,0);
	public Color MidnightColorBack = new Color(0,0,0);
	
	// Night End
	public Color NightEndColorFront = new Color(1,1,1);
	public Color NightEndColorBack = new Color(1,1,1);
	
	// Dawn
	public Color DawnColorFront = new Color(1,0,0);
	public Color DawnColorBack = new Color(0,1,0);
	
	// Sunrise
	public Color SunriseColorFront = new Color(0,0,0);
	public Color SunriseColorBack = new Color(0,0,0);
	
	// Morning
	public Color MorningColorFront = new Color(0,0,0);
	public Color MorningColorBack = new Color(0,0,0);
	
	// Noon
	public Color NoonColorFront = new Color(0,0,0);
	public Color NoonColorBack = new Color(0,0,0);
	
	// Evening
	public Color EveningColorFront = new Color(0,0,0);
	public Color EveningColorBack = new Color(0,0,0);
	
	// Sunset
	public Color SunsetColorFront = new Color(0,0,0);
	public Color SunsetColorBack = new Color(0,0,0);
	
	// Dusk
	public Color DuskColorFront = new Color(0,0,0);
	public Color DuskColorBack = new Color(0,0,0);
	
	// EarlyNight
	public Color EarlyNightColorFront = new Color(0,0,0);
	public Color EarlyNightColorBack = new Color(0,0,0);

	// Speeding up timing
	private bool gameTimeSpedUp = false;	// flag to mark when time is currently being sped up
	public float maxSpeedUpGameTime = 6.0f;	// how many times to speed up time
	private float speedUpLerpValue = 0.0f;	// value to determine how fast the game time is going
	/// <summary>
	/// Decimal hour the sped-up sky must pass before it snaps back to the real clock.
	/// </summary>
	private float stopTime = 0.0f;			// real time at which the sped up sky stops catching up

	void Awake()
	{
		// Computed in Awake so currentTime is valid before any Start reads it.
		updateCurrentTime();
	}

	// Use this for initialization
	void Start () 
	{
		// Both bodies start at 180 degrees, out of view, until UpdateSky places one of them.
		Sun.transform.localEulerAngles = new Vector3(0,0,180);
		Moon.transform.localEulerAngles = new Vector3(0,0,180);
		
		// Normal refresh is every 5 seconds; SpeedUpSkyUpdates swaps this for about 30 calls per
		// second.
		InvokeRepeating("UpdateSky", 0.0f, 5.0f);
		speedUp = new System.TimeSpan(0);
		OffsetTime = new System.TimeSpan(0);

		for(int i = 0; i < CloudList.Length;i ++)
		{
			// Clouds and stars start fully transparent; UpdateSky fades them in only during their
			// own time window.
			CloudList[i].color = new Color(1, 1, 1, 0);
		}

		StarCompilation.color = new Color(1, 1, 1, 0);

		// Add listener for skill changed delegate
		Singleton<SkillModel>.instance.skillStatusChangedDelegate += ActiveSkillChangedHandler;

		// Add listener for game reset delegate
		Singleton<GameController>.instance.GameResetDelegate += GameResetHandler;
	}

	void OnDestroy()
	{
		// Remove listener for skill changed delegate
		Singleton<SkillModel>.instance.skillStatusChangedDelegate -= ActiveSkillChangedHandler;

		// Remove listener for game reset delegate
		Singleton<GameController>.instance.GameResetDelegate -= GameResetHandler;
	}

	/// <summary>
	/// On resume, refresh at once so the sky is not stale for up to 5 seconds.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (!paused) 
		{
			UpdateSky();
		}
	}

	void ActiveSkillChangedHandler(SkillID skill, SkillStatus status)
	{
		if (skill == SkillID.BusinessDuration || skill == SkillID.BusinessDurationFairy)
		{
			if (status == SkillStatus.Active)
			{
				SpeedUpGameTime();
			}
			else if (status == SkillStatus.OnCooldown)
			{
				// Only OnCooldown slows time; any other non-active status leaves the speed-up
				// running.
				SlowDownGameTime();
			}
		}
	}

	void GameResetHandler()
	{
		// reset our game time back to normal just in case
		SlowDownGameTime();
	}

	// speed up the game time
	public void SpeedUpGameTime()
	{
		// make sure game time is not already being sped up
		if (gameTimeSpedUp == true)
		{
			// game time already spedup
			return;
		}

		// set our flag
		gameTimeSpedUp = true;

		// speed up the skyscript calls
		SpeedUpSkyUpdates();

		// make sure to cancel any possible graphic time slow downs
		CancelInvoke("DeccelerateTime");

		// set our starting point
		speedUpLerpValue = 0.0f;

		// set our clock to run at 6x time to have a smooth graphical game-time speedup
		InvokeRepeating("AccelerateTime", 0.0f, 0.0166666f);
	}

	// function to accelerate our game time and update the graphics automatically
	private void AccelerateTime()
	{
		// accelerate our time
		SpeedUpTime = Mathf.Lerp(0f, maxSpeedUpGameTime, speedUpLerpValue);
		// At 0.01 per tick and about 60 ticks per second the ramp to full speed takes roughly 1.7
		// seconds.
		speedUpLerpValue += .01f;

		// check if limit is reached
		if (speedUpLerpValue > 1f)
		{
			// set to max values
			SpeedUpTime = maxSpeedUpGameTime;
			speedUpLerpValue = 1.0f;

			// cancel acceleration time
			CancelInvoke("AccelerateTime");
		}
	}

	// return the game to normal time
	public void SlowDownGameTime()
	{
		// make sure time is sped up
		if (gameTimeSpedUp == false)
		{
			return;
		}

		// reset flag
		gameTimeSpedUp = false;

		// cancel any sped up clocks
		CancelInvoke("AccelerateTime");

		// reset lerp value
		speedUpLerpValue = 0f;
		// Keeps adding full speed-up minutes while decelerating, so the sky keeps running ahead
		// until it wraps round to the real clock.
		SpeedUpTime = maxSpeedUpGameTime;

		// start a 1x deccelerate time clock to cycle through the frames to real game time
		InvokeRepeating("DeccelerateTime", 0.0f, 0.0166666f);
	}

	// decelerate time once the sky has caught up with real time
	private void DeccelerateTime()
	{
		// calculate the point where our skyscript reset value should
		DateTime tempSpeedStop = DateTime.Now;
		// Minutes become a fraction of an hour: 14:30 gives 14 + 30 × 1.6666666 × 0.01 = 14.5.
		stopTime = tempSpeedStop.Hour + (tempSpeedStop.Minute * 1.6666666f * .01f);

		// check if the sky time has passed our reset value
		if (prevCurrentTime < stopTime && currentTime >= stopTime)
		{
			// set values and cancel
			currentTime = stopTime;
			SpeedUpTime = 0.0f;
			speedUpLerpValue = 0.0f;
			CancelInvoke("DeccelerateTime");

			// reset back to normal time
			RestoreSkyUpdates();
		}
	}

	// start updating sky values at 30FPS to get a smooth catchup
	private void SpeedUpSkyUpdates()
	{
		CancelInvoke("UpdateSky");
		InvokeRepeating("UpdateSky", 0.0f, .033f);
	}

	private void RestoreSkyUpdates()
	{
		CancelInvoke("UpdateSky");
		InvokeRepeating("UpdateSky", 0.0f, 5.0f);
	}

	private void updateCurrentTime()
	{
		prevCurrentTime = currentTime;
		// speedUp accumulates: each UpdateSky call adds SpeedUpTime minutes, so at 30 calls a
		// second with 6 minutes per call the sky gains 3 game hours per real second.
		speedUp = speedUp.Add(System.TimeSpan.FromMinutes(SpeedUpTime));
		OffsetTime = System.TimeSpan.FromMinutes(OffsetTimeValue);		// Converting minutes to timespan

		DateTime time = System.DateTime.Now + OffsetTime + speedUp; 		// Adding current local time zone by offset to get time local to provider
		// Same minute-to-fraction conversion: 6:45 gives 6.75.
		currentTime = time.Hour + (time.Minute * 1.6666666f * .01f);	// Returning the time based on decimal values
	}

	private void UpdateSky()
	{
		updateCurrentTime ();

		// Reset lerp timing
		lerpTime = 0;

		// The day is split into ten equal 2.4-hour bands, each blending one named colour into the
		// next.
		if(currentTime >= 0 && currentTime < 2.4f)
		{
			lerpTime = (float) currentTime / 2.4f;

			// The ground fog always takes the same colour as the front sky layer.
			SkyFront.color = GroundFog.color = Color.Lerp(MidnightColorFront, NightEndColorFront, lerpTime);
			SkyBack.color = Color.Lerp(MidnightColorBack, NightEndColorBack, lerpTime);
		}
		else if(currentTime >= 2.4f && currentTime < 4.8f)
		{
			lerpTime = (float) (currentTime - 2.4f) / 2.4f;

			SkyFront.color = GroundFog.color = Color.Lerp(NightEndColorFront, DawnColorFront, lerpTime);
			SkyBack.color = Color.Lerp(NightEndColorBack, DawnColorBack, lerpTime);
		}
		else if(currentTime >= 4.8f && currentTime < 7.2f)
		{
			lerpTime = (float) (currentTime - 4.8f) / (7.2f - 4.8f);

			SkyFront.color = GroundFog.color = Color.Lerp(DawnColorFront, SunriseColorFront, lerpTime);
			SkyBack.color = Color.Lerp(DawnColorBack, SunriseColorBack, lerpTime);
		}
		else if(currentTime >= 7.2f && currentTime < 9.6f)
		{
			lerpTime = (float) (currentTime - 7.2f) / (9.6f - 7.2f);

			SkyFront.color = GroundFog.color = Color.Lerp(SunriseColorFront, MorningColorFront, lerpTime);
			SkyBack.color = Color.Lerp(SunriseColorBack, MorningColorBack, lerpTime);
		}
		else if(currentTime >= 9.6f && currentTime < 12)
		{
			lerpTime = (float) (currentTime - 9.6f) / (12f - 9.6f);

			SkyFront.color = GroundFog.color = Color.Lerp(MorningColorFront, NoonColorFront, lerpTime);
			SkyBack.color = Color.Lerp(MorningColorBack, NoonColorBack, lerpTime);
		}
		else if(currentTime >= 12 && currentTime < 14.4f)
		{
			lerpTime = (float) (currentTime - 12f) / (14.4f - 12f);

			SkyFront.color = GroundFog.color = Color.Lerp(NoonColorFront, EveningColorFront, lerpTime);
			SkyBack.color = Color.Lerp(NoonColorBack, EveningColorBack, lerpTime);
		}
		else if(currentTime >= 14.4f && currentTime < 16.8f)
		{
			lerpTime = (float) (currentTime - 14.4f) / (16.8f - 14.4f);

			SkyFront.color = GroundFog.color = Color.Lerp(EveningColorFront, SunsetColorFront, lerpTime);
			SkyBack.color = Color.Lerp(EveningColorBack, SunsetColorBack, lerpTime);
		}
		else if(currentTime >= 16.8f && currentTime < 19.2f)
		{
			lerpTime = (float) (currentTime - 16.8f) / (19.2f - 16.8f);

			SkyFront.color = GroundFog.color = Color.Lerp(SunsetColorFront, DuskColorFront, lerpTime);
			SkyBack.color = Color.Lerp(SunsetColorBack, DuskColorBack, lerpTime);
		}
		else if(currentTime >= 19.2f && currentTime < 21.6f)
		{
			lerpTime = (float) (currentTime - 19.2f) / (21.6f - 19.2f);

			SkyFront.color = GroundFog.color = Color.Lerp(DuskColorFront, EarlyNightColorFront, lerpTime);
			SkyBack.color = Color.Lerp(DuskColorBack, EarlyNightColorBack, lerpTime);
		}
		else if(currentTime >= 21.6f && currentTime < 24)
		{
			lerpTime = (float) (currentTime - 21.6f) / (24f - 21.6f);

			SkyFront.color = GroundFog.color = Color.Lerp(EarlyNightColorFront, MidnightColorFront, lerpTime);		
			SkyBack.color = Color.Lerp(EarlyNightColorBack, MidnightColorBack, lerpTime);
		}

		// From 6 to 20
		float start = 6f;
		float end = 20f;

		// Sun rotation
		if (currentTime >= start && currentTime < end )
		{
			// Sun swings from 40 to -40 degrees between 06:00 and 20:00; at 13:00 the fraction is
			// 0.5, giving 0 degrees.
			Sun.transform.localEulerAngles = new Vector3(0,0,Mathf.Lerp(40,-40,(currentTime-start)/(end-start)));

			for(int i = 0; i < CloudList.Length;i ++)
			{
				// Triangle curve: 0 at 06:00, 1 at 13:00, back to 0 at 20:00; the alpha below is
				// halved, so clouds peak at 0.5.
				float timeAlpha = (currentTime-start)/(end-start) * 2;

				if(timeAlpha > 1)
				{
					timeAlpha = 1 - (timeAlpha-1);
				}

				CloudList[i].color =new Color(1, 1, 1, Mathf.Lerp(0, 1, timeAlpha) / 2f);
			}
		}
		// Moon rotation
		else if ( currentTime >= end || currentTime < start)
		{
			// Hours before 06:00 get 24 added so the night runs continuously from 20 to 30: 02:00
			// becomes 26, fraction 6/10 = 0.6.
			float realTime = currentTime;

			if(realTime < start)
			{
				realTime = currentTime + 24;
			}
			Moon.transform.localEulerAngles = new Vector3(0,0,Mathf.Lerp(40,-40,(realTime-end)/(24-end+start)));
			StarGroup.localEulerAngles = new Vector3(0,0,Mathf.Lerp(10, -10, (realTime-end) / (24-end+start)));

			// Stars peak at fraction 0.5, i.e. 01:00, and fade to 0 at 20:00 and 06:00.
			float timeAlpha = (realTime-end)/(24-end+start) * 2;

			if(timeAlpha > 1)
			{
				timeAlpha = 1 - (timeAlpha-1);
			}

			Color color = new Color(1, 1, 1, Mathf.Lerp(0, 1, timeAlpha));
			StarCompilation.color = color;
		}
	}
}
