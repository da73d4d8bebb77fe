/*
 * Switches a menu bar button between its normal and highlighted look by toggling paired background
 * and icon objects and tweening the highlight ones. Awake forces the plain state without
 * animation, and ToggleHighlight flips the stored flag through SetHighlight.
 */
using UnityEngine;

public class MenuBarButton : MonoBehaviour {
	public GameObject bgSprite;
	public GameObject bgHighlightSprite;
	public GameObject iconSprite;
	public GameObject iconHighlightSprite;
	public UILocationInfo uiLoc;
	
	private bool isHighlighted = false;
	public Vector2 inactiveScale = Vector2.one;
	public Vector2 activeScale = Vector2.one;

	void Awake () {
		SetHighlight(false, false);
	}

	public void ToggleHighlight(){
		SetHighlight(!isHighlighted);
	}
	
	/// <summary>
	/// Stops any running tweens on the highlight objects first, so a new state never competes with
	/// a half-finished one. Highlighting swaps the objects at once. Unhighlighting keeps the
	/// highlight objects visible while they scale down, and swaps back only in the completion
	/// callback.
	/// </summary>
	public void SetHighlight(bool isHighlighted, bool useAnimation = true){
		if (isHighlighted) {
			iconSprite.SetActive(false);
			bgSprite.SetActive(false);
			iconHighlightSprite.SetActive(true);
			bgHighlightSprite.SetActive(true);

			TeltaRel.StopTween(bgHighlightSprite);
			TeltaRel.MoveIn(bgHighlightSprite, useAnimation);

			TeltaRel.StopTween(iconHighlightSprite);
			if (useAnimation){
				TeltaRel.ScaleTo(iconHighlightSprite, activeScale, uiLoc.animDuration, LeanTweenType.easeOutBack);
			}else{
				iconHighlightSprite.transform.localScale = activeScale;
			}
		}else{
			TeltaRel.StopTween(bgHighlightSprite);
			TeltaRel.StopTween(iconHighlightSprite);

			TeltaRel.MoveOut(bgHighlightSprite, useAnimation);
			
			if (useAnimation){
				TeltaRel.ScaleTo(iconHighlightSprite, inactiveScale, uiLoc.animDuration, 0, LeanTweenType.linear,
				     () => {
						bgSprite.SetActive(true);
						bgHighlightSprite.SetActive(false);
						iconSprite.SetActive(true);
						iconHighlightSprite.SetActive(false);
					});
			}else{
				bgSprite.SetActive(true);
				bgHighlightSprite.SetActive(false);
				iconSprite.SetActive(true);
				iconHighlightSprite.SetActive(false);
				iconHighlightSprite.transform.localScale = inactiveScale;
			}
		}
		this.isHighlighted = isHighlighted;
	}
}
