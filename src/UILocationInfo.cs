/*
 * Stores in and out positions and tween settings for a UI element, and at start records whether it
 * already sits at the in position.
 */
using UnityEngine;

public class UILocationInfo:MonoBehaviour {

    public float delay;
    public RectTransform rectTransform;

    public bool isIn;
    public Vector3 Pos_IN = Vector3.zero;
    public Vector3 Pos_OUT = Vector3.zero;
    public LeanTweenType InAnimationType = LeanTweenType.easeSpring;
    public LeanTweenType OutAnimationType = LeanTweenType.easeSpring;
    public float animDuration = 0.5f;
    
	// Use this for initialization
	void Awake () {
        rectTransform = GetComponent<RectTransform>();
	}

    void Start() {
        // With a RectTransform the anchored position is compared, otherwise local x and y. Vector2
        // equality tolerates tiny float error, and the z of Pos_IN is ignored.
        if (rectTransform != null) {
            isIn = (rectTransform.anchoredPosition == (Vector2)Pos_IN);
        }
        else {
            isIn = ((Vector2)transform.localPosition == (Vector2)Pos_IN);
        }
    }
}
