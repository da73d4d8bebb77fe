/*
 * Animates a UI Mask's width open and closed. ToggleVisible flips isShowing, reactivates the mask
 * when opening, and restarts TweenMask. TweenMask steps currentSize by expandSpeed each frame
 * toward expandSize or zero, clamps it, and deactivates the mask once it is closed. A game-loaded
 * event closes an open mask with the same tween, or simply hides a closed one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class WorldSwitchMaskScript : MonoBehaviour 
{
    public float expandSize = 540;
    public float expandSpeed = 50;

    private Mask mask;
    private float currentSize;
    private bool isShowing = false;

    public bool IsShowing
    {
        get {
            return this.isShowing;
        }
    }

    void Awake()
    {
        mask = GetComponent<Mask>();
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
    }

    void Start()
    {
        // currentSize starts at its default of 0, so the mask begins with zero width.
        mask.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, currentSize);
    }


    void OnDestroy ()
    {
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
    }

    public void ToggleVisible()
    {
        isShowing = !isShowing;

        if(isShowing)
        {
            mask.gameObject.SetActive(true);
        }

        // Restarting the coroutine lets a toggle mid-tween reverse from the current width instead
        // of jumping.
        StopCoroutine("TweenMask");
        StartCoroutine("TweenMask");
        
    }

    /// <summary>
    /// The step is per frame, not per second. With 540 and 50 the width reads 50, 100 … 500, then
    /// 550 is clamped to 540 on the eleventh frame, and the loop exits on the twelfth.
    /// </summary>
    private IEnumerator TweenMask()
    {
        bool tweening = true;

        while(tweening)
        {
            if(isShowing && currentSize < expandSize)
            {
                currentSize += expandSpeed;
                if(currentSize > expandSize)
                {
                    currentSize = expandSize;
                }
            }
            else if (isShowing && currentSize >= expandSize)
            {
                tweening = false;
            }

            if(!isShowing && currentSize > 0)
            {
                currentSize -= expandSpeed;
                if(currentSize < 0)
                {
                    currentSize = 0;
                }
            }
            else if (!isShowing && currentSize <= 0)
            {
                tweening = false;
                // The mask is hidden only after its width has reached zero.
                mask.gameObject.SetActive(false);
            }  

            mask.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, currentSize);

            yield return null;
        }
    }

    #region GAME EVENT HANDLERS
    private void GameLoadedHandler(bool newGame, bool newWorld)
    {
        if(isShowing)
        {
            ToggleVisible();
        }
        else
        {
            mask.gameObject.SetActive(false);
        }
    }
    #endregion

}
