/*
 * Turns taps and skill triggers into dropped money, and drives the player character that collects
 * it. Each tap passes a rate limit first. DropMoney then credits PlayerModel, takes a money object
 * from the recycling queue and places it one frame later; critical drops are also kept in
 * criticalMoneyQueue. Each time the animation state machine finishes a state, StateFinishedHandler
 * picks the next one in priority order: prestige, world change, burst, bulldoze, critical bags,
 * then ordinary money. CollectMoneyHandler gathers coins around the point the state machine
 * reports, and the recycle handler keeps moneyCount and groundMoneyCount in step. Prestige and
 * world changes fade a white blocker sprite in or out around GameController's world and reset
 * events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class PlayerController : Singleton<PlayerController>
{
    /// <summary>
    /// Pending action that StateFinishedHandler consumes; the state field starts at Normal, the
    /// first value. CritBag means a bag has been chosen but its collection step has not yet run.
    /// NewWorld holds off money collection until the new world has loaded. Prestige and Burst
    /// request those animations on the next state finish.
    /// </summary>
    private enum PlayerState
    {
        Normal,
        CritBag,
        AutoTap,
        Prestige,
        Burst ,
        NewWorld
    }
    
    /// <summary>
    /// Length in seconds of each tap-rate window; ClearTapsSinceLastCheckLoop resets the counter at
    /// this period.
    /// </summary>
    private const float tapCheckInterval = 0.25f;
    public TouchableButton tapButton;
    public PlayerAnimationStateMachine stateMachine;
    public MoneyQueue queue;
    public TapQueue tapQueue;
    public TapQueue criticalTapQueue;
    public ParticleSystemQueue smallCollectQueue;
    public ParticleSystemQueue mediumCollectQueue;
    public ParticleSystemQueue largeCollectQueue;
    public BoxCollider floor;
    public GameObject prestigeBlocker;
    public SpriteRenderer whiteSprite;
    /// <summary>
    /// Money objects taken from the queue and not yet recycled; StateFinishedHandler looks for
    /// ordinary money only while this is above zero.
    /// </summary>
    private int moneyCount = 0;
    [HideInInspector]
    public bool tappingOn = true;
    /// <summary>
    /// Depth given to the last drop; NextMoneyZ keeps it between 0 and maxMoneyZ.
    /// </summary>
    private float moneyZ = 0;
    private float maxMoneyZ = -0.2f;

    public MakeItRainAnimationScript autoTapAnimation;
    private int tapsSinceLastCheck = 0;
    private int tapsAllowedPerInterval;
    /// <summary>
    /// Range in seconds, from x to y, from which each bulldoze cooldown is drawn at random.
    /// </summary>
    public Vector2 bulldozerCooldown = Vector2.zero;
    private float bulldozerCooldownTimer;

    public PlayerLWFSprite playerSprite;
    /// <summary>
    /// Folder prefixes indexed by GameModel.currentCustomization; SwitchCustomization reads indexes
    /// 0 to 2, so three entries are needed.
    /// </summary>
    public string[] customizationPaths;

    void Awake()
    {
        // Both subscriptions are removed again in OnDestroy.
        Singleton<GameController>.instance.GameResetDelegate += ResetGameHandler;
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;

        // ServerVars values are only set at start, so we cache them when we load instead of checking repeatedly
        tapsAllowedPerInterval = (int)(ServerVarsModel.maxTapsPerSec * tapCheckInterval);

        // Example: a maxTapsPerSec of 20 gives 20 × 0.25 = 5 after truncation to int. The
        // repeating call clears the counter at once, then every 0.25 s.
        InvokeRepeating("ClearTapsSinceLastCheckLoop", 0, tapCheckInterval);
    }

    /// <summary>
    /// Set by the public animation requests and by the skill handler, and consumed in
    /// StateFinishedHandler.
    /// </summary>
    private PlayerState state;

    /// <summary>
    /// World that StateFinishedHandler enters once the UnlockNewWorld animation ends; it is reset
    /// to World1 after use.
    /// </summary>
    private WorldID newWorldOnFinish;
    // Use this for initialization
    void Start ()
    {
        // If tapButton is left unassigned, taps never reach TapButtonHandler, and only auto tap
        // and make-it-rain drop money.
        if (tapButton != null)
        {
            tapButton.OnClick += TapButtonHandler;
        }
        // The blocker starts hidden; prestige and world changes show it.
        prestigeBlocker.SetActive(false);

        queue.OnObjectRecycled += MoneyRecycledHandler;
        stateMachine.OnStateFinished += StateFinishedHandler;
        stateMachine.OnCollectMoney += CollectMoneyHandler;

        Singleton<SkillModel>.instance.skillStatusChangedDelegate += ActiveSkillChangedHandler;

        // The first bulldoze becomes possible after a random delay between bulldozerCooldown.x and
        // bulldozerCooldown.y seconds.
        bulldozerCooldownTimer = UnityEngine.Random.Range(bulldozerCooldown.x, bulldozerCooldown.y);
    }

    void Update()
    {
        // Counts the bulldoze cooldown down and clamps it at 0. StateFinishedHandler treats 0 as
        // ready and rolls a new delay when it bulldozes.
        if (bulldozerCooldownTimer>0)
        {
            bulldozerCooldownTimer -= Time.deltaTime;
            if (bulldozerCooldownTimer  < 0)
            {
                bulldozerCooldownTimer = 0;
            }
        }
    }

    void OnDestroy()
    {
        if (tapButton != null)
        {
            tapButton.OnClick -= TapButtonHandler;
        }
        queue.OnObjectRecycled -= MoneyRecycledHandler;

        stateMachine.OnStateFinished -= StateFinishedHandler;
        stateMachine.OnCollectMoney -= CollectMoneyHandler;
        
        Singleton<GameController>.instance.GameResetDelegate -= ResetGameHandler;
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
        Singleton<SkillModel>.instance.skillStatusChangedDelegate -= ActiveSkillChangedHandler;
    }
    /// <summary>
    /// Scale that mirrors a drop horizontally when a fast swipe moves in positive x.
    /// </summary>
    static Vector3 flippedScale = new Vector3(-1.0f, 1.0f, 1.0f);

	// return amount that the received money is worth..
	double DropMoney (Vector3 spawnPosition, bool isCrit,float xVelocity = 0.0f, double overrideAmount = 0, bool activeSkill = false)
    {
        // Calculate Earning from Player model
        double moneyReceivedAmount = overrideAmount > 0? overrideAmount: Singleton<PlayerModel>.instance.GetCritialAmount();

        // Critical drops credit the full amount and count toward the critical achievement. Other
        // drops credit only the override amount, or zero when none is given.
        if(isCrit) {
            Singleton<PlayerModel>.instance.EarnTapMoney(moneyReceivedAmount);
            Singleton<AchievementModel>.instance.IncrementAccuCritical();
        } else {
            Singleton<PlayerModel>.instance.EarnTapMoney(overrideAmount > 0? overrideAmount : 0);
        }

        // If the pool has nothing to hand out, the earnings above still count, but nothing is
        // shown and moneyCount is left unchanged.
        DroppedMoneyScript moneyScript = queue.GetRecycled();
        if (moneyScript != null)
        {
            AudioController.instance.PlaySound(SoundEnum.MoneyTapSound);
            // Skill bags (activeSkill) and tapped crits are set up through different calls.
            // Critical money is then moved to rest on the floor: the collider's top edge plus the
            // coin's sphere radius. It is queued so StateFinishedHandler can send the player to
            // it.
            if(isCrit) {
                if(activeSkill) {
                    moneyScript.SetCritical(moneyReceivedAmount);
                } else {
                    moneyScript.SetTapCritical(moneyReceivedAmount);
                }
                spawnPosition.y = floor.transform.position.y + floor.GetComponent<BoxCollider>().bounds.size.y / 2 + moneyScript.sphereCollider.radius;
                criticalMoneyQueue.Enqueue(moneyScript);
            }
            // SpawnMoneyPosition defers placement by one frame. moneyCount is lowered again in
            // MoneyRecycledHandler.
            StartCoroutine(SpawnMoneyPosition(moneyScript, spawnPosition));
            moneyCount++;

            // A swipe faster than 20 units in x plays the whoosh and faces the drop along the
            // swipe. Positive x flips it; otherwise normal scale is set again, since a pooled
            // object can keep an earlier flip.
            if (Mathf.Abs(xVelocity) > 20.0f && !isCrit)
            {
                // super fast money drive by!
                moneyScript.Whoosh();
                if(xVelocity > 0.0f)
                {
                    moneyScript.transform.localScale = flippedScale;
                }
                else
                {
                    moneyScript.transform.localScale = Vector3.one;
                }
            }
        }

        // when moneyReceivedAmount > ServerVarsModel.maxMoney, we limit the return value
        return (isCrit ? moneyReceivedAmount : Singleton<PlayerModel>.instance.currentProfit ) > ServerVarsModel.maxMoney? ServerVarsModel.maxMoney: (isCrit? moneyReceivedAmount: Singleton<PlayerModel>.instance.currentProfit);
    }
    /// <summary>
    /// Steps the depth by -0.01 per call. C# % keeps the dividend's sign, so values run -0.01,
    /// -0.02 … and wrap back toward 0 around -0.2, which keeps neighbouring drops at distinct
    /// depths.
    /// </summary>
    float NextMoneyZ()
    {
        moneyZ = (moneyZ - 0.01f) % maxMoneyZ;
        return moneyZ;
    }

    private void ClearTapsSinceLastCheckLoop()
    {
        tapsSinceLastCheck = 0;
    }
    
    private void TapButtonHandler (int touchIndex, TouchType type, Vector3 position)
    { 
        // While tappingOn is false, taps are ignored entirely: no money, no effect and no tap
        // stat.
        if (tappingOn) 
        {
            // this is to protect against attempts to spoof the game by forcing "tap" events
            if (tapsSinceLastCheck > tapsAllowedPerInterval)
            {
                // Example with a limit of 5: taps pass while the counter is 0 through 5, so six
                // taps get through per window. The rest return here until the next reset.
                return;
            }
            tapsSinceLastCheck++;

            Vector3 spawnPosition = position;
            // Depth comes from the rotating NextMoneyZ value, not from the touch.
            spawnPosition.z = NextMoneyZ();
            // A touch at or below y -0.2 is given a random height between 0.25 and 5.5.
            if (spawnPosition.y <= maxMoneyZ)
            {
                spawnPosition.y = UnityEngine.Random.Range(tapCheckInterval, 5.5f);
            }
            
            // get the velocity for styling
            float xVelocity = Singleton<TouchController>.instance.GetTouchVelocity(touchIndex).x;

            // The crit roll decides both the money type and which effect pool is used. The effect
            // label shows the capped value that DropMoney returns.
            bool isCrit = Singleton<PlayerModel>.instance.IsTapMoneyCritical();
            double moneyReceivedAmount = DropMoney(spawnPosition, isCrit, xVelocity);

            TapEffectScript tapEffect = isCrit ? criticalTapQueue.GetRecycled() : tapQueue.GetRecycled();
            
            if (tapEffect != null)
            {
                tapEffect.transform.position = spawnPosition;
                tapEffect.SetCollectAmount(moneyReceivedAmount);
            }
            Singleton<AchievementModel>.instance.IncrementStatsTaps();
        }
    }

    private IEnumerator SpawnMoneyPosition(DroppedMoneyScript moneyScript, Vector3 position)
    {
        // wait a frame to make sure the money is finished changing scaling front he event handler above
        yield return null;
        // After the one-frame wait, the drop is scattered up to 0.8 in x and y around the
        // position, and InterruptIdle is called on the state machine.
        float range = 0.8f;
        float randomX = UnityEngine.Random.Range(-1.0f * range, range);
        float randomY = UnityEngine.Random.Range(-1.0f * range , range);
        moneyScript.transform.position =  position + new Vector3(randomX, randomY, 0);
        stateMachine.InterruptIdle();
    }

    /// <summary>
    /// Only records the request; StateFinishedHandler starts the Prestige animation when the
    /// current state ends.
    /// </summary>
    public void DoPrestigeAnimation()
    {
        state = PlayerState.Prestige;
    }

    /// <summary>
    /// Queues the UnlockNewWorld animation. When it finishes, StateFinishedHandler shows the white
    /// blocker and calls GoToWorld, and GameLoadedHandler later fades the blocker out.
    /// </summary>
    public void PlayExpandWorldAnimation(WorldID newWorld)
    {
        newWorldOnFinish = newWorld;
        stateMachine.SetNextState(PlayerAnimationStateMachine.States.UnlockNewWorld);
        state = PlayerState.NewWorld;
    }

    /// <summary>
    /// Skips the unlock animation and fades to white before switching. The state is set after
    /// StartCoroutine, but the coroutine yields on its first line, so NewWorld is in place before
    /// GoToWorld runs.
    /// </summary>
    public void PlaySwitchWorldAnimation(WorldID newWorld)
    {
        newWorldOnFinish = newWorld;
        StartCoroutine("FadeInThenSwitchWorlds", newWorld);
        state = PlayerState.NewWorld;
    }

    /// <summary>
    /// Kept so ResetGameHandler can stop a running auto tap; only the latest one is tracked.
    /// </summary>
    private Coroutine lastAutoTapCoroutine;
    public void DoAutoTap(double amount, float duration)
    {
        lastAutoTapCoroutine = StartCoroutine(AutoTapEnum(amount,duration));
        autoTapAnimation.StartMakingItRain();
    }
    private IEnumerator AutoTapEnum(double amount, float duration)
    {
        // Waits one second, then drops amount coins per second for duration seconds; both are
        // truncated to int to form the count.
        yield return new WaitForSeconds(1);

        int loops = (int)(duration) * (int)(amount);
        Vector3 spawnPosition = new Vector3();
        float delay = 1.0f/(float)amount;
        int amountPerDrop = 1;
        // Keeps the gap between batches at 0.16 s or more by doubling the coins per batch and
        // halving the batches. Example: amount 10 and duration 5 give 50 loops at 0.1 s; one pass
        // turns this into 25 batches of 2 every 0.2 s, still 50 coins.
        while (delay < 0.16f)
        {
            amountPerDrop *= 2;
            delay *= 2;
            loops /= 2;
        }
        while (loops>0){
            int i = 0;
            while (i<amountPerDrop)
            {
                spawnPosition.x = (float)UnityEngine.Random.Range(-2.0f, 2.0f);
                spawnPosition.y = (float)UnityEngine.Random.Range(4.0f, 6.0f);
                spawnPosition.z = NextMoneyZ();
                bool isCrit = Singleton<PlayerModel>.instance.IsTapMoneyCritical();
                double tapAmount = DropMoney(spawnPosition,isCrit);
                TapEffectScript tapEffect = isCrit ? criticalTapQueue.GetRecycled() : tapQueue.GetRecycled();
                if (tapEffect != null)
                {
                    tapEffect.transform.position = spawnPosition;
                    tapEffect.SetCollectAmount(tapAmount);
                }
                i++;
            }
            yield return new WaitForSeconds(delay);
            loops--;
        }
        // Stops the rain animation started in DoAutoTap once every batch is out.
        autoTapAnimation.StopMakingItRain();
        yield return null;
    }

    public void DoMakeItRain(double amount, int bags)
    {
        StartCoroutine(MakeItRainEnum(amount,bags));
    }
    private IEnumerator MakeItRainEnum(double amount, int bags)
    {
        // Drops one critical skill bag of a fixed amount every 0.1 s. y is left at 0 because
        // DropMoney moves critical drops onto the floor, and the returned value is not used.
        int spawnBags = bags;
        Vector3 spawnPosition = new Vector3();
        while(spawnBags > 0)
        {
            spawnPosition.x = UnityEngine.Random.Range(-4.0f, 4.0f);
            spawnPosition.z = NextMoneyZ();
            DropMoney(spawnPosition,true,0,amount, true);
            spawnBags--;
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator FadeInThenSwitchWorlds(WorldID newWorld)
    {
        yield return new WaitForSeconds(0.5f);
        prestigeBlocker.SetActive(true);

        // Alpha rises from 0 toward 1 over 0.7 s of frame time, covering the screen in white
        // before GoToWorld. Example: with 0.35 s left, alpha is 1 - 0.5 = 0.5.
        float fadeTime = 0.7f;
        float curFadeTime = fadeTime;

        Color curColor = Color.white;

        while(curFadeTime>0)
        {
            curColor.a = 1 - (curFadeTime/fadeTime);
            if (curColor.a <0 )
            {
                curColor.a = 0;
            }
            whiteSprite.color = curColor;
            curFadeTime -= Time.deltaTime;
            yield return null;
        }

        Singleton<GameController>.instance.GoToWorld(newWorld);
    }

    private IEnumerator FadeOutBlocker(float fadeTime)
    {
        yield return new WaitForSeconds(0.2f);
        // Reverse fade after a world switch: after 0.2 s the white sprite goes from opaque to
        // clear over fadeTime, then the blocker is hidden.
        prestigeBlocker.SetActive(true);
        float curFadeTime = fadeTime;
        
        Color curColor = Color.white;

        while(curFadeTime>0)
        {
            curColor.a = (curFadeTime/fadeTime);
            if (curColor.a < 0)
            {
                curColor.a = 0;
            }
            whiteSprite.color = curColor;
            curFadeTime -= Time.deltaTime;
            yield return null;
        }
        prestigeBlocker.SetActive(false);
    }
    

    void StateFinishedHandler(PlayerAnimationStateMachine.States finishedState)
    {
        // Checks run in priority order, and most branches return once they set the next state. A
        // pending prestige request comes first and starts the Prestige animation.
        if (state == PlayerState.Prestige)
        {
            stateMachine.SetNextState(PlayerAnimationStateMachine.States.Prestige);
            state = PlayerState.Normal;
            return;
        }

        // After the Prestige animation the screen goes white. The first time max prestige is
        // reached, it grants the super reward and the next outfit once. It then runs the
        // reset-and-fade coroutine with a 2 s fade. This branch does not return, so the later
        // checks still run.
        if (finishedState == PlayerAnimationStateMachine.States.Prestige)
        {
            prestigeBlocker.SetActive(true);
            whiteSprite.color = Color.white;
            if(Singleton<GameModel>.instance.max_prestiged && !Singleton<GameModel>.instance.hitMaxBefore)
            {
                Singleton<PanelModel>.instance.CreateSuperRewardPanel();
                Singleton<PlayerController>.instance.SwitchCustomization();
                Singleton<GameModel>.instance.hitMaxBefore = true;
            }
            StartCoroutine("ResetGameAndFadeWhiteBlocker", 2.0f);
        }

        // When the unlock animation for a world expansion ends, the screen is covered and the
        // chosen world is loaded.
        if (finishedState == PlayerAnimationStateMachine.States.UnlockNewWorld && state == PlayerState.NewWorld)
        {
            prestigeBlocker.SetActive(true);
            whiteSprite.color = Color.white;
            Singleton<GameController>.instance.GoToWorld(newWorldOnFinish);
            newWorldOnFinish = WorldID.World1;
        }

        // While a world change is pending, no other animation is picked.
        if (state == PlayerState.NewWorld)
        {
            return;
        }

        // Activating a burst skill plays the BurstMoney animation next.
        if(state == PlayerState.Burst)
        {
            stateMachine.SetNextState(PlayerAnimationStateMachine.States.BurstMoney);
            state = PlayerState.Normal;
            return;
        }

        // first check for bulldozing across the ground
        if (groundMoneyCount>10 && bulldozerCooldownTimer <= 0)
        {
            // More than 10 coins on the ground and an expired cooldown start a bulldoze and a new
            // random cooldown.
            bulldozerCooldownTimer = UnityEngine.Random.Range(bulldozerCooldown.x, bulldozerCooldown.y);
            stateMachine.SetNextState(PlayerAnimationStateMachine.States.Bulldoze);
            state = PlayerState.Normal;
            return;
        }

        // Finishing GrabBundle, or finishing Ground while a bag target is set, means the bag step
        // is done, so state and target are cleared.
        if(finishedState == PlayerAnimationStateMachine.States.GrabBundle || 
            (finishedState == PlayerAnimationStateMachine.States.Ground && currentCritBagPos != Vector3.zero) )
        {
            state = PlayerState.Normal;
            currentCritBagPos = Vector3.zero;
        }
        
        // next crit bags
        if (state == PlayerState.CritBag)
        {
            // Second step for a chosen bag: move to it again and collect it unless it was a tapped
            // crit, then go back to Normal.
            stateMachine.SetNextPosition(currentCritBagPos);
            if (!currentCritTapped)
            {
                stateMachine.SetCollectCriticalBundle();
            }
            currentCritTapped = false;
            state = PlayerState.Normal;
            currentCritBagPos = Vector3.zero;
            return;
        }

        // crits written in the air
        if (criticalMoneyQueue.Count > 0 && UnityEngine.Random.value < 0.7f)
        {
            // Picked with 70% chance per finished state while bags are waiting, so ordinary money
            // still gets chosen sometimes. Invalid or Collected entries are thrown away. Example:
            // a queue of [collected, live] discards the first and targets the second.
            DroppedMoneyScript moneyScript = null;
            while(moneyScript == null && criticalMoneyQueue.Count > 0) {
                moneyScript = criticalMoneyQueue.Dequeue();
                if(moneyScript.state == DroppedMoneyScript.State.Invalid || moneyScript.state == DroppedMoneyScript.State.Collected) {
                    moneyScript = null;
                    continue;
                }
            } 
            
            if(moneyScript != null) {
                stateMachine.SetNextPosition(moneyScript.transform.position);
                // Tapped crits (SpawnedCriticalTap) are walked to without the bundle grab. The
                // target is kept for the CritBag step above.
                currentCritTapped = moneyScript.state == DroppedMoneyScript.State.SpawnedCriticalTap;
                if(!currentCritTapped)
                {
                    stateMachine.SetCollectCriticalBundle();
                }
                currentCritBagPos = moneyScript.transform.position;
                state = PlayerState.CritBag;
                return;
            }
        }

        // just moneys...
        if(currentMoney!=null  && finishedState == PlayerAnimationStateMachine.States.Idle)
        {
            // A coin targeted earlier is collected once the player is back in Idle, and then a new
            // one is chosen.
            currentMoney.Collect();
            currentMoney = null;
        }
        if (moneyCount > 0)
        {
            // new spawnpoint
            if(currentMoney == null || (currentMoney.state == DroppedMoneyScript.State.Invalid || currentMoney.state == DroppedMoneyScript.State.Collected)) {
                // A new random coin is picked only when there is none, or when the current one is
                // gone.
                currentMoney = queue.GetRandomSpawned();
            }
            if(currentMoney != null) {
                stateMachine.SetNextPosition(currentMoney.transform.position);
                return;
            }
        }
    }

    /// <summary>
    /// Critical drops waiting to be visited, in drop order; stale ones are skipped when dequeued.
    /// </summary>
    private Queue<DroppedMoneyScript> criticalMoneyQueue = new Queue<DroppedMoneyScript>();
    /// <summary>
    /// Vector3.zero means no bag target, and the checks above use it as that marker.
    /// </summary>
    private Vector3 currentCritBagPos = Vector3.zero;
    private bool currentCritTapped = false;
    private DroppedMoneyScript currentMoney = null;
    /// <summary>
    /// Coins on the floor: raised through IncreaseGroundMoneyCount and lowered when a floor coin is
    /// recycled. It drives the bulldoze check.
    /// </summary>
    private int groundMoneyCount = 0;

    private IEnumerator ResetGameAndFadeWhiteBlocker(float fadeTime)
    {
        // Tells CountryModel the prestige animation has ended, waits 0.5 s, fades the white sprite
        // from opaque to clear over fadeTime, then hides the blocker.
        Singleton<CountryModel>.instance.PrestigeAnimationFinishedHandler();

        yield return new WaitForSeconds(0.5f);
        float curFadeTime = fadeTime;
        
        Color curColor = Color.white;

        while(curFadeTime>0)
        {
            curColor.a = (curFadeTime/fadeTime);
            if (curColor.a < 0)
            {
                curColor.a = 0;
            }
            whiteSprite.color = curColor;
            curFadeTime -= Time.deltaTime;
            yield return null;
        }
        prestigeBlocker.SetActive(false);
    }

    private void CollectMoneyHandler (Vector3 atPosition)
    {
        const float RAY_CAST_DISTANCE = 0.6f;

        // A sphere of radius 0.6 is swept along +z with no distance limit, on layer 9 only
        // (bitmask 1 << 9). Every collider on that layer that overlaps the point in x and y is
        // gathered.
        RaycastHit[] hits = Physics.SphereCastAll(atPosition, RAY_CAST_DISTANCE, Vector3.forward, float.PositiveInfinity , 1 << 9);
        int count = 0;

        for (int i = 0; i < hits.Length; i++)
        {
            DroppedMoneyScript hit = hits[i].collider.GetComponent<DroppedMoneyScript>();
            hit.Collect();

            // If the targeted coin was picked up here, it is cleared so StateFinishedHandler picks
            // another.
            if(hit == currentMoney)
            {
                currentMoney = null;
            }

            count++;
        }

        ParticleSystemRecyclable particle = null;
        // Effect size by count: more than 7 is large, 4 to 7 medium, 0 to 3 small. Example: 5
        // coins use the medium effect.
        if (count > 7)
        {
            particle = largeCollectQueue.GetRecycled();
        }
        else if (count > 3)
        {
            particle = mediumCollectQueue.GetRecycled();
        }
        else
        {
            particle = smallCollectQueue.GetRecycled();
        }

        if (particle != null)
        {
            // z is set to 0 so the effect sits at depth 0.
            atPosition.z = 0;
            particle.transform.position = atPosition;
        }
        
        var audi = AudioController.instance.PlaySound(SoundEnum.moneyCollect);
        audi.volume = 0.2f;
        // Pitch is chosen in fifths: 1, 1.27, 1.5 or 1.69. The top fifth leaves the pitch as
        // returned.
        float ran = UnityEngine.Random.Range(0f, 1f);
        if(ran < 0.2f) 
            audi.pitch = 1f;
        else if(ran < 0.4f)  
            audi.pitch = 1.27f;
        else if(ran < 0.6f)  
            audi.pitch = 1.5f;
        else if(ran < 0.8f)  
            audi.pitch = 1.69f;
        // Reports the collected count to the state machine.
        stateMachine.SetCollectedMoney(count);
    }

    /// <summary>
    /// Counterpart of the decrement in MoneyRecycledHandler for coins with hitFloor set.
    /// </summary>
    public void IncreaseGroundMoneyCount()
    {
        groundMoneyCount++;
    }

    /// <summary>
    /// Raised by the money queue when a coin goes back to the pool.
    /// </summary>
    private void MoneyRecycledHandler (DroppedMoneyScript money)
    {
        moneyCount--;
        if(money.hitFloor)
        {
            groundMoneyCount--;
        }
    }

    /// <summary>
    /// On game reset: normal money color, every coin returned to the pool, and any auto tap stopped
    /// along with its animation.
    /// </summary>
    void ResetGameHandler()
    {
        Singleton<MoneyStateController>.instance.ChangeColor(MoneyColor.Normal);
        queue.RecycleAll(true);
        if((object)lastAutoTapCoroutine != null){
            StopCoroutine(lastAutoTapCoroutine);
            autoTapAnimation.StopMakingItRain();
        }
    }

    /// <summary>
    /// Every load plays EnterStage at once. After a world change, the white blocker fades out over
    /// 0.7 s and the state goes back to Normal.
    /// </summary>
    private void GameLoadedHandler(bool newGame, bool newWorld)
    {
        stateMachine.SetNextState(PlayerAnimationStateMachine.States.EnterStage);
        stateMachine.Interrupt();

        if (state == PlayerState.NewWorld)
        {
            StartCoroutine("FadeOutBlocker", .7f);
            state = PlayerState.Normal;
        }
    }

    void ActiveSkillChangedHandler(SkillID skill, SkillStatus status)
    {
        // when burst money's status changed to active, we need to interrupt current state to INTERRUPTED animation
        // to apply new state
        if (skill == SkillID.BurstCash || skill == SkillID.BurstCashFairy)
        {
            if (status == SkillStatus.Active)
            {
                state = PlayerState.Burst;
                stateMachine.Interrupt();
            }
        }
    }
    /// <summary>
    /// Cycles currentCustomization 0 → 1 → 2 → 0 and loads that outfit's texture sheet. The old
    /// texture is unloaded before the new one is set on the shared material, so every renderer
    /// using that material changes.
    /// </summary>
    public void SwitchCustomization()
    {
        Singleton<GameModel>.instance.currentCustomization = (Singleton<GameModel>.instance.currentCustomization + 1) % 3;
        playerSprite.animationTextureFolder = customizationPaths[Singleton<GameModel>.instance.currentCustomization] + "PlayerLWF_sheet";
        Resources.UnloadAsset(playerSprite.GetComponentInChildren<Renderer>().sharedMaterial.mainTexture);
        playerSprite.GetComponentInChildren<Renderer>().sharedMaterial.mainTexture = Resources.Load<Texture2D>(playerSprite.animationTextureFolder);
    }
}
