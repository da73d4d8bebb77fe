/*
 * Checks the app version, then loads PlayScene after a 0.1 second delay.
 */
using UnityEngine;

public class LoadingScene : MonoBehaviour {
	// Use this for initialization
	void Start () {
		GameModel.CheckAppVersion();
		Invoke("LoadPlayScene", 0.1f);
	}
	
	void LoadPlayScene () {
		Application.LoadLevel("PlayScene");
	}
}
