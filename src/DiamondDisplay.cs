using UnityEngine;

/// <summary>
/// Shows the diamond count in front of the open panels, so a panel that asks for diamonds (a
/// purchase confirmation, the funding panel) has the balance beside it. The count is a DiamondUI
/// on an object of its own, made from its prefab on the HUD the first time it is shown.
/// </summary>
public static class DiamondDisplay
{
	private const string PREFAB_NAME = "DiamondDisplay";
	private const float FADE_OUT_TIME = 0.2f;

	private static DiamondUI display;

	/// <summary>
	/// Puts the count in front of every panel, fading it in over fadeInTime seconds (0: at once).
	/// </summary>
	public static void Show(float fadeInTime = 0.2f)
	{
		if (display == null) {
			display = Singleton<PanelModel>.instance.CreatePanel<DiamondUI>(PREFAB_NAME);
		}
		GameObject displayObject = display.gameObject;
		LeanTween.cancel(displayObject);
		displayObject.SetActive(true);
		Singleton<PanelModel>.instance.ShowPanel(displayObject);
		LeanTween.alpha(displayObject, 1f, fadeInTime);
	}

	/// <summary>
	/// Takes the count away, fading it out first unless fadeOut is false. Nothing happens when it
	/// was never shown or went with its scene.
	/// </summary>
	public static void Hide(bool fadeOut = true)
	{
		if (display == null) {
			return;
		}
		GameObject displayObject = display.gameObject;
		LeanTween.cancel(displayObject);
		if (!fadeOut) {
			displayObject.SetActive(false);
			return;
		}
		LeanTween.alpha(displayObject, 0f, FADE_OUT_TIME).setOnComplete(() => {
			displayObject.SetActive(false);
		});
	}
}
