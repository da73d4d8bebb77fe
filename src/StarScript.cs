/*
 * Gives each star a random scale between 0.7 and 1.8. After a random first delay of 1 to 10
 * seconds, it repeatedly tweens the star to that scale plus 1.5 over one second and then back over
 * another second. The repeat interval of 5 to 10 seconds is drawn once and kept for the star's
 * lifetime.
 */
using UnityEngine;
using System.Collections;

public class StarScript : MonoBehaviour {

	private float scale;

	// Use this for initialization
	void Start () 
	{
		scale = Random.Range(.7f, 1.8f);

		transform.localScale = new Vector3(scale, scale, 1);
		InvokeRepeating ("UpdateStar", Random.Range (1f, 10f), Random.Range (5f, 10f));
	}

	void UpdateStar()
	{
		StartCoroutine("FlickerStar");
	}
	
	IEnumerator FlickerStar()
	{
		LeanTween.scale(this.gameObject, Vector3.one * (this.scale + (1.5f)), 1).setEase(LeanTweenType.easeInOutSine).onComplete = delegate {
			LeanTween.scale(this.gameObject, Vector3.one * (scale), 1).setEase(LeanTweenType.easeInOutSine);
		};
		
		yield return null;
	}	
}
