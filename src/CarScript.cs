/*
 * Runs an endless coroutine that, after each random wait, drives a randomly tinted car across the
 * screen from one edge to the other. A looping engine sound fades in before the car appears and
 * fades out after it leaves. Cars appear only once the highest net-worth exponent from the
 * achievement model reaches minShownExp. Each pass picks a direction, speed and colour, then moves
 * the car a fixed step per frame with small random jitter until it passes x ±7.5. The car is
 * hidden two seconds later.
 */
using System.Collections;
using UnityEngine;

public class CarScript : MonoBehaviour {
    public ParticleSystem exhaust;
    public GameObject CarBody;
    public GameObject Car;
    private float driveSpeed;
    public float minDriveSpeed;
    public float maxDriveSpeed;
    public float minFrequency;
    public float maxFrequency;
    private float wheelRotation;
    private Vector3 currentCarPosition;
    private float driveXPosition;
    private AudioSource engineSound;
    /// <summary>
    /// A value of 1 starts the car at the left edge and drives it right; -1 mirrors the body and
    /// drives it left from the right edge.
    /// </summary>
    private int flip = 1;

    public int minShownExp = 5;

    private float wheelSpeed = 3;

    private void Start()
    {
        currentCarPosition = Car.transform.position;
        driveXPosition = -7.4f;
        StartCoroutine("MoveCar");
        engineSound = AudioController.instance.PlaySound(SoundEnum.CarDrive);
        engineSound.volume = 0.0f;
        engineSound.loop = true;
    }

    private IEnumerator MoveCar ()
    {

        while (true)
        {

            yield return new WaitForSeconds(Random.Range(minFrequency, maxFrequency));

            if (Singleton<AchievementModel>.instance.GetMaxNetworthExponent() < minShownExp)
            {
                continue;
            }

            // Recreates the engine source if it has been destroyed, since a destroyed Unity object
            // compares equal to null.
            if (engineSound == null)
            {
                engineSound = AudioController.instance.PlaySound(SoundEnum.CarDrive);
                engineSound.volume = 0.0f;
                engineSound.loop = true;
            }

            engineSound.pitch = Random.Range(0.8f, 1.2f);

            AudioController.instance.FadeInSound(engineSound, 0.07f, 0.5f);

            yield return new WaitForSeconds(0.5f);


            Car.SetActive(true);

            if (Random.Range(-1f, 1f) < 0)
            {
                flip = -1;
            }
            else
            {
                flip = 1;
            }
            CarBody.transform.localScale = new Vector3(flip, 1, 1);
            driveSpeed = Random.Range(minDriveSpeed, maxDriveSpeed);
            // With flip 1 the car starts at -7.4 and moves right; the inner loop ends once x
            // exceeds 7.5.
            driveXPosition = 7.4f * -flip;
            CarBody.GetComponent<tk2dSprite>().color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
            while (true)
            {
                if (wheelRotation > 360)
                {
                    wheelRotation = wheelRotation - 360;
                }

                wheelRotation += wheelSpeed;

                // The jitter is an offset of the body inside the car object, so it shakes the
                // sprite without moving the car's path.
                CarBody.transform.localPosition = new Vector3(Random.Range(-0.02f, 0.02f), Random.Range(-0.02f, 0.02f), 0);
                CarBody.transform.eulerAngles = new Vector3(0, 0, Random.Range(-2f, 2f));
                // The step is per frame and not scaled by Time.deltaTime. For example, a speed of
                // 0.1 covers the roughly 14.9 units in about 149 frames.
                driveXPosition += driveSpeed * flip;
                Car.transform.position = new Vector3(driveXPosition, currentCarPosition.y, currentCarPosition.z);
                if (driveXPosition > 7.5f || driveXPosition < -7.5f)
                {
                    break;
                }
                yield return null;
            }


            if (engineSound == null)
            {
                engineSound = AudioController.instance.PlaySound(SoundEnum.CarDrive);
                engineSound.volume = 0.0f;
                engineSound.loop = true;
            }
            AudioController.instance.FadeOutSound(engineSound, 0.5f, 0f);

            // Waiting lets the 0.5 second fade finish before the car is hidden.
            yield return new WaitForSeconds(2f);

            Car.SetActive(false);
        }
    }

    private void Update()
    {

    }

}
