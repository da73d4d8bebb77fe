/*
 * Plays a three-phase sprite animation ("Start", then a looping "Loop", then "End") together with
 * a wind particle effect and a looping blower sound. An isRunning flag makes repeated start or
 * stop requests do nothing. When "Start" completes, the loop, wind and sound begin; when "End"
 * completes, the sprite is hidden. A game reset cuts everything off at once without playing "End".
 */
using UnityEngine;

public class MakeItRainAnimationScript : MonoBehaviour {

	private bool isRunning;

	public LWFSprite makeItRainLWF;
	public ParticleSystem windPS;
	public AudioClip blowerClip;
	private AudioSource blowerLoop;

	// Use this for initialization
	void Awake () {
		// Subscribed in Awake so the completion callback is in place before StartMakingItRain can
		// begin an animation; it is removed again in OnDestroy.
		makeItRainLWF.animationCompleteDelegate += this.OnAnimationComplete;
      
	}

	void Start () {
		Singleton<GameController>.instance.GameResetDelegate += GameResetHandler;
		makeItRainLWF.gameObject.SetActive(false);
		windPS.Stop();
	}



	void OnDestroy()
	{
		Singleton<GameController>.instance.GameResetDelegate -= GameResetHandler;
		makeItRainLWF.animationCompleteDelegate -= this.OnAnimationComplete;
	}

	public void StartMakingItRain()
	{
		if (isRunning)
		{
			return;
		}

		isRunning = true;
		makeItRainLWF.gameObject.SetActive(true);
		windPS.Stop();
		makeItRainLWF.PlayAnimation("Start", LWFAnimationClipType.PlayOnce, 0);
	}



	public void StopMakingItRain()
	{
		if (!isRunning)
		{
			return;
		}

		isRunning = false;
		windPS.Stop();
		makeItRainLWF.PlayAnimation("End", LWFAnimationClipType.PlayOnce, 0);
		// The sound is cut right away while the "End" clip still plays; the sprite is hidden only
		// when "End" reports completion.
		KillSound();
	}
	




	
	private void OnAnimationComplete(string animationName)
	{
		if (animationName == "Start")
		{
			makeItRainLWF.PlayAnimation("Loop", LWFAnimationClipType.Loop, 0);
			windPS.Play();
			blowerLoop = AudioController.instance.PlaySound(blowerClip, 0.08f);

			blowerLoop.loop = true;
		}
		else if (animationName == "End")
		{
			isRunning = false;
			makeItRainLWF.Stop();
			makeItRainLWF.gameObject.SetActive(false);
			KillSound();
		}
	}
	
	private void GameResetHandler()
	{
		KillSound();
		if (isRunning)
		{
			isRunning = false;
			makeItRainLWF.Stop();
			makeItRainLWF.SetAnimationFrame(0);
			makeItRainLWF.gameObject.SetActive(false);
		}
	}



	#region Helper functions
	/// <summary>
	/// Stops the blower source, destroys that AudioSource component and clears the reference, so a
	/// later call finds null and does nothing.
	/// </summary>
	private void KillSound()
	{
		if (blowerLoop != null && blowerLoop.isPlaying)
		{
			blowerLoop.Stop();
			Destroy(blowerLoop);
			blowerLoop = null;
		}
	}
	#endregion
}
