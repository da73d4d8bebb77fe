/*
 * Soldier animation sprite that carries a pooled country flag from the war manager. It sends the
 * flag flying when Death starts and hands itself back to the manager when Death completes.
 */
using UnityEngine;

public class WarSoldierLWFSprite : LWFSprite<WarSoldierAnimations> {
    
    public Transform flagPosition;
    
    WarResultsManager warManager;
    WarFlagScript flag;
    
    // Use this for initialization
	void Start () {
        animationStartDelegate += AnimationStartHandler;
        animationCompleteDelegate += AnimationCompletedHandler;
	}
    
    /// <summary>
    /// Without a manager or a flag, nothing is attached. If the flag's world x scale comes out
    /// negative under a mirrored parent, its local x scale is negated so the world scale ends up
    /// positive.
    /// </summary>
    public void SetUpWarManager(WarResultsManager newManager, string countryCode) {
        warManager = newManager;
        
        if (warManager != null) {
            flag = warManager.GetFlag();
            
            if (flag != null) {
                flag.gameObject.transform.parent = flagPosition;
                flag.gameObject.transform.localPosition = Vector3.zero;
                flag.gameObject.transform.localScale = new Vector3(0.222f, 0.222f, 1);
                
                if (flag.gameObject.transform.lossyScale.x < 0)
                    flag.gameObject.transform.localScale = new Vector3(-0.222f, 0.222f, 1);
                    
                flag.SetUpFlag(countryCode, warManager);
            }
        }
    }
    
    void AnimationStartHandler(string animation) {
        if (animation == "Death") {
            if (flag != null) {
                flag.FlyAway();
            }
        }
    }
    
    void AnimationCompletedHandler(string animation) {
        if (animation == "Death") {
            if (warManager != null) {
                warManager.RemoveSoldierLWF(this);
            }
        }
    }
}
