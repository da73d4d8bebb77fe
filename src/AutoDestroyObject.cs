/*
 * Destroys its GameObject after destroyTime seconds, optionally spawning a particle prefab and
 * calling a delegate first. Start launches a named countdown coroutine that calls DestroyNow.
 * DestroyNow then picks one ending: wait for one or two ramp-down particle systems to die out,
 * wait fadeOutTime, or destroy at once. The reset and stop methods only restart or cancel the
 * countdown, so DestroyNow can still be called directly.
 */
using UnityEngine;
using System.Collections;

public class AutoDestroyObject : MonoBehaviour
{
    public float destroyTime;
    /// <summary>
    /// Makes DestroyNow run once, so the effect spawns and the delegate fires once even if the
    /// timer and another caller both trigger it.
    /// </summary>
    private bool destroying = false;

    public bool useParticleSystem;
    public GameObject autoDestroyPS;

    public ParticleSystem rampDownPS;
    public ParticleSystem rampDownPS2;

    public delegate void DestroyObjectCall();
    public DestroyObjectCall destroyObjectCall;

    public bool fadeOut;
    public bool fadeChildren;
    public float fadeOutTime;

    // Use this for initialization
    void Start()
    {
        // Started by name so StopCoroutine with the same string can cancel it; the string must
        // match the method name exactly.
        StopCoroutine("destoryObject");
        StartCoroutine("destoryObject");
    }

    IEnumerator destoryObject()
    {
        yield return new WaitForSeconds(destroyTime);
        DestroyNow();
    }

    public void DestroyNow()
    {
        if (destroying == true)
            return;

        destroying = true;

        if (useParticleSystem == true && autoDestroyPS != null)
        {
            GameObject go = (GameObject)Instantiate(autoDestroyPS);
            go.gameObject.transform.position = gameObject.transform.position;
        }

        if (destroyObjectCall != null)
        {
            destroyObjectCall();
        }

        // Both ramp-down systems take precedence over one, which takes precedence over fadeOut;
        // rampDownPS2 alone is not checked.
        if (rampDownPS != null && rampDownPS2 != null)
        {
            StartCoroutine(destroyAfterPS2(rampDownPS, rampDownPS2));
        }
        else if (rampDownPS != null)
        {
            StartCoroutine(destroyAfterPS(rampDownPS));
        }
        else if (fadeOut == true)
        {
            StartCoroutine(fadeOutAndDestroy());
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private IEnumerator fadeOutAndDestroy()
    {
        yield return new WaitForSeconds(fadeOutTime);
        Destroy(gameObject);
    }

    IEnumerator destroyAfterPS(ParticleSystem ps)
    {
        // Emission and looping are turned off so existing particles finish; IsAlive is polled
        // every 0.1 s.
        ps.enableEmission = false;
        ps.loop = false;
        while (ps.IsAlive())
        {
            yield return new WaitForSeconds(0.1f);
        }
        Destroy(gameObject);
    }

    IEnumerator destroyAfterPS2(ParticleSystem ps, ParticleSystem ps2)
    {
        ps.enableEmission = false;
        ps.loop = false;
        ps2.enableEmission = false;
        ps2.loop = false;

        while (ps.IsAlive() || ps2.IsAlive())
        {
            yield return new WaitForSeconds(0.1f);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Restarts the countdown from zero with the new delay, e.g. 3 destroys the object 3 s after
    /// this call.
    /// </summary>
    public void ResetDestroyTimer(float newDestroyTime)
    {
        destroyTime = newDestroyTime;
        StopCoroutine("destoryObject");
        StartCoroutine("destoryObject");
    }

    public void ResetDestroyTimer()
    {
        StopCoroutine("destoryObject");
        StartCoroutine("destoryObject");
    }

    public void StopDestroyTimer()
    {
        StopCoroutine("destoryObject");
    }
}
