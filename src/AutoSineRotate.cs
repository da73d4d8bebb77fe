/*
 * Swings the local Z rotation between minRotation and maxRotation, keeping the X and Y angles read
 * in Start.
 */
using UnityEngine;

public class AutoSineRotate : MonoBehaviour
{

    public float minRotation;
    public float maxRotation;
    public float speed = 1;
    private float sineTimer = 0;
    Vector3 rotationVec = Vector3.zero;

    // Use this for initialization
    void Start()
    {
        rotationVec = transform.localEulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        // (sin+1)/2 maps the sine into 0..1, so a timer of 0 gives the midpoint.
        rotationVec.z = Mathf.LerpAngle(minRotation, maxRotation, (Mathf.Sin(sineTimer * speed) + 1) / 2);
        transform.localEulerAngles = rotationVec;
        sineTimer += Time.deltaTime;
    }

    public void Reset()
    {
        sineTimer = 0;
    }

}
