/*
 * Flickers an Image's alpha between 0 and 1 every 0.05 seconds and keeps its colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActivateWar_LightScript : MonoBehaviour {

    public Image LightColor;

    void Start() {
        InvokeRepeating ("changeLighting", 0, 0.05f);
    }

    private void changeLighting() {
        LightColor.color = new Color(LightColor.color.r, LightColor.color.g, LightColor.color.b, 
                                                    (Mathf.Sin(Time.time/Random.Range(10, 20)) /2) + 0.5f);
    }

}
