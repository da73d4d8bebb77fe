/*
 * Moves the object back and forth along one line through its starting local position, with xMove
 * and yMove scaled by the same sine.
 */
using UnityEngine;

public class AutoSineMove : MonoBehaviour
{

    public float xMove = 1;
    public float yMove = -1;
    public float sineSpeed = 1;
    private float sineTimer = 0;

    private Vector3 startPosition;

    // Use this for initialization
    void Start()
    {
        startPosition = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        // With sineSpeed 1 one full cycle takes 2π, about 6.28 seconds.
        sineTimer += sineSpeed * Time.deltaTime;
        transform.localPosition = startPosition + Mathf.Sin(sineTimer) * yMove * Vector3.up +
            Mathf.Sin(sineTimer) * xMove * Vector3.right;
    }

    public void Reset()
    {
        sineTimer = 0;
    }
}
