/*
 * Drifts a cloud right each frame by a random step chosen per cloud, scaled by the sky
 * controller's speed-up and wrapped across local x from -9 to 9.
 */
using UnityEngine;

public class CloudScript : MonoBehaviour {

    public SkyController skyController;
    private float CloudSpeed;
	// Use this for initialization
	void Start () {
       CloudSpeed = Random.Range(0.0005f, 0.001f);
	}
	
	// Update is called once per frame
    void Update()
    {
        Vector3 tempPosition = gameObject.transform.localPosition;

        // Past 9 the cloud jumps to -9, and the step is added after the wrap.
        if (tempPosition.x > 9)
        {
            tempPosition.x = -9;
        }
        else if (tempPosition.x < -9)
        {
            tempPosition.x = 9;
        }

        tempPosition.x += CloudSpeed * (skyController.SpeedUpTime + 1);
        gameObject.transform.localPosition = tempPosition;
    }
}
