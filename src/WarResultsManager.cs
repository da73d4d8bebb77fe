/*
 * Runs the war results sequence: a newscaster intro, then a battle where the player's soldier
 * defeats one country after another. InitWarData builds countryOrder from the leaderboard, and
 * Start wires the buttons and reporter callbacks and queues the news clips. When the reporter
 * starts AnimWarResult, the battle screen appears; when that clip completes, GetWarResults zooms
 * in and places the first opponent. Update walks each opponent to soldierEndX, where
 * StartAttackSoldiers either defeats it and spawns the next or ends the battle. ShutDown then
 * leads to the results panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public partial class WarResultsManager : MonoBehaviour {
    
    public WarNewsLWFSprite newsReport;
    public WarNewsLWFSprite newsScreen;
    
    public GameObject blocker;
    public GameObject warScreen;
    
    public Text backText;
    public Button backButton;
    public Button fastForwardButton;
    
    public Transform soldierPosition;
    public List<WarScreenParallaxObject> parallaxObjects;
        
    public Text rankText;
    
    public float soldierStartX;
    public float soldierEndX;
    /// <summary>
    /// Horizontal speed of the current opponent in local units per second. Update moves the
    /// opponent only while this is nonzero, and SetMoveSpeed sets it to 0 once the battle ends.
    /// </summary>
    public float moveSpeed;        
    
    /// <summary>
    /// Set once the last opponent is reached. After that, SetMoveSpeed gives no speed and
    /// StartAttackSoldiers spawns no further opponent.
    /// </summary>
    bool battleOver = false;
    /// <summary>
    /// Becomes true when AnimWarResult starts. From then on the back button closes the screen
    /// instead of skipping the news intro.
    /// </summary>
    bool showingWar = false;
    
    /// <summary>
    /// Country codes in leaderboard order, so index 0 is rank 1 and the displayed rank is the index
    /// plus one.
    /// </summary>
    List<string> countryOrder;
    /// <summary>
    /// Index in countryOrder of the country being faced. It starts at the last index and counts
    /// down as opponents fall.
    /// </summary>
    int currentCountry;
    /// <summary>
    /// Last valid index of countryOrder, that is, the count minus one.
    /// </summary>
    int numCountries;
    
    //Sounds
    AudioSource newsSound;
    AudioSource chargeSound;
    
    //Timings
    public float newscasterSoundDelayTime = 1.5f;
    public float preZoomTime = 0.2f;
    public float zoomTime = 1.0f;    
    
    //Animation timings
    public float soldierMoveFactor = 1f;    
    /// <summary>
    /// numScreenAnim and numReporterAnim are how many AnimN clips exist for the screen and the
    /// reporter; numScreenAnimPlay is how many screen clips get queued.
    /// </summary>
    int numScreenAnim = 3;
    int numScreenAnimPlay = 3;
    int numReporterAnim = 3;
        
    //Soldier prefabs
    GameObject soldierPrefab;
    List<WarSoldierLWFSprite> recycledSoldierPrefabs;
    
    WarSoldierLWFSprite soldierSelf;
    WarSoldierLWFSprite soldierOther;
    
    //Flag prefabs
    GameObject flagPrefab;
    /// <summary>
    /// Inactive flags kept for reuse. RemoveWarFlag adds to this list and GetFlag takes from it.
    /// </summary>
    List<WarFlagScript> recycledFlagPrefabs;
    
    /// <summary>
    /// Speed curve parameters read by SetMoveSpeed. FastForwardButtonClickedHandler overwrites all
    /// three.
    /// </summary>
    public float attackMoveTimeMin = 1.0f;
    public float attackMoveTimeMaxDiff = 9000f;
    public float power = 0.5f;
    /// <summary>
    /// Distance each opponent walks. With start 6 and end 1 it is 5, so an attackMoveTime of 2.5 s
    /// gives a moveSpeed of 2.
    /// </summary>
    float moveDistance = 0.5f;
    float numCountryMultiplier = 1f;
    
    Dictionary<string, object> serverData;
    
    GameObject warParent;
    
    // Use this for initialization
    void Start () {
        // Shows the skip label; GetWarResults switches it to the close label once the battle is
        // under way.
        backText.text = LocalizationModel.GetLocalizedString("SKIP");
        
        newsReport.animationCompleteDelegate += NewAnimationCompleteHandler;
        newsReport.animationStartDelegate += NewAnimationStartHandler;
        
        backButton.onClick.AddListener(BackButtonClickedHandler);
        fastForwardButton.onClick.AddListener(FastForwardButtonClickedHandler);
        
        moveDistance = soldierStartX - soldierEndX;
        
        // The reporter callbacks are attached just above, so the queued AnimWarResult start and
        // completion are both caught.
        PlayNewsAnimaion();
        FadeInBlocker();
        
        recycledSoldierPrefabs = new List<WarSoldierLWFSprite>();
        recycledFlagPrefabs = new List<WarFlagScript>();
                
        rankText.text = string.Empty;
        // Fast forward appears only once GetWarResults has placed the first opponent.
        fastForwardButton.gameObject.SetActive(false);
    }
    
    void Update() {
        // Runs only while an opponent is walking. With moveSpeed 2, soldierMoveFactor 1 and a 0.5
        // s frame, x drops by 1.
        if (moveSpeed != 0) {
            Vector3 newPos = soldierOther.gameObject.transform.localPosition;
            newPos.x -= (moveSpeed * soldierMoveFactor) * Time.deltaTime;
            
            // On arrival, x is clamped to soldierEndX. StartAttackSoldiers then either replaces
            // the opponent at soldierStartX or zeroes moveSpeed, so the same arrival is not
            // handled again on the next frame.
            if (newPos.x <= soldierEndX) {
                newPos.x = soldierEndX;                
                soldierOther.gameObject.transform.localPosition = newPos;
                
                StartAttackSoldiers();
            }
            
            else {
                soldierOther.gameObject.transform.localPosition = newPos;
            }
        }
    }
    
    public void InitWarData(Dictionary<string, object> serverData, GameObject parent) {
        warParent = parent;
        
        // With null data, the war object is destroyed instead.
        if (serverData != null) {
            this.serverData = serverData;
            
            if (this.serverData.ContainsKey("leaderboard")) {
                countryOrder = new List<string>();
                
                List<object> leaderboard = this.serverData["leaderboard"] as List<object>;
                
                // Entries that are not dictionaries or that lack country_code are skipped, so the
                // indexes count only the kept entries.
                foreach (object iterLeader in leaderboard) {
                    Dictionary<string, object> iterLeaderData = iterLeader as Dictionary<string, object>;
                    
                    if (iterLeaderData != null) {
                        if (iterLeaderData != null && iterLeaderData.ContainsKey("country_code")) {
                            string code = iterLeaderData["country_code"].ToString();                            
                            countryOrder.Add(code);
                        }
                    }
                }
                
                // For 5 kept codes, numCountries is 4 and currentCountry starts at 4, which is
                // shown as rank 5.
                numCountries = countryOrder.Count - 1;    
                
                currentCountry = numCountries;         
                
                // Scales progress into 0..1 for the speed curve. A single entry counts as one step.
                numCountryMultiplier = 1f / Mathf.Max(numCountries, 1);
            }
        }        
        else {            
            DestroyWarPrefab();
        }
    }
    
    void FadeInBlocker() {
        blocker.SetActive(true);
    }
    
    /// <summary>
    /// Plays the entry clips and starts the delayed newscaster sound. It then queues playCount
    /// distinct screen clips alongside random reporter clips, and ends the reporter queue with
    /// AnimWarResult.
    /// </summary>
    void PlayNewsAnimaion() {
        newsReport.PlayAnimation(WarNewsAnimations.Enter);
        newsScreen.PlayAnimation(WarNewsAnimations.Enter);
        
        // Started by name so that BackButtonClickedHandler can cancel it with StopCoroutine using
        // the same name.
        StartCoroutine("DelayWarSound");
        
        int playCount = numScreenAnimPlay;
        // Capped so the distinct draw below never needs more values than the range
        // 1..numScreenAnim holds.
        if (playCount > numScreenAnim)
            playCount = numScreenAnim;
        
        List<int> screenRandNumbers = new List<int>();

        for (int i = 0; i < playCount; ++i) {
			int count = screenRandNumbers.Count;
            
            
            // Draws among the values still unused, because the int Random.Range excludes its upper
            // bound. Trace with 3 clips and 2 drawn first: the second draw is 1 or 2, and a 2 is
            // bumped past the taken 2 to 3. The third draw can only be 1, leaving a full
            // permutation.
            int randomIndex = Random.Range(1, numScreenAnim - count + 1);
            
            for (int j = 0; j < count; ++j) {
                if (screenRandNumbers[j] < randomIndex)
                    ++randomIndex;
            }
            
            while (screenRandNumbers.Contains(randomIndex))
                ++randomIndex;
            
            screenRandNumbers.Add(randomIndex);
        }

        for (int i = 0; i < playCount; ++i) {
			var randomAnim = (WarNewsAnimations)(int)TeltaRel.GetEnum(typeof(WarNewsAnimations), "Anim" + screenRandNumbers[i]);
            // Reporter clips are drawn independently of each other, so they can repeat.
            var randomReporter = (WarNewsAnimations)(int)TeltaRel.GetEnum(typeof(WarNewsAnimations), "Anim" + Random.Range(1,numReporterAnim+1));

            newsScreen.QueueAnimation(randomAnim);
            newsReport.QueueAnimation(randomReporter);
        }
        
        // The start of this clip shows the battle screen, and its completion starts GetWarResults.
        newsReport.QueueAnimation(WarNewsAnimations.AnimWarResult);
    }
    
    IEnumerator DelayWarSound() {
        yield return new WaitForSeconds(newscasterSoundDelayTime);
        newsSound = AudioController.instance.PlaySound(SoundEnum.Newscaster, gameObject, 1f);
    }
    
    void NewAnimationCompleteHandler(string completedAnim) {
        // Clips are reported as strings, so they are matched against the enum member names.
        if (completedAnim == WarNewsAnimations.AnimWarResult.ToString()) {
            StartCoroutine(GetWarResults());
        }
        
        else if (completedAnim == WarNewsAnimations.ShutDown.ToString()) {
            // Completion of ShutDown's clip is where the results panel is built from serverData
            // and this war object is removed.
            Singleton<PanelModel>.instance.CreateWarResultsPanel(serverData);
            DestroyWarPrefab();
        }
    }
    
    void NewAnimationStartHandler(string startedAnim) {
        if (startedAnim == WarNewsAnimations.AnimWarResult.ToString()) {
            showingWar = true;            
            backButton.gameObject.SetActive(false);            
            
            warScreen.SetActive(true);
            
            // The player's soldier is created here and idles until GetWarResults sets it running.
            soldierSelf = GetSoldierLWF(true);
            soldierSelf.PlayAnimation(WarSoldierAnimations.Idle, LWFAnimationClipType.Loop);
        }
    }
    
    /// <summary>
    /// Waits preZoomTime, then tweens warScreen to the origin and to 0.166 scale over zoomTime.
    /// After waiting out the tween, it shows the starting rank and places the first opponent at x
    /// 6.
    /// </summary>
    IEnumerator GetWarResults() {
        newsReport.PlayAnimation(WarNewsAnimations.AnimWarResultEnd);
        yield return new WaitForSeconds(preZoomTime);
        
        LeanTween.moveLocal(warScreen, Vector2.zero, zoomTime);
        LeanTween.scale(warScreen, new Vector3(0.166f, 0.166f, 1f), zoomTime);
        
        yield return new WaitForSeconds(zoomTime);
        
        // currentCountry is still the last index here, so this shows the lowest rank.
        rankText.text = LocalizationModel.GetLocalizedString("RANK") + ": " + (currentCountry + 1).ToString();
        backText.text = LocalizationModel.GetLocalizedString("CLOSE");
        fastForwardButton.gameObject.SetActive(true);
        backButton.gameObject.SetActive(false);
        
        soldierOther = GetSoldierLWF(false);
        soldierOther.PlayAnimation(WarSoldierAnimations.Idle, LWFAnimationClipType.Loop);
        
        Vector3 newPos = soldierOther.transform.localPosition;
        newPos.x = 6.0f;
        soldierOther.transform.localPosition = newPos;
        
        newsReport.transform.localPosition = new Vector3(0,0,1);
        
        // When Run_Init completes, SoldierAnimationCompleteHandler starts the charge sound and the
        // opponent's walk.
        soldierSelf.PlayAnimation(WarSoldierAnimations.Run_Init);
        soldierSelf.QueueAnimation(WarSoldierAnimations.Run, LWFAnimationClipType.Loop);
    }
    
    /// <summary>
    /// needToCreate is false for the opponent already placed by GetWarResults. It is true after a
    /// defeat, when a new opponent is placed at soldierStartX.
    /// </summary>
    void StartMoveSoldiers(bool needToCreate) {
        if (needToCreate) {
            soldierOther = GetSoldierLWF(false);
        
            Vector3 newPos = soldierOther.gameObject.transform.localPosition;
            newPos.x = soldierStartX;
            soldierOther.gameObject.transform.localPosition = newPos;
        }
        
        soldierOther.PlayAnimation(WarSoldierAnimations.Run, LWFAnimationClipType.Loop);
                
        SetMoveSpeed();
    }
    
    /// <summary>
    /// Trace with 5 codes and the player at index 2: the opponents at 4 and 3 fall and the rank
    /// goes 5, 4, 3. At index 2 the code matches, the battle ends and rank 3 stays. With the player
    /// at index 0, the fall of index 1 ends the battle and shows rank 1.
    /// </summary>
    void StartAttackSoldiers() {
        // Decrements stop at index 1, whose defeat goes through the battle-over branch instead.
        if (countryOrder[currentCountry] != Singleton<AccountModel>.instance.countryCode && currentCountry != 1) {
            currentCountry -= 1;
            soldierOther.PlayAnimation(WarSoldierAnimations.Death);
            
            AudioController.instance.PlaySound(SoundEnum.warImpact);
            
            rankText.text = LocalizationModel.GetLocalizedString("RANK") + ": " + (currentCountry + 1).ToString();
        }
        
        else {
            battleOver = true;
            
            if (chargeSound != null)
                chargeSound.Stop();
            
            AudioController.instance.PlaySound(SoundEnum.warCrowdCheer, gameObject, 1f);
            
            // battleOver is already set, so this zeroes moveSpeed and stops both Update and the
            // parallax layers.
            SetMoveSpeed();
            
            // Reaching the player's own code means every lower-ranked country has fallen, so the
            // opponent just idles.
            if (countryOrder[currentCountry] == Singleton<AccountModel>.instance.countryCode) {
                soldierOther.PlayAnimation(WarSoldierAnimations.Idle, LWFAnimationClipType.Loop);
                soldierSelf.PlayAnimation(WarSoldierAnimations.Win, LWFAnimationClipType.Loop);
            }
            
            else {
                AudioController.instance.PlaySound(SoundEnum.warImpact);
                soldierOther.PlayAnimation(WarSoldierAnimations.Death);
                soldierSelf.PlayAnimation(WarSoldierAnimations.Win, LWFAnimationClipType.Loop);
                
                // currentCountry is 1 here, so adding 0 shows rank 1, one above the index just
                // defeated.
                rankText.text = LocalizationModel.GetLocalizedString("RANK") + ": " + (currentCountry + 0).ToString();
            }
            
            fastForwardButton.gameObject.SetActive(false);
            backButton.gameObject.SetActive(true);
            
            // Closes on its own after 5 s unless the back button does it first; the warScreen
            // check in ShutDown keeps a second call from repeating it.
            StartCoroutine(ShutDownDelayed());
        }
        
        if (!battleOver)
            StartMoveSoldiers(true);
    }
    
    /// <summary>
    /// When the player's Run_Init ends, the looping charge sound starts and the opponent placed by
    /// GetWarResults begins walking.
    /// </summary>
    void SoldierAnimationCompleteHandler(string completedAnim) {
        if (completedAnim == WarSoldierAnimations.Run_Init.ToString()) {
            chargeSound = AudioController.instance.PlaySound(SoundEnum.warCharge, gameObject, 1f);
            chargeSound.loop = true;
            StartMoveSoldiers(false);
        }
    }
    
    /// <summary>
    /// Before the battle shows, this skips the intro by jumping the reporter to AnimWarResult. It
    /// also silences the newscaster, whether that sound is still pending or already playing.
    /// Afterwards the same button closes the screen.
    /// </summary>
    void BackButtonClickedHandler() {
        if (!showingWar) {
            newsReport.PlayAnimation(WarNewsAnimations.AnimWarResult);            
            
            StopCoroutine("DelayWarSound");
            if (newsSound != null)
                newsSound.Stop();                
            
            backButton.gameObject.SetActive(false);            
        }
        
        else {
            ShutDown();
        }
    }
    
    /// <summary>
    /// Switches to the short speed curve and lets the player close early.
    /// </summary>
    void FastForwardButtonClickedHandler() {
        SetFastForwardSpeed();
        
        fastForwardButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// The warScreen check makes this act once: the first call hides warScreen, so later calls from
    /// the button or ShutDownDelayed only hide the back button.
    /// </summary>
    public void ShutDown() {
        backButton.gameObject.SetActive(false);
        
        if (warScreen.activeSelf) {
            warScreen.SetActive(false);
            newsScreen.gameObject.SetActive(false);
            
            newsReport.PlayAnimation(WarNewsAnimations.ShutDown);
        }
    }
    
    public IEnumerator ShutDownDelayed() {
        yield return new WaitForSeconds(5f);
        ShutDown();
    }
    
    /// <summary>
    /// attackMoveTime = min + ((numCountries − currentCountry + 1) × numCountryMultiplier)^power ×
    /// maxDiff. With the fast-forward values and 5 codes, the first opponent gives 0.25^10 ≈ 0,
    /// about 0.18 s, and index 1 gives 1^10, so 0.78 s. moveSpeed is then moveDistance divided by
    /// that time.
    /// </summary>
    void SetMoveSpeed() {
        if (battleOver) {
            moveSpeed = 0f;
        }
        
        else {
            float attackMoveTime = (attackMoveTimeMin) + (Mathf.Pow((numCountries - currentCountry + 1) * numCountryMultiplier, power) * attackMoveTimeMaxDiff);
            
            moveSpeed = moveDistance / attackMoveTime;
        }
        
        // The parallax layers take the same speed value, so they stop together with the opponent
        // when the battle ends.
        for (int i = 0; i < parallaxObjects.Count; ++i) {
            parallaxObjects[i].ShowSide();
            parallaxObjects[i].moveAmount = moveSpeed;
        }
    }
    
    /// <summary>
    /// Overwrites the curve for the rest of this screen's life. The new speed applies at once,
    /// including to the opponent already walking.
    /// </summary>
    void SetFastForwardSpeed() {
        attackMoveTimeMin = 0.18f;
        attackMoveTimeMaxDiff = 0.6f;
        power = 10f;
        
        SetMoveSpeed();
    }
    
    //--Flag Prefabs--
    public WarFlagScript GetFlag() {
        // Reuses a pooled flag if one is found, scanning from the end and skipping null entries,
        // which stay in the list. Otherwise it loads WarFlagPrefab from Resources on first use,
        // caches it and instantiates a copy. It returns null if the prefab cannot be loaded.
        if (recycledFlagPrefabs.Count > 0) {
            for (int i = recycledFlagPrefabs.Count - 1; i >= 0; i--) {
                WarFlagScript flagSprite = recycledFlagPrefabs[i];
                
                if (flagSprite != null) {
                    recycledFlagPrefabs.RemoveAt(i);
                    
                    flagSprite.gameObject.SetActive(true);
                    
                    flagSprite.gameObject.transform.localRotation = Quaternion.identity;
                    
                    return flagSprite;
                }
            }
        }
        
        WarFlagScript result = null;
        
        if (flagPrefab == null) {
            flagPrefab = Resources.Load("Prefabs/WarFlagPrefab") as GameObject;
            
            if (flagPrefab != null) {
                GameObject tempParent = Instantiate(flagPrefab) as GameObject;
                
                if (tempParent != null) {
                    result = tempParent.GetComponent<WarFlagScript>();
                }
            }
        }
        
        else {
            GameObject tempParent = Instantiate(flagPrefab) as GameObject;
                
                if (tempParent != null) {
                    result = tempParent.GetComponent<WarFlagScript>();
                }
        }
        
        return result;
    }
    
    /// <summary>
    /// Deactivates the flag and pools it for the next GetFlag; null is ignored.
    /// </summary>
    public void RemoveWarFlag(WarFlagScript flagSprite) {
        if (flagSprite != null) {
            flagSprite.gameObject.SetActive(false);
            recycledFlagPrefabs.Add(flagSprite);
        }
    }
    
    /// <summary>
    /// Destroys the whole parent object when InitWarData supplied one; otherwise only this
    /// component is destroyed and its GameObject remains.
    /// </summary>
    void DestroyWarPrefab() {
        if (warParent != null)
            Destroy(warParent);
        
        else
            Destroy(this);
    }
}
