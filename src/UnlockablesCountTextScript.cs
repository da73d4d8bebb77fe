/*
 * Shows the number of bought unlockables over the total as "(bought/total)". It subscribes to the
 * model's change callback in Start, first fills the label after a one-second delay, and
 * unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockablesCountTextScript : MonoBehaviour {

	public Text unlocakblesCountText;

	// Use this for initialization
	void Start () {
		Singleton<UnlockablesModel>.instance.UnlockableChangedDelegate += UnlockableChangedHandler;
		Invoke("RefreshText", 1f);
	}

	private void OnDestroy()
	{
		Singleton<UnlockablesModel>.instance.UnlockableChangedDelegate -= UnlockableChangedHandler;
	}

	private void UnlockableChangedHandler(UnlockableInfo info)
	{
		RefreshText();
	}

	private void RefreshText()
	{
		unlocakblesCountText.text = "(" + Singleton<UnlockablesModel>.instance.GetUnlockableCount() + "/" + Singleton<UnlockablesModel>.instance.GetTotalUnlockableCount() + ")";
	}

}
