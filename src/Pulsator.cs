/*
 * Scales the GameObject from scaleFrom to scaleTo and back with LeanTween, over and over. It waits
 * waitTimeBetweenPulsate between pulses, and longPauseTime after every pulsatesBetweenLongPause
 * pulses. Each pulse's completion callback schedules the next one with Invoke, so StopPulsator
 * cancels both the pending Invoke and any running tween and restores scaleFrom.
 */
using UnityEngine;

public class Pulsator : MonoBehaviour
{
    public Vector3 scaleFrom = Vector3.one;
    public Vector3 scaleTo = new Vector3(1.1f, 1.1f, 1f);
    public float pulsateTime = 0.5f;
    public float waitTimeBetweenPulsate = 1f;
    public float longPauseTime = 1f;
    public bool pulsateOnEnable;
    /// <summary>
    /// A value of 0 or less turns off long pauses, and the countdown is then never touched.
    /// </summary>
    public int pulsatesBetweenLongPause;
    int longPauseCountDown;

    void OnEnable()
    {
        if (pulsateOnEnable)
        {
            StartPulsator();
        }
    }

    void OnDisable()
    {
        StopPulsator();
    }

    public void StartPulsator()
    {
        LeanTween.cancel(gameObject);
        this.transform.localScale = scaleFrom;
        longPauseCountDown = pulsatesBetweenLongPause;
        Pulsate();
    }

    public void StopPulsator()
    {
        CancelInvoke("Pulsate");
        LeanTween.cancel(gameObject);
        this.transform.localScale = scaleFrom;
    }

    void Pulsate()
    {
        // Clears any pending call so that calling StartPulsator mid-cycle does not leave two
        // scheduling chains running.
        CancelInvoke("Pulsate");
        // Each direction takes half of pulsateTime, so the ping-pong up and back lasts pulsateTime
        // in total.
        LeanTween.scale(gameObject, scaleTo, pulsateTime / 2)
            .setLoopPingPong(1)
            .setOnComplete(() =>
            {
                float nextPulsateTime = waitTimeBetweenPulsate;
                if (pulsatesBetweenLongPause > 0)
                {
                    // With a value of 3, the waits run normal, normal, long, and then the counter
                    // resets to 3 and the pattern repeats.
                    longPauseCountDown--;
                    if (longPauseCountDown == 0)
                    {
                        nextPulsateTime = longPauseTime;
                        longPauseCountDown = pulsatesBetweenLongPause;
                    }
                }

                Invoke("Pulsate", nextPulsateTime);
            });
    }
}
