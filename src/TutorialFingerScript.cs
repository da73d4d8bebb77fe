/*
 * Rocks this object's local z angle between minRotation and maxRotation on a sine wave, and shows
 * toggleOnSinGO only near each peak of the wave.
 */
using UnityEngine;

public class TutorialFingerScript : MonoBehaviour {
    public float minRotation;
    public float maxRotation;
    private float sineTimer;
    private Vector3 rotationVec = Vector3.zero;

    public GameObject toggleOnSinGO;
    public float speed = 1f;
    public float toggleValue = 0.9f;

	// Use this for initialization
    void Awake() {
        if(toggleOnSinGO != null)
            toggleOnSinGO.SetActive(false);
    }

    void Start () {
        // Seeding from the current angles keeps the x and y set in the scene, because Update
        // rewrites only z.
        rotationVec = transform.localEulerAngles;
	}
	
	// Update is called once per frame
	void Update () {
        float res = Mathf.Sin(sineTimer * speed);

        // The sine is mapped from -1..1 to 0..1 and capped at toggleValue, so with 0.9 the swing
        // holds at 90% whenever res is 0.8 or more.
        rotationVec.z = Mathf.LerpAngle(minRotation, maxRotation, Mathf.Min((res + 1f) / 2f, toggleValue));
        transform.localEulerAngles = rotationVec;
        sineTimer += Time.deltaTime;

        if(toggleOnSinGO != null) {
            // This compares raw res rather than the mapped value, so with 0.9 the object shows
            // only while res is above 0.9.
            toggleOnSinGO.SetActive(( res > toggleValue ));
        }
    }

    public void Reset() {
        // Restarts the wave at sin(0), the middle of the swing.
        sineTimer = 0;
    }
}
