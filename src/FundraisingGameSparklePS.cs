/*
 * Fades this object's RectTransform to transparent over fadeTime, then destroys the object after
 * destroyTime seconds.
 */
using UnityEngine;

public class FundraisingGameSparklePS : MonoBehaviour
{
    public float destroyTime = 1f;
    public float fadeTime = 0.75f;

    void Start()
    {
        LeanTween.alpha(GetComponent<RectTransform>(), 0, fadeTime);
        Invoke("DestroySelf", destroyTime);
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }
}
