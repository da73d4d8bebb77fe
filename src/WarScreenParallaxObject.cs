/*
 * Scrolls a background layer left at moveAmount times parallaxFactor per second while moveAmount
 * is nonzero, wrapping it by parallaxWidth.
 */
using UnityEngine;

public class WarScreenParallaxObject : MonoBehaviour {    
    public GameObject parralaxSide;
    
    public float parallaxFactor;
    public float parallaxWidth;
    public float moveAmount;
	
	// Update is called once per frame
	void Update () {
        if (moveAmount != 0) {
            Vector3 newPos = gameObject.transform.localPosition;
            newPos.x -= (moveAmount * parallaxFactor) * Time.deltaTime;
            
            // With width 10, an x of −10.5 becomes −0.5, so x stays above −parallaxWidth.
            while (newPos.x <= -parallaxWidth) {
                newPos.x += parallaxWidth;
            }        
        
            gameObject.transform.localPosition = newPos;
        }
	}
    
    public void ShowSide() {
        if (parralaxSide != null)
            parralaxSide.SetActive(true);
    }
}
