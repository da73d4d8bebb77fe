/*
 * Runs a timed tapping minigame that adds to a clan's fundraising goal, using progress as a 0–100
 * percent of the required amount. Start reads the required amount and current contributions from
 * ClanModel. If the clan already leveled up today it shows the finished state at once. Otherwise
 * StartCountdown opens play after 3 seconds. Each tap animates a random miner, drops a pooled gold
 * chunk, adds the clan score and recomputes progress. Reaching 100 or the StartTimer clock running
 * out calls EndGame, and the next tap runs RemovePanel, which reports bars to the panel given in
 * InitGame and destroys this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FundraisingGamePanelScript : MonoBehaviour
{

    [Header("Miners")]
    public LWFSprite[] minerSet1;
    public LWFSprite[] minerSet2;
    public LWFSprite[] minerSet3;
    public LWFSprite goldPile;
    /// <summary>
    /// First frame of the GoldPile animation; the pile shows frame goldStartFrame + (int)progress,
    /// so progress 0–100 selects one of 101 frames.
    /// </summary>
    int goldStartFrame;
    int goldFrameCount;
    
    [Header("Game Objects")]
    public GameObject cleanStatue;
    public GameObject dirtyStatue;
    public GameObject spinningBG;
    public PlayerAnimationStateMachine animStateMachine;
    public GameObject goldContainer, goldChunkPrefab, smallGoldChunkPrefab;
    public TextMesh timerCounter, headerText;
    /// <summary>
    /// Receives progress as a fraction from 0 to 1; miners are added in StartMiners and removed in
    /// CheckCompletedStatus once the goal is met.
    /// </summary>
    public System.Action<float> goldbarDroppedDelegate;

    /// <summary>
    /// Counts only taps made while progress is below 100; EndGame clamps it to the server cap
    /// before converting it to bars.
    /// </summary>
    int tapCount = 0;
    float progress = 0;
    bool isPlayingGame;
    bool isGameEnding;
    float timeRemaining = 30.0f;
    /// <summary>
    /// Reset at "GO!!!" so the 3-second countdown is not subtracted from timeRemaining.
    /// </summary>
    float lastTimedTime = GHTime.time;
    bool usedDiamonds;
    ClanFundraisingPanelScript basePanel;
    public GameObject flashScreen;
    public GameObject instructionText;
    public GameObject collectPS;
    public GameObject iPadMoveDownStuff;
    /// <summary>
    /// Cleared by EndGame for 3 seconds so that taps still landing as play ends do not close the
    /// panel at once.
    /// </summary>
    bool canTakeInput = true;

	[Header ("Timer Stuff")]
    public GameObject stopwatchTimerObject;
    public TextMesh stopwatchTimerCounter;
    public GameObject redBorder;
    bool redBorderStarted;

	[Header ("Counter Stuff")]
	public TextMesh whiteTextTapCountText;
	public TextMesh goldTextTapCountText;
	public TextMesh whiteTextGoldCountText;
	public TextMesh goldTextGoldCountText;

    /// <summary>
    /// Fixed pools filled once by PopulateGoldContainer: 15 big chunks, 30 small chunks and 10
    /// collect effects, recycled in rotation and never grown.
    /// </summary>
    Queue<GameObject> goldQueue = new Queue<GameObject>();
    /// <summary>
    /// Big chunks lying on the ground and waiting for the player character to collect them in
    /// CheckGoldQueue.
    /// </summary>
    List<GameObject> goldToPickUpList = new List<GameObject>();
    Queue<GameObject> collectPSQueue = new Queue<GameObject>();
    Queue<GameObject> smallGoldQueue = new Queue<GameObject>();

    /// <summary>
    /// Replaced in Start by the clan's required amount and used as the divisor for progress; a
    /// value of zero closes the panel before any division.
    /// </summary>
    float goldBarsNeeded = 1f;
    float currentContribution = 1f;

    /// <summary>
    /// True only when the panel opens after the clan already leveled up today; RemovePanel then
    /// reports bars from taps and leaves the level unchanged.
    /// </summary>
    bool wasCompleted = false;
    /// <summary>
    /// Time in seconds spent in CheckGoldQueue without starting a pickup; once it passes 1, the
    /// pending collect callback is cleared.
    /// </summary>
    float loopClear;

	void Start()
	{
        // The HUD camera is turned off and its blocker turned on while the panel runs; RemovePanel
        // restores both.
        Singleton<HUD>.instance.camera.gameObject.SetActive(false);
        Singleton<HUD>.instance.hudScreenBlocker.SetActive(true);

        whiteTextTapCountText.gameObject.SetActive(false);
        whiteTextGoldCountText.gameObject.SetActive(false);
        goldTextTapCountText.gameObject.SetActive(false);
        goldTextGoldCountText.gameObject.SetActive(false);

        redBorder.SetActive(false);

        goldBarsNeeded = Singleton<ClanModel>.instance.clan.fundraisingRequiredAmount;
        // A required amount of zero would make the progress division below meaningless, so the
        // panel closes immediately and an alert is shown instead.
        if(goldBarsNeeded == 0)
        {
            StartCoroutine(RemovePanel(0f, 0f));
            Singleton<PanelModel>.instance.CreateAlertPanel("INVESTMENT_GAME_SERVER_FAILED");
            return;
        }

        currentContribution = Singleton<ClanModel>.instance.clan.fundraisingTotalContributions;

        // Example: contributions 250 and required 1000 give progress 25.
        progress = currentContribution / goldBarsNeeded * 100;

        StartMiners();

        StartCoroutine(UnDimScreen(1.5f));
		// Taps reach TapEvent from here on; RemovePanel removes the handler.
		Singleton<TouchController>.instance.touchEvent += TapEvent;
        headerText.gameObject.SetActive(false);

        if(Singleton<ClanModel>.instance.clan.leveledUpToday == false)
        {
            goldStartFrame = goldPile.GetLWFAnimationInfo("GoldPile").startFrame;
            goldFrameCount = goldPile.GetLWFAnimationInfo("GoldPile").frameCount;
            // Moves the pile to the frame for the current progress, for example startFrame + 25 at
            // 25 percent.
            goldPile.lwf.rootMovie.GotoAndPlay(goldStartFrame + (int)progress);
            // Normal player tapping stays off during the minigame and is switched back on in
            // RemovePanel.
            Singleton<PlayerController>.instance.tappingOn = false;
            PopulateGoldContainer();
            // Every 0.05 seconds, tries to send the player character to a dropped big chunk.
            InvokeRepeating("CheckGoldQueue", 0.05f, 0.05f);
            animStateMachine.zPosition = transform.position.z;
            StartCoroutine("StartCountdown");
            cleanStatue.gameObject.SetActive(false);
            dirtyStatue.gameObject.SetActive(true);
            instructionText.gameObject.SetActive(false);
        }
        else
        {
            progress = 100;
            // EndGame turns on the tally texts and flags; they are hidden again below because no
            // taps were made in this case.
            EndGame();
            headerText.gameObject.SetActive(true);
            cleanStatue.gameObject.SetActive(true);
            dirtyStatue.gameObject.SetActive(false);
            whiteTextTapCountText.gameObject.SetActive(false);
            whiteTextGoldCountText.gameObject.SetActive(false);
            goldTextTapCountText.gameObject.SetActive(false);
            goldTextGoldCountText.gameObject.SetActive(false);
            instructionText.SetActive(true);
            timerCounter.gameObject.SetActive(false);
            isGameEnding = true;
            wasCompleted = true;
            StartCoroutine("FlashScreen");
        }
        if (GameModel.IsIPad())
        {
            // On iPad the grouped elements are moved down by one unit.
            RectTransform rt = iPadMoveDownStuff.GetComponent<RectTransform>();

            rt.localPosition = rt.localPosition + ((Vector3.up) * -1);
        }
	}

    /// <summary>
    /// The creating panel must call this before the game ends, because RemovePanel reports its
    /// result through basePanel.
    /// </summary>
    public void InitGame(bool iUsedDiamonds, ClanFundraisingPanelScript iPanel)
    {
        usedDiamonds = iUsedDiamonds;
        basePanel = iPanel;
    }

    /// <summary>
    /// Each digit grows to twice its size over 0.25 s and shrinks back over 0.75 s, so 3, 2 and 1
    /// each last 1 second.
    /// </summary>
    IEnumerator StartCountdown()
    {
        timerCounter.text = "3";
        LeanTween.scale(timerCounter.gameObject, Vector3.one * 2.0f, 0.25f).setEase(LeanTweenType.easeInCirc);
        yield return new WaitForSeconds(0.25f);
        LeanTween.scale(timerCounter.gameObject, Vector3.one * 1.0f, 0.75f).setEase(LeanTweenType.easeOutCirc);
        yield return new WaitForSeconds(0.75f);

        timerCounter.text = "2";
        LeanTween.scale(timerCounter.gameObject, Vector3.one * 2.0f, 0.25f).setEase(LeanTweenType.easeInCirc);
        yield return new WaitForSeconds(0.25f);
        LeanTween.scale(timerCounter.gameObject, Vector3.one * 1.0f , 0.75f).setEase(LeanTweenType.easeOutCirc);
        yield return new WaitForSeconds(0.75f);

        timerCounter.text = "1";
        LeanTween.scale(timerCounter.gameObject, Vector3.one * 2.0f, 0.25f).setEase(LeanTweenType.easeInCirc);
        yield return new WaitForSeconds(0.25f);
        LeanTween.scale(timerCounter.gameObject, Vector3.one * 1.0f, 0.75f).setEase(LeanTweenType.easeOutCirc);
        yield return new WaitForSeconds(0.75f);

        timerCounter.text = "GO!!!";
        // At GO the clock starts ticking every 0.15 s, lastTimedTime is reset and isPlayingGame
        // lets taps count.
        InvokeRepeating("StartTimer", 0, 0.15f);
        lastTimedTime = GHTime.time;
        isPlayingGame = true;
        LeanTween.scale(timerCounter.gameObject, Vector3.one * 3.0f, 0.5f).setEase(LeanTweenType.easeOutCirc);
        LeanTween.alpha(timerCounter.gameObject, 0, 0.25f).setEase(LeanTweenType.easeOutCirc);
        yield return new WaitForSeconds(0.5f);
        // The scale is reset before hiding because the GO tween left it at three times its size.
        timerCounter.transform.localScale = Vector3.one * 0.85f;
        timerCounter.gameObject.SetActive(false);
        stopwatchTimerObject.SetActive(true);
    }

    /// <summary>
    /// Creates the pooled objects under goldContainer; small chunks are created at half scale.
    /// </summary>
    void PopulateGoldContainer()
    {
        for (int n = 0; n < 15; n++)
        {
            GameObject go = Object.Instantiate(goldChunkPrefab);
            go.transform.parent = goldContainer.transform;
            goldQueue.Enqueue(go);
        }
        for (int n = 0; n < 30; n++)
        {
            GameObject go = Object.Instantiate(smallGoldChunkPrefab);
            go.transform.parent = goldContainer.transform;
            go.transform.localScale = Vector3.one * 0.5f;
            smallGoldQueue.Enqueue(go);
        }
        for (int n = 0; n < 10; n++)
        {
            GameObject go = Object.Instantiate(collectPS);
            go.transform.parent = goldContainer.transform;
            go.transform.localScale = Vector3.one;
            collectPSQueue.Enqueue(go);
        }
    }

	/// <summary>
	/// Only the Began phase counts. During play, a tap mines and adds to progress. After the game
	/// ends, and once canTakeInput is restored, a tap starts RemovePanel with no delay and a 1.25 s
	/// fade.
	/// </summary>
	void TapEvent(int touchIndex, TouchType touchType, Vector3 worldPosition)
	{
        if(canTakeInput)
        {
            if (touchType == TouchType.Began)
            {
			    if(isPlayingGame == true && isGameEnding == false)
                {
                    int randomNum = 0;

                    // Random.Range with int bounds excludes the upper bound, so the result is 0, 1
                    // or 2.
                    switch(Random.Range(0, 3))
                    {
                        case 0:
                            randomNum = Random.Range(0, minerSet1.Length);
                            minerSet1[randomNum].PlayAnimation("Worker1_Mine", LWFAnimationClipType.PlayOnce, 0);
                            minerSet1[randomNum].QueueAnimation("Worker1_Idle", LWFAnimationClipType.Loop, 0);
                            minerSet1[randomNum].GetComponent<MinerScript>().Mine();
                            DropGold(minerSet1[randomNum].transform.position);                  
                            break;
                        case 1:
                            randomNum = Random.Range(0, minerSet2.Length);
                            minerSet2[randomNum].PlayAnimation("Worker2_Mine", LWFAnimationClipType.PlayOnce, 0);
                            minerSet2[randomNum].QueueAnimation("Worker2_Idle", LWFAnimationClipType.Loop, 0);
                            minerSet2[randomNum].GetComponent<MinerScript>().Mine();
                            DropGold(minerSet2[randomNum].transform.position);                  
                            break;
                        case 2:
                            randomNum = Random.Range(0, minerSet3.Length);
                            minerSet3[randomNum].PlayAnimation("Worker3_Mine", LWFAnimationClipType.PlayOnce, 0);
                            minerSet3[randomNum].QueueAnimation("Worker3_Idle", LWFAnimationClipType.Loop, 0);
                            minerSet3[randomNum].GetComponent<MinerScript>().Mine();
                            DropGold(minerSet3[randomNum].transform.position);                  
                            break;
                    }
                    AudioSource source = AudioController.instance.PlaySound(SoundEnum.GoldMineSound, 0.35f);
                    // Scales the sound's pitch by a random factor from 0.5 to 1.5 so that repeated
                    // taps sound different.
                    source.pitch = source.pitch * Random.Range(0.5f, 1.5f);

				    // Shows the pile for the progress as it stood before this tap is added.
				    goldPile.lwf.rootMovie.GotoAndPlay(goldStartFrame + (int)progress);
				    	
				    // Adds the clan score to contributions, then tells the miners the fraction
				    // from before this tap. Example: 250 + 10 out of 1000 moves progress from 25
				    // to 26.
				    if(progress < 100)
				    {
					    tapCount += 1;
					    currentContribution += Singleton<ClanModel>.instance.clan.Score;
					    goldbarDroppedDelegate(progress / 100);
				    }

				    progress = currentContribution / goldBarsNeeded * 100;
				    if(progress >= 100)
				    {
					    progress = 100;
					    // Goes one frame past the 100-percent frame for the completed pile.
					    goldPile.lwf.rootMovie.GotoAndPlay(goldStartFrame + (int)progress + 1);
					    EndGame();
				    }
			    }
			    else if(isGameEnding == true)
			    {
					StartCoroutine(RemovePanel(0f, 1.25f));
				    StopCoroutine("ConstantDimFlashing");
			    }
		    }
        }
	}

    void CheckGoldQueue()
    {
        // A new pickup starts only when chunks are waiting, the character is idle and no collect
        // callback is pending.
        if(goldToPickUpList.Count > 0 && animStateMachine.IsIdle() && animStateMachine.OnCollectMoney == null)
        {
            int randomGold = Random.Range(0, goldToPickUpList.Count);
            // A chunk that cannot be collected yet is skipped until a later call picks at random
            // again.
            if (goldToPickUpList[randomGold].GetComponent<GoldBarScript>().canCollect)
            {
                GameObject goldToPickUp = goldToPickUpList[randomGold];

                animStateMachine.SetNextPosition(goldToPickUp.transform.position);
                loopClear = 0;
                System.Action<Vector3> removeDelegate = null;
                // This one-shot callback hides the chunk, plays a collect effect at its position,
                // removes the chunk from the list and unsubscribes itself, so the next pickup can
                // begin.
                removeDelegate = (position) =>
                {
                    GameObject go = goldToPickUpList[randomGold];
                    go.SetActive(false);
                    GameObject collectPS = collectPSQueue.Dequeue();
                    if (collectPS != null)
                    {
                        collectPS.SetActive(false);
                        // Turning the pooled effect off and then on re-enables it so that it
                        // starts over.
                        collectPS.SetActive(true);
                        collectPS.transform.position = goldToPickUp.transform.position;
                        collectPSQueue.Enqueue(collectPS);
                    }
                    goldToPickUpList.Remove(go);
                    loopClear = 0;
                    animStateMachine.OnCollectMoney -= removeDelegate;
                };
                animStateMachine.OnCollectMoney += removeDelegate;
            }
        }
        else
        {
            // Adds the frame delta on each call; after more than 1 second without a pickup
            // starting, any callback left waiting is dropped so pickups cannot stay blocked.
            loopClear += Time.deltaTime;
            if(loopClear > 1)
            {
                loopClear = 0;
                animStateMachine.OnCollectMoney = null;
            }
        }
    }

    /// <summary>
    /// About 20 percent of drops are big chunks, the cases where Random.value is above 0.8.
    /// </summary>
    void DropGold(Vector3 position)
    {
        bool bigChunk = Random.value > 0.8f;

        GameObject goldBar = bigChunk ? goldQueue.Dequeue() : smallGoldQueue.Dequeue();

        if (bigChunk)
        {
            // The big chunk goes straight back to the end of the queue. If it is still on the
            // ground, this tap drops no big chunk.
            goldQueue.Enqueue(goldBar);
            if (!goldBar.activeSelf)
            {
                SetGoldActive(goldBar, position);
                goldToPickUpList.Add(goldBar);
            }
        }
        else
        {
            // Small chunks are always reused, so the oldest one jumps to the new position even if
            // it is still visible.
            SetGoldActive(goldBar, position);
            smallGoldQueue.Enqueue(goldBar);          
        }       
    }

    void SetGoldActive(GameObject goldBar, Vector3 position)
    {
        goldBar.SetActive(true);
        // Keeps the miner's x and y but uses a fixed depth relative to the container.
        goldBar.transform.position = new Vector3(position.x, position.y, goldContainer.transform.position.z - 2.95f);
        goldBar.GetComponent<GoldBarScript>().Init();
    }

    /// <summary>
    /// Runs every 0.15 s from GO. Each tick checks the value from the previous tick, then subtracts
    /// the real elapsed time. The first tick shows nothing because 30 is not below 30, and the game
    /// ends once 1 second or less remains.
    /// </summary>
    void StartTimer()
    {
        if (timeRemaining < 30)
        {
            stopwatchTimerCounter.text = ((int)timeRemaining).ToString();
        }
        if (timeRemaining <= 6 && redBorderStarted == false)
        {
            // Started only once, because redBorderStarted guards it.
            StartCoroutine("GrowOutAndFade");
            redBorderStarted = true;
        }
        if (timeRemaining <= 1)
        {
            StopCoroutine("GrowOutAndFade");
            // Pulsing is turned off so the 100× scale tween alone controls the border.
            redBorder.GetComponent<IconPulsing>().enabled = false;
            LeanTween.scale(redBorder, Vector3.one * 100.0f, 2);
            headerText.gameObject.SetActive(true);
            headerText.text = LocalizationModel.GetLocalizedString("FUNDRAISING_GAME_TIMESUP");
            StartCoroutine(PulseGameObject(headerText.gameObject, 2f, 0.25f, 1f, 0.75f));
            EndGame();
            CancelInvoke("StartTimer");
        }
        timeRemaining -= GHTime.time - lastTimedTime;
        lastTimedTime = GHTime.time;
    }

    void RedBorderIn()
    {
        redBorder.GetComponent<IconPulsing>().enabled = true;
    }
   
    /// <summary>
    /// Each second resets the counter's scale and colour, then grows it to 3× while fading its
    /// alpha; StartTimer stops it by name.
    /// </summary>
    IEnumerator GrowOutAndFade()
    {
        while (true)
        {
            stopwatchTimerCounter.transform.localScale = Vector3.one;
            stopwatchTimerCounter.GetComponent<Renderer>().material.color = Color.white;
            LeanTween.scale(stopwatchTimerCounter.gameObject, Vector3.one * 3.0f, 1).setEase(LeanTweenType.easeOutCirc);
            LeanTween.alpha(stopwatchTimerCounter.gameObject, 0, 1).setEase(LeanTweenType.easeOutCirc);
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Reached when progress hits 100 in TapEvent, when time runs out in StartTimer, or from Start
    /// when the goal was met earlier today. It blocks input for 3 s, handles completion, flips the
    /// flags so the next tap closes the panel, and shows the tallies.
    /// </summary>
    void EndGame()
    {
        canTakeInput = false;
        Invoke("DelayStopInputTake", 3f);
        CheckCompletedStatus();
        CancelInvoke("StartTimer");
        isPlayingGame = false;
        isGameEnding = true;
        StartCoroutine(ConstantDimFlashing(instructionText, 0.75f));
        instructionText.gameObject.SetActive(true);
		whiteTextTapCountText.gameObject.SetActive(true);
		whiteTextGoldCountText.gameObject.SetActive(true);
		goldTextTapCountText.gameObject.SetActive(true);
		goldTextGoldCountText.gameObject.SetActive(true);
        stopwatchTimerObject.SetActive(false);

        // Example: with a cap of 100, 130 taps are counted as 100 and converted to bars.
        tapCount = tapCount > ServerVarsModel.fundraisingTapCountCap ? ServerVarsModel.fundraisingTapCountCap : tapCount;
        float goldBarsDonated = Singleton<ClanModel>.instance.GetBarsFromTaps(tapCount);
        string goldBarsString = TeltaRel.ShowDoubleInShortString(goldBarsDonated);

        // The static lines get the final numbers at once, while IncreaseGoldTextAnimation counts
        // the gold lines up from zero.
        whiteTextTapCountText.text = LocalizationModel.GetLocalizedString("FUNDRAISING_GAME_TAPPED_TEXT") + " " + "<color='#ffffff00'>" + tapCount.ToString() + "</color>" + " " + LocalizationModel.GetLocalizedString("FUNDRAISING_GAME_TIMES");
		whiteTextGoldCountText.text = LocalizationModel.GetLocalizedString("FUNDRAISING_GAME_GOLDCOUNT_TEXT") + " " + "<color='#ffffff00'>" + goldBarsString + "</color>" + " " + LocalizationModel.GetLocalizedString("FUNDRAISING_GAME_GOLD_BARS");

        // The tap count starts counting after a 2-second delay, and the bar count starts at once;
        // each takes 2 seconds.
        StartCoroutine(IncreaseGoldTextAnimation(goldTextTapCountText, tapCount, 2.0f, false, 2.0f));
		StartCoroutine(IncreaseGoldTextAnimation(goldTextGoldCountText, goldBarsDonated, 2.0f, true));
    }

    void DelayStopInputTake()
    {
        canTakeInput = true;
    }

    /// <summary>
    /// When progress has reached 100, the daily level-up flag is set and the next bonus is applied
    /// only if neither was done today. The miners then cheer from random frames so they are out of
    /// step. They are unsubscribed so later progress calls do not move them. The timer-end sound
    /// plays in every case.
    /// </summary>
    void CheckCompletedStatus()
    {
		if (progress >= 100)
		{
            if(Singleton<ClanModel>.instance.clan.leveledUpToday == false)
            {
                Singleton<ClanModel>.instance.clan.leveledUpToday = true;
			    Singleton<ClanModel>.instance.SetClanBonus(Singleton<ClanModel>.instance.clan.fundraisingNextBonus);
            }
		    cleanStatue.gameObject.SetActive(true);
            dirtyStatue.gameObject.SetActive(false);
			spinningBG.gameObject.SetActive(true);

            for (int m = 0; m < minerSet1.Length; m ++)	
            {
                minerSet1[m].PlayAnimation("Worker1_Cheer", LWFAnimationClipType.Loop, 0);
                goldbarDroppedDelegate -= minerSet1[m].GetComponent<MinerScript>().UpdateMinerPosition;

                int startFrame = minerSet1[m].GetLWFAnimationInfo("Worker1_Cheer").startFrame;
                int frameCount = minerSet1[m].GetLWFAnimationInfo("Worker1_Cheer").frameCount;
                minerSet1[m].SetAnimationFrame(Random.Range(startFrame, startFrame + frameCount));
                minerSet1[m].Play();

                minerSet1[m].GetComponent<MinerScript>().FinalizePosition();
            }
            for (int m = 0; m < minerSet2.Length; m++)
            {
                minerSet2[m].PlayAnimation("Worker2_Cheer", LWFAnimationClipType.Loop, 0);
                goldbarDroppedDelegate -= minerSet2[m].GetComponent<MinerScript>().UpdateMinerPosition;

                int startFrame = minerSet2[m].GetLWFAnimationInfo("Worker2_Cheer").startFrame;
                int frameCount = minerSet2[m].GetLWFAnimationInfo("Worker2_Cheer").frameCount;
                minerSet2[m].SetAnimationFrame(Random.Range(startFrame, startFrame + frameCount));
                minerSet2[m].Play();
                minerSet2[m].GetComponent<MinerScript>().FinalizePosition();
            }
            for (int m = 0; m < minerSet3.Length; m++)
            {
                minerSet3[m].PlayAnimation("Worker3_Cheer", LWFAnimationClipType.Loop, 0);
                goldbarDroppedDelegate -= minerSet3[m].GetComponent<MinerScript>().UpdateMinerPosition;   

                int startFrame = minerSet3[m].GetLWFAnimationInfo("Worker3_Cheer").startFrame;
                int frameCount = minerSet3[m].GetLWFAnimationInfo("Worker3_Cheer").frameCount;
                minerSet3[m].SetAnimationFrame(Random.Range(startFrame, startFrame + frameCount));
                minerSet3[m].Play();
                minerSet3[m].GetComponent<MinerScript>().FinalizePosition();
            }
            stopwatchTimerObject.gameObject.SetActive(false);
            headerText.gameObject.SetActive(true);
            headerText.text = LocalizationModel.GetLocalizedString("FUNDRAISING_GAME_CONGRATS");
			StartCoroutine(PulseGameObject(headerText.gameObject, 2f, 0.25f, 1f, 0.75f));
			StartCoroutine("FlashScreen");
			AudioController.instance.PlaySound(SoundEnum.InvestmentGameCheer, null, 1);
   		}
		AudioController.instance.PlaySound(SoundEnum.TimerEnd, null, 1);
	}
   
    /// <summary>
    /// Places every miner for the current progress fraction and starts its idle loop at a random
    /// frame. It then subscribes the miner to goldbarDroppedDelegate, which must happen before any
    /// tap invokes the delegate.
    /// </summary>
    void StartMiners()
    {
        for(int n = 0; n < minerSet1.Length; n ++)
        {
            minerSet1[n].GetComponent<MinerScript>().UpdateMinerPosition(progress / 100);
            minerSet1[n].PlayAnimation("Worker1_Idle", LWFAnimationClipType.Loop, 0);

            int startFrame = minerSet1[n].GetLWFAnimationInfo("Worker1_Idle").startFrame;
            int frameCount = minerSet1[n].GetLWFAnimationInfo("Worker1_Idle").frameCount;
            minerSet1[n].SetAnimationFrame(Random.Range(startFrame, startFrame + frameCount));
            minerSet1[n].Play();
            goldbarDroppedDelegate += minerSet1[n].GetComponent<MinerScript>().UpdateMinerPosition;
        }
        for (int n = 0; n < minerSet2.Length; n++)
        {
            minerSet2[n].GetComponent<MinerScript>().UpdateMinerPosition(progress / 100);
            minerSet2[n].PlayAnimation("Worker2_Idle", LWFAnimationClipType.Loop, 0);

            int startFrame = minerSet2[n].GetLWFAnimationInfo("Worker2_Idle").startFrame;
            int frameCount = minerSet2[n].GetLWFAnimationInfo("Worker2_Idle").frameCount;
            minerSet2[n].SetAnimationFrame(Random.Range(startFrame, startFrame + frameCount));
            minerSet2[n].Play();
            goldbarDroppedDelegate += minerSet2[n].GetComponent<MinerScript>().UpdateMinerPosition;
        }
        for (int n = 0; n < minerSet3.Length; n++)
        {
            minerSet3[n].GetComponent<MinerScript>().UpdateMinerPosition(progress / 100);
            minerSet3[n].PlayAnimation("Worker3_Idle", LWFAnimationClipType.Loop, 0);

            int startFrame = minerSet3[n].GetLWFAnimationInfo("Worker3_Idle").startFrame;
            int frameCount = minerSet3[n].GetLWFAnimationInfo("Worker3_Idle").frameCount;
            minerSet3[n].SetAnimationFrame(Random.Range(startFrame, startFrame + frameCount));
            minerSet3[n].Play();
            goldbarDroppedDelegate += minerSet3[n].GetComponent<MinerScript>().UpdateMinerPosition;
        }
    }

    /// <summary>
    /// Scales to scale1 over duration1, then to scale2 over duration2; the waits keep the two
    /// tweens in sequence.
    /// </summary>
    IEnumerator PulseGameObject(GameObject go, float scale1, float duration1, float scale2, float duration2)
    {
        LeanTween.scale(go, Vector3.one * scale1, duration1).setEase(LeanTweenType.easeInCirc);
        yield return new WaitForSeconds(duration1);
        LeanTween.scale(go, Vector3.one * scale2, duration2).setEase(LeanTweenType.easeOutCirc);
        yield return new WaitForSeconds(duration2);
    }   
	
	IEnumerator RemovePanel(float delayDestroy = 1f, float fadeOutTime = 1.5f)
	{
		// Unsubscribing first stops further taps during the fade from starting this coroutine
		// again.
		Singleton<TouchController>.instance.touchEvent -= TapEvent;
        headerText.text = string.Empty;
        instructionText.gameObject.SetActive(false);
        whiteTextTapCountText.gameObject.SetActive(false);
        whiteTextGoldCountText.gameObject.SetActive(false);
        goldTextTapCountText.gameObject.SetActive(false);
        goldTextGoldCountText.gameObject.SetActive(false);
		yield return new WaitForSeconds(delayDestroy);
        StartCoroutine(DimScreen(fadeOutTime));
		yield return new WaitForSeconds(fadeOutTime);
        // Play state and the HUD are restored only after the screen has faded to black.
        Singleton<PlayerController>.instance.tappingOn = true;
        Singleton<HUD>.instance.camera.gameObject.SetActive(true);
        Singleton<HUD>.instance.hudScreenBlocker.SetActive(false);

        // Bars from the capped tap count, unless this play met the goal, where the rest of the
        // requirement is reported instead.
        int goldBars = Singleton<ClanModel>.instance.GetBarsFromTaps(tapCount);
        // Example: with 1000 required and 940 already contributed, a play that meets the goal
        // reports 60 bars and raises the local fundraising level by one.
        if(progress >= 100 && !wasCompleted)
        {
            goldBars = Singleton<ClanModel>.instance.clan.fundraisingRequiredAmount - Singleton<ClanModel>.instance.clan.fundraisingTotalContributions;
            Singleton<ClanModel>.instance.clan.fundraisingLevel++;
        }
        basePanel.ReturnToPanel(goldBars, usedDiamonds, wasCompleted);

        // The object is destroyed only after the result has been handed to basePanel.
        Destroy(gameObject);
	}

	/// <summary>
	/// Flashes the overlay from transparent white to opaque in 0.05 s, then fades it out over 2.5
	/// s; the tweens keep running after the coroutine ends.
	/// </summary>
	IEnumerator FlashScreen()
	{
		flashScreen.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1.0f, 0);
		LeanTween.alpha(flashScreen, 1, 0.05f);
		yield return new WaitForSeconds(0.05f);
		LeanTween.alpha(flashScreen, 0, 2.5f);
        yield return null;
	}

    IEnumerator DimScreen(float time)
    {
        // Color.clear has black RGB, so raising its alpha to 1 fades the overlay to black.
        flashScreen.GetComponent<SpriteRenderer>().color = Color.clear;
		LeanTween.alpha(flashScreen, 1, time);
        yield return null;
    }

    IEnumerator UnDimScreen(float time)
    {
        // Starts from opaque black and fades the overlay out, revealing the panel.
        flashScreen.GetComponent<SpriteRenderer>().color = Color.black;
        LeanTween.alpha(flashScreen, 0, time);
        yield return null;
    }

    /// <summary>
    /// Alternates the alpha between 0 and 1, each change taking speed seconds, until the coroutine
    /// is stopped or this object is destroyed.
    /// </summary>
    IEnumerator ConstantDimFlashing(GameObject gameObject, float speed)
    {
        while(true)
        {
            LeanTween.alpha(gameObject, 0, speed);
            yield return new WaitForSeconds(speed);
            LeanTween.alpha(gameObject, 1, speed);
            yield return new WaitForSeconds(speed);
        }
    }

    /// <summary>
    /// After delay, rebuilds the text each frame with the value moved from 0 toward valueTo by
    /// timer / totalTime. For example, valueTo 100 over 2 s shows 25 at 0.5 s. Bars are formatted
    /// in short form, while taps are truncated to an int.
    /// </summary>
    IEnumerator IncreaseGoldTextAnimation(TextMesh textMesh, float valueTo, float totalTime, bool isGoldBars, float delay = 0f)
    {
        float startingValue = 0;
        yield return new WaitForSeconds(delay);

        float timer = 0.0f;
        while (timer < totalTime)
        {
            float totalProgress = timer / totalTime;
            textMesh.text = (isGoldBars ? "<color='#ffffff00'>" + LocalizationModel.GetLocalizedString("FUNDRAISING_GAME_GOLDCOUNT_TEXT") : "<color='#ffffff00'>" + LocalizationModel.GetLocalizedString("FUNDRAISING_GAME_TAPPED_TEXT")) + "</color>" + "<color='#ffd700'>" + " " + (isGoldBars ? TeltaRel.ShowDoubleInShortString(Mathf.Lerp(startingValue, valueTo, totalProgress)) : ((int)Mathf.Lerp(startingValue, valueTo, totalProgress)).ToString()) + (isGoldBars ? " </color>" + "<color='#ffffff00'>" + LocalizationModel.GetLocalizedString("FUNDRAISING_GAME_GOLD_BARS") + "</color>" : " </color>" + "<color='#ffffff00'>" + LocalizationModel.GetLocalizedString("FUNDRAISING_GAME_TIMES") + "</color>");
            yield return null;
            timer += Time.deltaTime;
        }
    }
}
