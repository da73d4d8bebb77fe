/*
 * Scales this object through a list of pulses each time it is enabled. Each pulse tweens the
 * object up, then down, waiting out each tween and the gap after it. The whole list loops while
 * repeat stays set, and disabling the object ends the sequence.
 */
using UnityEngine;
using System.Collections;

public class IconPulsing : MonoBehaviour{

   public bool repeat;
   public Pulse[] pulses;

    [System.Serializable]
    public struct Pulse{
        
        public float pulseUpTime;
        public float pulseDownTime;
        public float pulseUpScale;
        public float pulseDownScale;
        public float delayTilNextPulse;
        }

	void OnEnable() {
        StartCoroutine(PulseIcon());
        
    }

    IEnumerator PulseIcon(){
        
        // The flag is read only after each full pass, so every pass runs once and clearing it lets
        // the current pass finish first.
        do
        {           
        for (int i = 0; i < pulses.Length; i++)
            {
                var currPulse = pulses[i];

                LeanTween.scale(gameObject, Vector3.one * currPulse.pulseUpScale, currPulse.pulseUpTime);
                yield return new WaitForSeconds(currPulse.pulseUpTime);
                LeanTween.scale(gameObject, Vector3.one * currPulse.pulseDownScale, currPulse.pulseDownTime);
                yield return new WaitForSeconds(currPulse.pulseDownTime);
                yield return new WaitForSeconds(currPulse.delayTilNextPulse);
            }
        } while (repeat);
    }

	void OnDisable () {
        // Stops the pulse loop, so the next enable starts a fresh loop at the first pulse instead
        // of running beside an old one.
        StopAllCoroutines();
	}
}
