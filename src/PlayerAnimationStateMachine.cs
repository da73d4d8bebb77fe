/*
 * Drives the player sprite through grab, idle and special sequences. Each requested state becomes
 * a queue of small steps, and one coroutine runs those steps in order. Callers set a target
 * position or state. When the queue runs dry, SetupNextState turns the request into steps, and
 * ProcessQueueLoop runs them. The loop pauses on any step that returns true until waitingForAction
 * is cleared by an animation-complete callback, a tween or a frame wait; steps that return false
 * run back to back in the same frame. The interrupt methods empty the queue so the loop sets up
 * the pending request on its next pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class PlayerAnimationStateMachine : MonoBehaviour
{
    /// <summary>
    /// Idle is -1 so that Top lands on 0. SetupNextState casts a sectionBoxes index straight to a
    /// state, so box 0 means Top, box 1 means Mid, and so on in declaration order. None sits below
    /// Idle and has no case in the sequence switch.
    /// </summary>
    public enum States
    {
        None = -2,
        Idle = -1,
        Top,
        Mid,
        CloseLeftHigh,
        CloseRightHigh,
        CloseLeftLow,
        CloseRightLow,
        LeftLow,
        RightLow,
        LeftMid,
        RightMid,
        LeftHigh,
        RightHigh,
        FarLeftLow,
        FarRightLow,
        FarLeftMid,
        FarRightMid,
        FarLeftHigh,
        FarRightHigh,
        Ground,
        LeftGround,
        RightGround,
        FarLeftGround,
        FarRightGround,
        BurstMoney,
        GrabBundle,
        Prestige,
        EnterStage,
        UnlockNewWorld,
        Bulldoze,
    }

    /// <summary>
    /// This sprite's scale is what the steps change, and its animation-complete event releases
    /// waiting steps. Tween steps also read its world position at the moment they run.
    /// </summary>
    [SerializeField]
    public PlayerLWFSprite playerSprite;
    /// <summary>
    /// Hidden while the UnlockNewWorld prestige clip plays and shown again after it.
    /// </summary>
    [SerializeField]
    public PlayerLWFSprite playerSpriteBack;
    /// <summary>
    /// Moved in depth and then onto the player during the Prestige sequence.
    /// </summary>
    [SerializeField]
    public GameObject moneySpritesContainer;
    /// <summary>
    /// During Prestige only element 0 stays active, while UnlockNewWorld deactivates every element.
    /// </summary>
    [SerializeField]
    public PlayerLWFSprite[] playerMoneySprites;
    [SerializeField]
    public int[] playerMoneyCutoffs;
    /// <summary>
    /// Every movement and tween step repositions this object, and its starting world y becomes
    /// defaultYPos.
    /// </summary>
    [SerializeField]
    public GameObject playerSpriteContainer;
    /// <summary>
    /// Boxes are tested in index order against a target, and the index of the first box containing
    /// it becomes the state. Tween steps use the same entry for their stretch range, so the array
    /// order must match States from Top onward.
    /// </summary>
    [SerializeField]
    public BoxCollider[] sectionBoxes;
    /// <summary>
    /// Called with the state whose sequence just emptied the queue, right before the next one is
    /// built. The first call happens at startup with Idle.
    /// </summary>
    [SerializeField]
    public Action<States> OnStateFinished;
    /// <summary>
    /// Called by a collect step with the target that was stored in goingForPosition at setup.
    /// </summary>
    [SerializeField]
    public Action<Vector3> OnCollectMoney;
    /// <summary>
    /// burstCashPS is the prefab the BurstMoney sequence instantiates at an offset from this
    /// component's position.
    /// </summary>
    [Header("Extras")]
    [SerializeField]
    public GameObject burstCashPS;
    /// <summary>
    /// Enabled only while the Bulldoze sequence tweens across the screen.
    /// </summary>
    [SerializeField]
    public GameObject bulldozerCollider;

    /// <summary>
    /// Depth written into every target position at setup, replacing the target's own z.
    /// </summary>
    public float zPosition;

    /// <summary>
    /// Resting height of the container, captured in Start. Grab sequences drop back to it, and side
    /// phases run along it.
    /// </summary>
    private float defaultYPos;
    private int collectedMoney;

    /// <summary>
    /// Assigned by a queued Prestige step to the first money sprite.
    /// </summary>
    private PlayerLWFSprite selectedMoneySprite;

    /// <summary>
    /// State whose step sequence is running; it changes only at the end of SetupNextState.
    /// </summary>
    private States currentState = States.Idle;
    private States lastState = States.Idle;
    /// <summary>
    /// Requested state. It is reset to Idle after each setup, so the next round plays idle unless a
    /// new state or position arrives.
    /// </summary>
    private States nextState = States.Idle;
    /// <summary>
    /// Counts consecutive idle rounds that have used the same idle clip.
    /// </summary>
    private int idleCount = 0;
    /// <summary>
    /// Turns a Ground setup into GrabBundle. It is cleared at every setup, whether or not it was
    /// used.
    /// </summary>
    private bool isGettingCritBundle = false;
    /// <summary>
    /// The loop sets this when a step returns true. The animation callback, a tween, a frame wait
    /// or an interrupt can clear it, and whichever does so first lets the loop continue.
    /// </summary>
    private bool waitingForAction = false;
    /// <summary>
    /// Handle of the most recent tween, kept so Interrupt can stop it.
    /// </summary>
    private Coroutine tweenCoroutine;

    /// <summary>
    /// Pending target. Vector3.zero means no target, so SetNextPosition only accepts a new one
    /// after setup has reset this.
    /// </summary>
    private Vector3 nextPosition = Vector3.zero;
    /// <summary>
    /// Target of the running sequence. It survives the clearing of nextPosition so collect steps
    /// can still report it.
    /// </summary>
    private Vector3 goingForPosition = Vector3.zero;
    private Vector3 normalScale = Vector3.one;
    /// <summary>
    /// Start sets x to -1, mirroring the sprite horizontally. Left-facing steps apply this scale,
    /// while right-facing and centred steps apply normalScale.
    /// </summary>
    private Vector3 flippedScale = Vector3.one;

    /// <summary>
    /// A queued step. Returning true makes the loop wait until waitingForAction is cleared;
    /// returning false lets the next step run at once in the same frame.
    /// </summary>
    delegate bool StateAction();
    /// <summary>
    /// Steps of the current sequence in the order they were scheduled. A new sequence is built only
    /// when this is empty.
    /// </summary>
    Queue<StateAction> actionQueue = new Queue<StateAction>();

    /// <summary>
    /// This idle clip repeats across idle rounds until SetupNextState picks another one at random
    /// from idleAnims.
    /// </summary>
    private PlayerAnimations curIdleAnim = PlayerAnimations.LookForMoney1;
    private PlayerAnimations[] idleAnims = new PlayerAnimations[] { PlayerAnimations.LookForMoney1, PlayerAnimations.LookForMoney2, PlayerAnimations.LookForMoney3, PlayerAnimations.LookForMoney4 };

    /// <summary>
    /// Starting the loop runs its first pass immediately, which builds and starts the first
    /// sequence. The scale, defaultYPos and the callback are therefore assigned before it.
    /// </summary>
    void Start()
    {
        flippedScale.x = -1;

        defaultYPos = playerSpriteContainer.transform.position.y;

        // Any completion from this sprite ends the pending wait, whatever step started that wait.
        playerSprite.animationCompleteDelegate += SpriteAnimationCompleteHandler;
        StartCoroutine("ProcessQueueLoop");
    }

    /// <summary>
    /// True while the idle sequence is the one running. It stays true for the rest of an idle round
    /// even after a new state is requested.
    /// </summary>
    public bool IsIdle()
    {
        return (currentState == States.Idle);
    }

    /// <summary>
    /// The first target wins: later calls are ignored until SetupNextState consumes the target and
    /// resets it. A target of exactly Vector3.zero reads as no target.
    /// </summary>
    public void SetNextPosition( Vector3 newPos )
    {
        if (Vector3.zero != nextPosition)
        {
            return;
        }

        nextPosition = newPos;
    }

    /// <summary>
    /// A state set here overrides the box lookup, because SetupNextState only derives a state from
    /// the position while this is still Idle.
    /// </summary>
    public void SetNextState( States newState )
    {
        nextState = newState;
    }

    public void SetCollectedMoney(int moneyCount)
    {
        collectedMoney = moneyCount;
    }

    /// <summary>
    /// Has an effect only if the next setup resolves to Ground, which then becomes GrabBundle.
    /// </summary>
    public void SetCollectCriticalBundle()
    {
        isGettingCritBundle = true;
    }

    /// <summary>
    /// Empties the queue only while the idle sequence runs, so a pending request is set up on the
    /// next pass rather than after the idle clip ends. Other sequences are left to finish. An idle
    /// sequence holds one animation step plus any steps added through ScheduleGameObjectActive, and
    /// none of these starts a tween or frame-wait coroutine.
    /// </summary>
    public void InterruptIdle()
    {
        if (currentState == States.Idle )
        {
            actionQueue.Clear();
            // Releases WaitForActionToComplete, so the loop resumes on its next check and finds
            // the queue empty.
            waitingForAction = false;
        }
    }

    /// <summary>
    /// Drops every pending step and any wait in progress, whatever the state. A running tween or
    /// frame wait is stopped, so it cannot release the next sequence's wait early.
    /// </summary>
    public void Interrupt()
    {
        // Afterwards the loop reports currentState through OnStateFinished and sets up whatever
        // nextState or nextPosition holds.
        actionQueue.Clear();
        // Stopping by name works here because frame waits are started with the string overload.
        StopCoroutine("WaitForFrames");
        if (tweenCoroutine != null) StopCoroutine(tweenCoroutine);
        waitingForAction = false;
    }

    /// <summary>
    /// Waiting step: the loop stays paused until playerSprite reports a completed animation, so the
    /// next step normally starts once this clip ends.
    /// </summary>
    void ScheduleAnimation(PlayerAnimations animation, LWFAnimationClipType type)
    {
        actionQueue.Enqueue( () => { PlayAnimation(animation, type); return true; } );
    }

    /// <summary>
    /// Starts a looping clip without waiting, so the steps after it run while the clip keeps
    /// playing.
    /// </summary>
    void ScheduleAnimationLooped(PlayerAnimations animation)
    {
        actionQueue.Enqueue(() => { PlayAnimation(animation, LWFAnimationClipType.Loop); return false; });
    }

    /// <summary>
    /// Waiting step that moves an object over time. The tween clears waitingForAction when its
    /// timer runs out, and its handle is stored for Interrupt.
    /// </summary>
    void ScheduleAnimationTween(GameObject gameObj, Vector3 endPos, float time)
    {
        actionQueue.Enqueue(() => { tweenCoroutine = StartCoroutine(DoAnimationTween(gameObj, endPos, time)); return true; });
    }

    /// <summary>
    /// Moves the object in a straight line, from where it is when the step runs toward endPos, over
    /// time seconds. The last position written is the one for the last fraction reached before the
    /// timer hits zero or below; endPos itself is never written.
    /// </summary>
    IEnumerator DoAnimationTween(GameObject gameObj, Vector3 endPos, float time)
    {
        Vector3 startPos = gameObj.transform.position;
        Vector3 pos = gameObj.transform.position;
        Vector3 distances = Vector3.zero;

        distances.x = (endPos.x - startPos.x);
        distances.y = (endPos.y - startPos.y);
        distances.z = (endPos.z - startPos.z);

        float timer = time;

        while (timer > 0)
        {
            // Fraction is elapsed time over total time. For example, with time 4 and 1 second
            // elapsed it is 0.25, so the object sits a quarter of the way along each axis.
            float percentComplete = (time - timer) / time;

            if (percentComplete > 1)
            {
                percentComplete = 1;
            }

            pos.x = startPos.x + (distances.x * percentComplete);
            pos.y = startPos.y + (distances.y * percentComplete);
            pos.z = startPos.z + (distances.z * percentComplete);

            gameObj.transform.position = pos;

            // The timer counts down by frame time, so the tween's length follows real time rather
            // than a frame count.
            timer -= Time.deltaTime;
            yield return null;
        }


        // Releases the loop, leaving the object at its last interpolated point.
        waitingForAction = false;
    }

    /// <summary>
    /// Non-waiting step that teleports the container. The sequences use it right after a tween's
    /// one-frame wait to place the player at the target.
    /// </summary>
    void ScheduleMovement(Vector3 position)
    {
        actionQueue.Enqueue( () => {
            playerSpriteContainer.gameObject.transform.position = position;
            return false; } );
    }

    /// <summary>
    /// Non-waiting step that replaces the whole local scale, which undoes any stretch a tween step
    /// applied.
    /// </summary>
    void ScheduleScale(Vector3 scale)
    {
        actionQueue.Enqueue(() => {
            playerSprite.gameObject.transform.localScale = scale; return false; } );
    }

    /// <summary>
    /// Reads goingForPosition when the step runs, not when it is scheduled. SetupNextState fills
    /// that field after enqueueing and before any step runs, so it holds the current target.
    /// </summary>
    void ScheduleMoneyCollect()
    {
        actionQueue.Enqueue(() => {
            if (OnCollectMoney != null)
            {
                OnCollectMoney(goingForPosition);
            }
            return false; } );
    }

    /// <summary>
    /// Applies a one-frame stretch toward the target along x, computed from the sprite's position
    /// at the moment the step runs. The stretch factor depends on where the target sits across the
    /// box's width, and its sign turns the sprite toward the box. The container goes halfway to the
    /// target plus offset: a player at x 0, a target at x 6 and offset 0 put it at x 3. The step
    /// does not wait; the frame-wait step scheduled after it provides the pause.
    /// </summary>
    void ScheduleTweenX(BoxCollider box, float scaleMin, float scaleMax, float offset, Vector3 goToPosition, PlayerAnimations animation)
    {
        actionQueue.Enqueue(() => {
            // These are the box's near and far edges along x, measured from the player. A box
            // centred 5 units away and 4 wide gives 3 and 7.
            float minDist = Mathf.Abs(box.gameObject.transform.position.x - playerSprite.transform.position.x) - (box.bounds.size.x / 2.0f);
            float maxDist = Mathf.Abs(box.gameObject.transform.position.x - playerSprite.transform.position.x) + (box.bounds.size.x / 2.0f);
            float boxDist = Mathf.Abs(goToPosition.x - playerSprite.transform.position.x);
            float scale = CalculateScale(minDist, maxDist, boxDist, scaleMin, scaleMax);

            // Only x is nonzero, so ChangeScaleAndPosition keeps the current y and z scale.
            Vector3 scaleVec = (box.transform.position.x < playerSprite.transform.position.x ? Vector3.left : Vector3.right) * scale;
            Vector3 moveToPos = playerSprite.transform.position;

            moveToPos.x = playerSprite.transform.position.x + ((goToPosition.x - playerSprite.transform.position.x) / 2.0f) + offset;

            ChangeScaleAndPosition(moveToPos, scaleVec);
            playerSprite.PlayAnimation(animation, LWFAnimationClipType.PlayOnce, 0);
            return false;
        });
    }

    /// <summary>
    /// Vertical counterpart of ScheduleTweenX: it stretches along y toward the target height and
    /// places the container halfway there, plus offset. Because the height is measured when the
    /// step runs, a drop step measures from wherever the previous movement left the player.
    /// </summary>
    void ScheduleTweenY(BoxCollider box, float scaleMin, float scaleMax, float offset, Vector3 goToPosition, PlayerAnimations animation)
    {
        actionQueue.Enqueue(() => {
            float minDist = Mathf.Abs(box.gameObject.transform.position.y - playerSprite.transform.position.y) - (box.bounds.size.y / 2.0f);
            float maxDist = Mathf.Abs(box.gameObject.transform.position.y - playerSprite.transform.position.y) + (box.bounds.size.y / 2.0f);
            float boxDist = Mathf.Abs(goToPosition.y - playerSprite.transform.position.y);
            float scale = CalculateScale(minDist, maxDist, boxDist, scaleMin, scaleMax);

            // For the mid-height clips, a target within 3.56 units vertically skips this step
            // entirely, changing no scale, position or clip. The frame wait that follows still
            // runs.
            if (animation == PlayerAnimations.GrabMidMid_Tween || animation == PlayerAnimations.GrabMidMid_TweenDrop )
            {
                if (boxDist <= 3.56f)
                {
                    return false;
                }
            }

            // y is negative when the box is below the player, which mirrors the sprite vertically
            // for that frame.
            Vector3 scaleVec = (box.transform.position.y < playerSprite.transform.position.y ? Vector3.down : Vector3.up) * scale;
            Vector3 moveToPos = playerSprite.transform.position;

            moveToPos.y = playerSprite.transform.position.y + ((goToPosition.y - playerSprite.transform.position.y) / 2.0f) + offset;

            ChangeScaleAndPosition(moveToPos, scaleVec);
            playerSprite.PlayAnimation(animation, LWFAnimationClipType.PlayOnce, 0);
            return false;
        });
    }

    /// <summary>
    /// Waiting step that WaitForFrames releases after one frame. It holds a tween stretch on screen
    /// until the following steps reset scale and position.
    /// </summary>
    void ScheduleWaitForFrame()
    {
        actionQueue.Enqueue(() => { 
            StartCoroutine("WaitForFrames", 1); return true; } );
    }

    /// <summary>
    /// Maps distance into [scaleMin, scaleMax] according to where it falls between minDist and
    /// maxDist, clamped at both ends. With minDist 3, maxDist 7 and distance 6 the fraction is
    /// 0.75, so a range of 1 to 2 gives 1.75. A distance of 2 clamps to 0 and gives 1.
    /// </summary>
    float CalculateScale(float minDist, float maxDist, float distance, float scaleMin, float scaleMax)
    {
        float percentComplete = (distance - minDist) / (maxDist - minDist);

        percentComplete = Mathf.Min(percentComplete, 1);
        percentComplete = Mathf.Max(percentComplete, 0);

        return Mathf.Lerp(scaleMin, scaleMax, percentComplete);
    }

    /// <summary>
    /// Any zero component is taken from the sprite's current scale, so a single-axis vector from a
    /// tween step changes only that axis. The position goes to the container, while the scale goes
    /// to the sprite itself.
    /// </summary>
    void ChangeScaleAndPosition(Vector3 finalPos, Vector3 finalScale)
    {
        if( finalScale.x == 0 )
        {
            finalScale.x = playerSprite.transform.localScale.x;
        }
        if( finalScale.y == 0)
        {
            finalScale.y = playerSprite.transform.localScale.y;
        }
        if( finalScale.z == 0)
        {
            finalScale.z = playerSprite.transform.localScale.z;
        }
        playerSpriteContainer.transform.position = finalPos;
        playerSprite.transform.localScale = finalScale;
    }

    /// <summary>
    /// Yields once per frame and then clears the flag, so with 1 frame the wait is released on the
    /// next frame.
    /// </summary>
    IEnumerator WaitForFrames( int frames )
    {
        int frameCount = frames;

        while (frameCount > 0 )
        {
            yield return null;
            frameCount--;
        }

        waitingForAction = false;
    }

    void ScheduleDebug( string message )
    {
        // Logs when the step is reached in the queue, not when it is scheduled.
        actionQueue.Enqueue(() => { Debug.Log(message); return false; } );
    }

    void ScheduleMoveGameObject(GameObject go, Vector3 newPosition)
    {
        // The position is fixed when the step is scheduled, but the object only moves when the
        // step runs.
        actionQueue.Enqueue(() => { go.transform.position = newPosition; return false; });
    }

    /// <summary>
    /// Public, so outside code can append steps. They run after the steps already queued and before
    /// the next sequence is set up.
    /// </summary>
    public void ScheduleGameObjectActive(GameObject go, bool enabled)
    {
        actionQueue.Enqueue(() => { go.SetActive(enabled); return false; });
    }

    void ScheduleGameObjectSpawn(GameObject go, Vector3 offset = new Vector3())
    {
        // Spawns at this component's own position plus offset, not at the container's position.
        actionQueue.Enqueue(() => { Instantiate(go, transform.position + offset, Quaternion.identity); return false; });
    }

    void ScheduleSelectMoneyAnimation(PlayerLWFSprite moneyLWF)
    {
        actionQueue.Enqueue(() => { selectedMoneySprite = moneyLWF; return false; });
    }

    void ScheduleSound(SoundEnum sound)
    {
        // Non-waiting, so the sound starts and the next step follows in the same frame.
        actionQueue.Enqueue(() => { AudioController.instance.PlaySound(sound, (GameObject)null, 1.0f); return false; });
    }

    /// <summary>
    /// Builds the next sequence once the queue is empty. The state comes from an explicit request,
    /// otherwise from the first section box containing the target, otherwise Idle; the bundle
    /// override is then applied. After enqueueing that state's steps it records the state as
    /// current and clears the request. Vector3 is a struct, so each Schedule call keeps its own
    /// copy of positionToUse, and later edits only affect steps scheduled after them.
    /// </summary>
    void SetupNextState()
    {
        if( States.Idle == nextState && Vector3.zero != nextPosition )
        {
            // Bounds.Contains tests all three axes, so the target's z must also fall inside the
            // box. If no box matches, the state stays Idle.
            for( int i = 0; i < sectionBoxes.Length; i++ )
            {
                if (sectionBoxes[i].bounds.Contains(nextPosition))
                {
                    // The index maps directly onto States because Top is 0: box 0 gives Top and
                    // box 4 gives CloseLeftLow.
                    nextState = (States)i;
                    break;
                }
            }
        }

        // Applies to Ground whether it was requested directly or found from a box.
        if( States.Ground == nextState && isGettingCritBundle )
        {
            nextState = States.GrabBundle;
        }

        // Working copy of the target. Each case rewrites its x or y between Schedule calls to
        // build the phases of a move.
        Vector3 positionToUse = nextPosition;

        positionToUse.z = zPosition;
        // Cleared on every setup, so the flag only covers the state built right after it was
        // raised.
        isGettingCritBundle = false;

        switch (nextState)
        {
            case States.Idle:
                // A new idle clip is picked when arriving from another state or once idleCount
                // reaches the Random.Range bound. Otherwise the same clip repeats and the count
                // keeps growing.
                if( States.Idle != currentState || idleCount >= UnityEngine.Random.Range(3,2) )
                {
                    // The int overload of Random.Range excludes its upper bound, so the index
                    // stays within idleAnims.
                    curIdleAnim = idleAnims[UnityEngine.Random.Range(0, idleAnims.Length)];
                    idleCount = 0;
                }

                idleCount++;

                ScheduleAnimation(curIdleAnim, LWFAnimationClipType.PlayOnce);
                break;
            // Vertical grab: start clip, a one-frame stretch toward the target height, a jump to
            // the target, collect between the air clips, a one-frame stretch back toward
            // defaultYPos with a -1.8 offset, then landing and the end clip.
            case States.Top:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_Start, LWFAnimationClipType.PlayOnce);
                // Holding x at the player's current x keeps the whole move vertical.
                positionToUse.x = playerSprite.transform.position.x;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabMidHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_AirStart, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_AirEnd, LWFAnimationClipType.PlayOnce);

                positionToUse.y = defaultYPos;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 2.0f, -1.8f, positionToUse, PlayerAnimations.GrabMidHigh_TweenDrop);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_End, LWFAnimationClipType.PlayOnce);
                break;
            // Same shape as Top but with the mid-height clips, a narrower 1 to 1.3 scale range and
            // a -0.82 offset on both stretches.
            case States.Mid:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabMidMid_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.x = playerSprite.transform.position.x;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 1.3f, -0.82f, positionToUse, PlayerAnimations.GrabMidMid_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidMid_AirStart, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabMidMid_AirEnd, LWFAnimationClipType.PlayOnce);

                positionToUse.y = defaultYPos;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 1.3f, -0.82f, positionToUse, PlayerAnimations.GrabMidMid_TweenDrop);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidMid_End, LWFAnimationClipType.PlayOnce);
                break;
            // Close grabs never move the player: they set facing, play the start clip, collect and
            // play the end clip. This left case reapplies the flipped scale before the end clip.
            case States.CloseLeftHigh:
                ScheduleScale(flippedScale);
                ScheduleAnimation(PlayerAnimations.GrabCloseHigh_Start, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleScale(flippedScale);
                ScheduleAnimation(PlayerAnimations.GrabCloseHigh_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.CloseRightHigh:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabCloseHigh_Start, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabCloseHigh_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.CloseLeftLow:
                ScheduleScale(flippedScale);
                ScheduleAnimation(PlayerAnimations.GrabCloseLow_Start, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabCloseLow_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.CloseRightLow:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabCloseLow_Start, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabCloseLow_End, LWFAnimationClipType.PlayOnce);
                break;
            // Side grab at ground height. y is pinned to defaultYPos, the stretch runs along x,
            // and the player lands at the target's x and collects there. Left cases use
            // flippedScale throughout, and the matching right cases mirror them with normalScale.
            case States.LeftLow:
                ScheduleScale(flippedScale);
                ScheduleAnimation(PlayerAnimations.GrabSideLow_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabSideLow_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideLow_1, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabSideLow_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.RightLow:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabSideLow_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabSideLow_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideLow_1, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabSideLow_End, LWFAnimationClipType.PlayOnce);
                break;
            // Two-phase grab: a sideways move at ground height to the target's x, then the
            // Mid-style vertical jump up to the target and back down.
            case States.LeftMid:
                ScheduleScale(flippedScale);
                ScheduleAnimation(PlayerAnimations.GrabSideHigh_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabSideHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideHigh_End, LWFAnimationClipType.PlayOnce);

                // Restores the target height for the vertical phase. nextPosition still holds the
                // target because it is only cleared at the end of setup.
                positionToUse.y = nextPosition.y;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 1.3f, -0.82f, positionToUse, PlayerAnimations.GrabMidMid_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidMid_AirStart, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabMidMid_AirEnd, LWFAnimationClipType.PlayOnce);

                positionToUse.y = defaultYPos;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 1.3f, -0.82f, positionToUse, PlayerAnimations.GrabMidMid_TweenDrop);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidMid_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.RightMid:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabSideHigh_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabSideHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideHigh_End, LWFAnimationClipType.PlayOnce);

                positionToUse.y = nextPosition.y;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 1.3f, -0.82f, positionToUse, PlayerAnimations.GrabMidMid_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidMid_AirStart, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabMidMid_AirEnd, LWFAnimationClipType.PlayOnce);

                positionToUse.y = defaultYPos;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 1.3f, -0.82f, positionToUse, PlayerAnimations.GrabMidMid_TweenDrop);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidMid_End, LWFAnimationClipType.PlayOnce);
                break;
            // Same two phases as LeftMid, but the vertical phase uses the high clips, the 1 to 2
            // range and Top's -1.8 drop offset.
            case States.LeftHigh:
                ScheduleScale(flippedScale);
                ScheduleAnimation(PlayerAnimations.GrabSideHigh_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabSideHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideHigh_End, LWFAnimationClipType.PlayOnce);

                positionToUse.y = nextPosition.y;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabMidHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_AirStart, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_AirEnd, LWFAnimationClipType.PlayOnce);

                positionToUse.y = defaultYPos;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 2.0f, -1.8f, positionToUse, PlayerAnimations.GrabMidHigh_TweenDrop);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.RightHigh:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabSideHigh_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabSideHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideHigh_End, LWFAnimationClipType.PlayOnce);

                positionToUse.y = nextPosition.y;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabMidHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_AirStart, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_AirEnd, LWFAnimationClipType.PlayOnce);

                positionToUse.y = defaultYPos;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 2.0f, -1.8f, positionToUse, PlayerAnimations.GrabMidHigh_TweenDrop);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_End, LWFAnimationClipType.PlayOnce);
                break;
            // Far side grab at ground height, with a wider 1.2 to 2.3 stretch range.
            case States.FarLeftLow:
                ScheduleScale(flippedScale);
                positionToUse.y = defaultYPos;
                ScheduleAnimation(PlayerAnimations.GrabSideFarLow_Start, LWFAnimationClipType.PlayOnce);

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.2f, 2.3f, 0, positionToUse, PlayerAnimations.GrabSideFarLow_Tween);
                ScheduleWaitForFrame();

                ScheduleMovement(positionToUse);
                ScheduleScale(flippedScale);
                ScheduleAnimation(PlayerAnimations.GrabSideFarLow_1, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabSideFarLow_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.FarRightLow:
                ScheduleScale(normalScale);
                positionToUse.y = defaultYPos;
                ScheduleAnimation(PlayerAnimations.GrabSideFarLow_Start, LWFAnimationClipType.PlayOnce);

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.2f, 2.3f, 0, positionToUse, PlayerAnimations.GrabSideFarLow_Tween);
                ScheduleWaitForFrame();

                ScheduleMovement(positionToUse);
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabSideFarLow_1, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabSideFarLow_End, LWFAnimationClipType.PlayOnce);
                break;
            // A far sideways phase followed by the Mid vertical phase. The x offset of 1.5 here
            // becomes -1.5 in FarRightMid, shifting the container's halfway point the other way.
            case States.FarLeftMid:
                ScheduleScale(flippedScale);
                ScheduleAnimation(PlayerAnimations.GrabSideFarHigh_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.2f, 2.3f, 1.5f, positionToUse, PlayerAnimations.GrabSideFarHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideFarHigh_End, LWFAnimationClipType.PlayOnce);

                positionToUse.y = nextPosition.y;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 1.3f, -0.82f, positionToUse, PlayerAnimations.GrabMidMid_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidMid_AirStart, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabMidMid_AirEnd, LWFAnimationClipType.PlayOnce);

                positionToUse.y = defaultYPos;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 1.3f, -0.82f, positionToUse, PlayerAnimations.GrabMidMid_TweenDrop);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidMid_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.FarRightMid:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabSideFarHigh_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.2f, 2.3f, -1.5f, positionToUse, PlayerAnimations.GrabSideFarHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideFarHigh_End, LWFAnimationClipType.PlayOnce);

                positionToUse.y = nextPosition.y;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 1.3f, -0.82f, positionToUse, PlayerAnimations.GrabMidMid_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidMid_AirStart, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabMidMid_AirEnd, LWFAnimationClipType.PlayOnce);

                positionToUse.y = defaultYPos;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 1.3f, -0.82f, positionToUse, PlayerAnimations.GrabMidMid_TweenDrop);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidMid_End, LWFAnimationClipType.PlayOnce);
                break;
            // A far sideways phase followed by the Top-style vertical phase with the high clips.
            case States.FarLeftHigh:
                ScheduleScale(flippedScale);
                ScheduleAnimation(PlayerAnimations.GrabSideFarHigh_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.2f, 2.3f, 1.5f, positionToUse, PlayerAnimations.GrabSideFarHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideFarHigh_End, LWFAnimationClipType.PlayOnce);

                positionToUse.y = nextPosition.y;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabMidHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_AirStart, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_AirEnd, LWFAnimationClipType.PlayOnce);

                positionToUse.y = defaultYPos;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 2.0f, -1.8f, positionToUse, PlayerAnimations.GrabMidHigh_TweenDrop);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.FarRightHigh:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabSideFarHigh_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.2f, 2.3f, -1.5f, positionToUse, PlayerAnimations.GrabSideFarHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideFarHigh_End, LWFAnimationClipType.PlayOnce);

                positionToUse.y = nextPosition.y;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabMidHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_AirStart, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_AirEnd, LWFAnimationClipType.PlayOnce);

                positionToUse.y = defaultYPos;

                ScheduleTweenY(sectionBoxes[(int)nextState], 1.0f, 2.0f, -1.8f, positionToUse, PlayerAnimations.GrabMidHigh_TweenDrop);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabMidHigh_End, LWFAnimationClipType.PlayOnce);
                break;
            // Grabs in place with no movement step. A raised critical-bundle flag turns this case
            // into GrabBundle.
            case States.Ground:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabGround_Start, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabGround_End, LWFAnimationClipType.PlayOnce);
                break;
            // Moves sideways at ground height and ends there. This sequence, like the other
            // side-ground ones, schedules no collect step, so OnCollectMoney is not raised.
            case States.LeftGround:
                ScheduleScale(flippedScale);
                ScheduleAnimation(PlayerAnimations.GrabSideHigh_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabSideHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideHigh_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.RightGround:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabSideHigh_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabSideHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideHigh_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.FarLeftGround:
                ScheduleScale(flippedScale);
                ScheduleAnimation(PlayerAnimations.GrabSideFarHigh_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabSideFarHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(flippedScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideFarHigh_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.FarRightGround:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabSideFarHigh_Start, LWFAnimationClipType.PlayOnce);
                positionToUse.y = defaultYPos;

                ScheduleTweenX(sectionBoxes[(int)nextState], 1.0f, 2.0f, 0.0f, positionToUse, PlayerAnimations.GrabSideFarHigh_Tween);
                ScheduleWaitForFrame();

                ScheduleScale(normalScale);
                ScheduleMovement(positionToUse);
                ScheduleAnimation(PlayerAnimations.GrabSideFarHigh_End, LWFAnimationClipType.PlayOnce);
                break;
            // Grabs in place like Ground, using the bundle clips.
            case States.GrabBundle:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.GrabBundle_Start, LWFAnimationClipType.PlayOnce);
                ScheduleMoneyCollect();
                ScheduleAnimation(PlayerAnimations.GrabBundle_End, LWFAnimationClipType.PlayOnce);
                break;
            // The money sprites are switched right away during setup rather than as queued steps,
            // and only the first one stays active.
            case States.Prestige:
                for (int i = 0; i < playerMoneySprites.Length; i++)
                {
                    if (i == 0)
                    {
                        playerMoneySprites[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        playerMoneySprites[i].gameObject.SetActive(false);
                    }
                }

                // The container's x and y are read now, at setup, and when the step runs only z
                // changes to -0.2.
                ScheduleMoveGameObject(moneySpritesContainer, new Vector3(moneySpritesContainer.transform.position.x, moneySpritesContainer.transform.position.y, -0.2f));
                ScheduleSelectMoneyAnimation(playerMoneySprites[0]);

                // Centres the player with z 0 rather than zPosition.
                ScheduleMovement(new Vector3(0,defaultYPos,0));
                ScheduleSound(SoundEnum.PrestigeSound);
                ScheduleAnimation(PlayerAnimations.Prestige, LWFAnimationClipType.PlayOnce);

                // The argument is evaluated during setup, so the money container goes to where the
                // sprite was before this sequence's movement step ran.
                ScheduleMoveGameObject(moneySpritesContainer, playerSprite.transform.position);
                break;
            // Centres the player and plays the burst start clip. It then spawns the particle
            // prefab without waiting and finishes with the end clip.
            case States.BurstMoney:
                ScheduleScale(normalScale);
                ScheduleMovement(new Vector3(0, defaultYPos, 0));
                ScheduleSound(SoundEnum.BurstCashSound);
                ScheduleAnimation(PlayerAnimations.Burst_Start, LWFAnimationClipType.PlayOnce);
                ScheduleGameObjectSpawn(burstCashPS, new Vector3(0,1.7f,0.5f));
                ScheduleAnimation(PlayerAnimations.Burst_End, LWFAnimationClipType.PlayOnce);
                break;
            case States.EnterStage:
                ScheduleScale(normalScale);
                ScheduleMovement(new Vector3(0, defaultYPos, 0));
                ScheduleAnimation(PlayerAnimations.Enter, LWFAnimationClipType.PlayOnce);
                break;
            // The money sprites are hidden immediately at setup. The back sprite is hidden only
            // while the prestige clip plays, because the step that shows it again runs after that
            // clip's completion releases the wait.
            case States.UnlockNewWorld:
                for (int i = 0; i < playerMoneySprites.Length; i++)
                {
                    playerMoneySprites[i].gameObject.SetActive(false);
                }

                ScheduleGameObjectActive(playerSpriteBack.gameObject, false);
                ScheduleScale(normalScale);
                ScheduleMovement(new Vector3(0, defaultYPos, 0));
                ScheduleSound(SoundEnum.PrestigeSound);
                ScheduleAnimation(PlayerAnimations.Prestige, LWFAnimationClipType.PlayOnce);
                ScheduleGameObjectActive(playerSpriteBack.gameObject, true);
                break;
            // After the jump-off clip, the player is placed at x -12, the looping clip starts
            // without waiting, the collider turns on and the container tweens to x 12 over 4
            // seconds. Once that wait is released, the collider turns off and the player reappears
            // at the centre with the enter clip.
            case States.Bulldoze:
                ScheduleScale(normalScale);
                ScheduleAnimation(PlayerAnimations.JumpOffScreenLeft, LWFAnimationClipType.PlayOnce);
                ScheduleMovement(new Vector3(-12,defaultYPos,0));
                ScheduleAnimationLooped(PlayerAnimations.Bulldozer);
                ScheduleGameObjectActive(bulldozerCollider, true);
                ScheduleAnimationTween(playerSpriteContainer, new Vector3(12.0f, defaultYPos,0), 4.0f);
                ScheduleGameObjectActive(bulldozerCollider, false);
                ScheduleMovement(new Vector3(0, defaultYPos, 0));
                ScheduleAnimation(PlayerAnimations.Enter, LWFAnimationClipType.PlayOnce);
                break;
            // None, and any other value without a case, schedules nothing.
            default:
                break;
                
        }

        // The resolved state becomes current only after its steps are queued, and IsIdle and
        // OnStateFinished see this value.
        currentState = nextState;
        // Without a new request, the next pass plays idle.
        nextState = States.Idle;
        // Kept for collect steps, which run after the next line clears nextPosition.
        goingForPosition = nextPosition;
        // Clearing reopens SetNextPosition for the next target.
        nextPosition = Vector3.zero;
    }

    /// <summary>
    /// Runs for the component's lifetime. Each pass builds a new sequence if the queue is empty,
    /// then runs one step. Non-waiting steps let the loop continue in the same frame, while waiting
    /// steps suspend it until waitingForAction is cleared.
    /// </summary>
    IEnumerator ProcessQueueLoop()
    {
        while (true)
        {
            // Setup the next state if necessary
            if (actionQueue.Count <= 0)
            {
                // Raised before SetupNextState, so a handler that calls SetNextState or
                // SetNextPosition has its request used for the sequence about to be built.
                if( OnStateFinished != null )
                {
                    OnStateFinished(currentState);
                }
                SetupNextState();
            }

            // Process the next state action
            bool actionNeedsToWait = false;
            // Checked again because setup may have queued nothing.
            if (actionQueue.Count > 0)
            {
                StateAction action = actionQueue.Dequeue();
                actionNeedsToWait = action();
            }

            // Wait for the action if needed
            if (actionNeedsToWait)
            {
                // Set only after the step returns, so any release must come later. Frame waits,
                // and tweens with a positive time, yield at least once before clearing the flag.
                waitingForAction = true;
                // Yielding on a nested coroutine resumes this loop only after
                // WaitForActionToComplete finishes.
                yield return StartCoroutine(WaitForActionToComplete());
            }
        }
    }

    /// <summary>
    /// Polls the flag once per frame and ends as soon as it sees the flag cleared.
    /// </summary>
    IEnumerator WaitForActionToComplete()
    {
        while (waitingForAction)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The clip name is ignored. Any animation that completes on playerSprite releases the pending
    /// wait, including one a tween or frame-wait step is holding.
    /// </summary>
    void SpriteAnimationCompleteHandler(string animationName)
    {
        if (waitingForAction)
        {
            waitingForAction = false;
        }
    }
}
