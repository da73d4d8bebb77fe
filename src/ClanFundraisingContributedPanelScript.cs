/*
 * Plays a two-stage count-up for a fundraising contribution: after delayStart seconds the tap
 * count eases from 0 to the value given to Initialize over totalTapTime, then the gold count eases
 * to the bars derived from those taps over totalGoldTime. Update drives the stages through the
 * start, playTap and playGold flags, so Initialize has to run before the delay ends. A repeating
 * sound plays while a counter runs, and each finished counter is scaled to 1.5 times, with a
 * return callback that scales it back to one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanFundraisingContributedPanelScript : PanelScript {
  [Header("Tap Section")]
  public Text tapCountText;
  public float totalTapTime = 5;
  public LeanTweenType tapPopAnim = LeanTweenType.linear;
  public float halfTapAnimTime = 0.2f;

  private float currentTapTime;
  private int totalTapCount;
  private float currentTapCount;

  [Header("Gold Section")]
  public Text goldCountText;
  public float totalGoldTime = 5;
  public LeanTweenType goldPopAnim = LeanTweenType.linear;
  public float halfGoldAnimTime = 0.2f;

  private float currentGoldTime;
  private int totalGoldCount;
  private float currentGoldCount;

  [Header("Other")]
  public float delayStart = 0.5f;

  /// <summary>
  /// start hands off to playTap, and the end of the tap stage hands off to playGold in the same
  /// frame.
  /// </summary>
  private bool start = true;
  private bool playTap = false;
  private bool playGold = false;
  private bool playingSound = false;

  public void Start () {
  }

  public void Initialize (int iTaps) {
    totalTapCount = iTaps;
    // Get corresponding gold amount
    totalGoldCount = Singleton<ClanModel>.instance.GetBarsFromTaps (iTaps);
  }

  void Update () {
    // Start the counters with a slight initial delay
    if (start) {
      if (delayStart > 0) {
        delayStart -= Time.deltaTime;
      } else {
        start = false;
        playTap = true;
      }
    }

    // Tap Counter
    if (playTap) {
      // Scale the count animation
      if (currentTapTime < totalTapTime) {
        // playingSound keeps a second repeating timer from being stacked; it is cleared when a
        // stage ends so the gold stage can start its own.
        if (!playingSound) {
          playingSound = true;
          InvokeRepeating ("PlayCollectSound", 0.0f, 0.1f);
        }

        // Eased progress: at 0.25 of the time the curve gives 0.0625 × 2.5 = 0.156, at 0.5 it
        // gives 0.5, so the count starts slow and settles at the end.
        float tCoef = Hermite (0.0f, 1.0f, currentTapTime / totalTapTime);
        currentTapCount = Mathf.Lerp (0, totalTapCount, tCoef);
        currentTapTime += Time.deltaTime;
        // Show temporary string
        tapCountText.text = (int)currentTapCount + "";
      } else {
        playingSound = false;
        CancelInvoke ("PlayCollectSound");

        // The last eased frame stops short of 1 and the int cast truncates, so the exact total is
        // written here.
        tapCountText.text = totalTapCount + "";

        // tap size pop
        TeltaRel.ScaleTo (tapCountText.gameObject, Vector3.one * 1.5f, halfTapAnimTime, 0, tapPopAnim, TapScaleReturn);

        playTap = false;
        playGold = true;
      }
    }
    // Gold Counter
    if (playGold) {
      // Scale the count animation
      if (currentGoldTime < totalGoldTime) {
        if (!playingSound) {
          playingSound = true;
          InvokeRepeating ("PlayCollectSound", 0.0f, 0.1f);
        }

        float tCoef = Hermite (0.0f, 1.0f, currentGoldTime / totalGoldTime);
        currentGoldCount = Mathf.Lerp (0, totalGoldCount, tCoef);
        currentGoldTime += Time.deltaTime;
        goldCountText.text = (int)currentGoldCount + "";
      } else {
        playingSound = false;
        CancelInvoke ("PlayCollectSound");
        AudioController.instance.PlaySound (SoundEnum.InvestmentGameCheer);

        goldCountText.text = totalGoldCount + "";

        // count sze pop
        TeltaRel.ScaleTo (goldCountText.gameObject, Vector3.one * 1.5f, halfGoldAnimTime, 0, goldPopAnim, GoldScaleReturn);

        playGold = false;
      }
    }
  }

  /// <summary>
  /// Picks the sound by stage: Hit1 while playTap is set, GoldMineSound once the gold stage runs.
  /// </summary>
  private void PlayCollectSound () {
    if (playTap) {
      AudioController.instance.PlaySound (SoundEnum.Hit1);
    } else {
      AudioController.instance.PlaySound (SoundEnum.GoldMineSound);
    }
  }

  private void TapScaleReturn () {
    TeltaRel.ScaleTo (tapCountText.gameObject, Vector3.one, halfTapAnimTime, 0, tapPopAnim, null);
  }

  private void GoldScaleReturn () {
    TeltaRel.ScaleTo (goldCountText.gameObject, Vector3.one, halfGoldAnimTime, 0, goldPopAnim, null);
  }

  /// <summary>
  /// Smoothstep curve, not clamped; Update only passes values below 1 because it checks elapsed
  /// time against the total first.
  /// </summary>
  public float Hermite (float start, float end, float value) {
    return Mathf.Lerp (start, end, value * value * (3.0f - 2.0f * value));
  }

  protected override void YesButtonHandler () {
    SmallCloseButtonHandler ();
  }


}
