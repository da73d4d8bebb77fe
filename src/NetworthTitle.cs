/*
 * Shows the player's title and a progress bar toward the next power of ten of their highest net
 * worth, and plays a rank-up sequence when that power changes. Once the game loads it computes the
 * bar and title once, then polls every half second. A rank-up grants diamonds, hides the bar,
 * moves the title down and plays two queued animations on each sprite; the completion handler
 * restores the layout when the last player clip ends. Awake and OnDestroy subscribe and
 * unsubscribe the same three handlers and must stay paired.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NetworthTitle : MonoBehaviour {
    /// <summary>
    /// Seconds before the first poll and between later polls.
    /// </summary>
    private const float DELTA_TIME = 0.5f;

    public Text titleText;
    public Image progressBar;
    public Image barFill;
    public NetworthPlayerLWFSprite playerLWF;
    public NetworthEffectLWFSprite effectLWF;
    public ParticleSystem psEffect;

    /// <summary>
    /// The title index last shown; a poll that finds a different index counts as a rank-up.
    /// </summary>
    private int currentTitleIndex;
    
    void Awake() {
        GameController.instance.GameLoadedDelegate += GameLoadedHandler;
        playerLWF.animationCompleteDelegate += AnimationCompleteHandler;
        LocalizationModel.instance.LanguageChangedDelegate += UpdateLanguage;
    }

    void OnDestroy() {
        GameController.instance.GameLoadedDelegate -= GameLoadedHandler;
        playerLWF.animationCompleteDelegate -= AnimationCompleteHandler;
        LocalizationModel.instance.LanguageChangedDelegate -= UpdateLanguage;
    }
    
    void Start() {
        playerLWF.gameObject.SetActive(false);
        effectLWF.gameObject.SetActive(false);
    }
    
    void GameLoadedHandler(bool isNewGame, bool isNewWorld) {
        // The initial pass sets the title without treating the loaded value as a rank-up.
        CalculateNetworth(true);

        InvokeRepeating("RepeatCalculate", DELTA_TIME, DELTA_TIME);
    }
    
    void RepeatCalculate() {
        CalculateNetworth();
    }

    void CalculateNetworth(bool isInit = false) {
        double percentage = 0;
        // The title index is the whole-number exponent of the best net worth; at or past three
        // times maxPlayerTitleIndex the bar stays full.
        int titleIndex = (int)AchievementModel.instance.GetMaxNetworthExponentDouble();
        
        if (titleIndex >= ServerVarsModel.maxPlayerTitleIndex * 3) {
            percentage = 1;
        } else {
            double currentNetworth = System.Math.Pow(10, (double)titleIndex);
            double nextNetworth = System.Math.Pow(10, (double)titleIndex + 1);
            // Progress is measured from 10^index to 10^(index+1). For example, with index 3 and net
            // worth 5000, the fill is (5000-1000)/(10000-1000) = 0.44.
            double diffNetworth = AchievementModel.instance.statsMaxNetworth - currentNetworth;
            
            // Net worth under the current power gives a near-empty bar instead of a negative one,
            // e.g. 0.01/9000 at index 3.
            if (diffNetworth < 0) {
                diffNetworth = 0.01;
            }
            
            // Only applies when the index is below -1, where 10^(index+1) falls under 1.
            if (nextNetworth < 1) {
                nextNetworth = 1;
            }
            
            percentage = diffNetworth / (nextNetworth - currentNetworth);
            
            if (percentage > 1) {
                percentage = 1;
            }
        }
        
        barFill.transform.localScale = new Vector3((float)percentage, 1, 1);

        if (isInit) {
            currentTitleIndex = titleIndex;
            UpdateTitle();
        } else if (currentTitleIndex != titleIndex) {
            currentTitleIndex = titleIndex;
            UpdateTitle();
            RankUp();
        }
    }
    
    void UpdateLanguage(Language language) {
        UpdateTitle();
    }
    
    void UpdateTitle() {
        titleText.text = PlayerModel.instance.GetCurrentTitle();
    }
    
    void RankUp() {
        int diamonds = IAPModel.instance.GetNewTitleDiamond();
        
        IAPModel.instance.AddDiamondsWithAnimation(diamonds, DiamondTransactionType.Networth, progressBar.transform.position);
        
        playerLWF.gameObject.SetActive(true);
        effectLWF.gameObject.SetActive(true);
        progressBar.gameObject.SetActive(false);
        titleText.GetComponent<RectTransform>().anchoredPosition = Vector3.down * 20;
        
        playerLWF.PlayAnimation(NetworkPlayerAnim.RankUpStart, LWFAnimationClipType.PlayOnce);
        playerLWF.QueueAnimation(NetworkPlayerAnim.RankUpEnd, LWFAnimationClipType.PlayOnce);
        effectLWF.PlayAnimation(NetworkEffectAnim.Start, LWFAnimationClipType.PlayOnce);
        effectLWF.QueueAnimation(NetworkEffectAnim.End, LWFAnimationClipType.PlayOnce);
        psEffect.Play();
        
        PulseTitle();
    }
    
    void PulseTitle() {
        // Repeats itself from its own completion callback, growing to 1.5 and back, until
        // AnimationCompleteHandler calls StopTween on the title.
        TeltaRel.ScaleTo(titleText.gameObject, Vector3.one * 1.5f, 0.1f, 0f, LeanTweenType.easeOutBack, () => {
            TeltaRel.ScaleTo(titleText.gameObject, Vector3.one, 0.2f, 0f, LeanTweenType.easeOutBack, () => {
                PulseTitle();
            });
        });
    }

    /// <summary>
    /// RankUpStart shrinks the title to nothing; RankUpEnd undoes the layout changes RankUp made,
    /// showing the bar and hiding both sprites.
    /// </summary>
    void AnimationCompleteHandler(string anim) {
        if (anim == "RankUpStart") {
            TeltaRel.StopTween(titleText.gameObject);
            TeltaRel.ScaleTo(titleText.gameObject, Vector3.zero, 0.3f);
        } else if (anim == "RankUpEnd") {
            TeltaRel.StopTween(titleText.gameObject);
            titleText.transform.localScale = Vector3.one;
            titleText.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            progressBar.gameObject.SetActive(true);
            playerLWF.gameObject.SetActive(false);
            effectLWF.gameObject.SetActive(false);
        }
    }
}
