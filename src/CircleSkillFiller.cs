/*
 * Plays a one-shot radial fill on Start. The first semicircle rotates 180 degrees over half of
 * animationTime; then it is hidden, and the blocker semicircle is shown and rotated 180 degrees
 * over the other half.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CircleSkillFiller : MonoBehaviour {

    public GameObject skillSemiCircle1;
    public GameObject skillSemiCircle2;
    public GameObject blockerSemiCircle;
    public float animationTime = 30.0f;
    
    void Start ()
    {
        StartCoroutine(StartSkillCircle());
    }

    private IEnumerator StartSkillCircle()
    {
        LeanTween.rotate(skillSemiCircle1, Vector3.forward * 180, animationTime / 2);
        yield return new WaitForSeconds(animationTime / 2);
        skillSemiCircle1.SetActive(false);
        blockerSemiCircle.SetActive(true);
        LeanTween.rotate(blockerSemiCircle, Vector3.forward * 180, animationTime / 2);
        yield return new WaitForSeconds(animationTime / 2);  
    }
}
