/*
 * Displays a message and destroys its own GameObject after the given number of seconds, five by
 * default.
 */
using UnityEngine;
using UnityEngine.UI;

public class Notification : MonoBehaviour {
	public Text text;
	public Image background;

	public void InitWithText(string iText, float iDestroyTime = 5) {
		SetText(iText);
		Invoke("DestroySoon", iDestroyTime);
	}
	
	void SetText(string iText) {
		text.text = iText;
	}
	
	void DestroySoon() {
		Destroy(gameObject);
	}
}
