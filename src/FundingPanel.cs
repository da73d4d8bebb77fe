/*
 * Shows a panel offering two diamond purchases when the player lacks diamonds. InitPanel picks
 * both offers from the current balance and the amount needed, then RefreshPanel fills in prices
 * and localized texts. Either button buys its offer through IAPModel and closes the panel. Awake
 * also starts endless glow and sparkle animations and shows the diamond display, which
 * DestroyPanel hides again.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class FundingPanel : PanelScript {

	public Button justEnoughButton;
	public Button bestValueButton;
	/// <summary>
	/// Both offers stay diamonds6 until InitPanel chooses them, so a RefreshPanel call made earlier
	/// shows diamonds6 twice.
	/// </summary>
	IAPItem justEnoughIAP = IAPItem.diamonds6;
	IAPItem bestValueIAP = IAPItem.diamonds6;
	public Text justEnoughPrice;
	public Text justEnoughLabel;
	public Text justEnoughDesc;
	public Text bestValuePrice;
	public Text bestValueLabel;
	public Text bestValueDesc;
	public RectTransform diamondGlow;
	public RectTransform diamondSparkle;

	protected override void Awake () {
		base.Awake ();

		justEnoughButton.onClick.AddListener(() =>
		{
			Singleton<IAPModel>.instance.PurchaseIAP(justEnoughIAP, PurchaseType.Bank, string.Empty);
			SmallCloseButtonHandler();
		});
		bestValueButton.onClick.AddListener(() =>
		{
			Singleton<IAPModel>.instance.PurchaseIAP(bestValueIAP, PurchaseType.Bank, string.Empty);
			SmallCloseButtonHandler();
		});
		FadeDiamond();
		FadeSparkle();
		DiamondDisplay.Show(0f);
	}
	public override void DestroyPanel (){
		base.DestroyPanel();

		DiamondDisplay.Hide(false);
	}
	
	private void FadeDiamond() {
		// Each tween's completion starts the next, so the glow loops between full and half alpha:
		// 1.5 s up, 1 s down.
		LeanTween.alpha(diamondGlow, 1f, 1.5f).setEase(LeanTweenType.linear).onComplete += () => {
			LeanTween.alpha(diamondGlow, 0.5f, 1f).setEase(LeanTweenType.linear).onComplete += ()=> {
				FadeDiamond();
			};
		};
	}
	
	private void FadeSparkle() {
		// The sparkle waits 2 s, fades out over 0.5 s, waits 3 s, fades in over 1 s, then repeats.
		LeanTween.alpha(diamondSparkle, 0f, 0.5f).setEase(LeanTweenType.linear).setDelay(2f).onComplete += () => {
			LeanTween.alpha(diamondSparkle, 1f, 1f).setEase(LeanTweenType.linear).setDelay(3f).onComplete += ()=> {
				FadeSparkle();
			};
		};
	}
	
	private void Update () {
		// Scaling by deltaTime keeps the spin at 180 degrees per second at any frame rate.
		diamondSparkle.Rotate(Vector3.back * 180 * Time.deltaTime);
	}

	public override void UpdateLanguage (Language language)
	{
		base.UpdateLanguage (language);
		RefreshPanel();
	}

	public void RefreshPanel()
	{
		title.text = LocalizationModel.GetLocalizedString("NOT_ENOUGH_DIAMONDS");

		justEnoughPrice.text = "$" + Singleton<IAPModel>.instance.GetIAPPrice(justEnoughIAP);
		justEnoughLabel.text = LocalizationModel.GetLocalizedString("JUST_ENOUGH_LABEL");
		justEnoughDesc.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("DIAMOND_AMOUNT"), "[XXX]", IAPModel.GetIAPAmount(justEnoughIAP).ToString());

		bestValuePrice.text = "$" + Singleton<IAPModel>.instance.GetIAPPrice(bestValueIAP);
		bestValueLabel.text = LocalizationModel.GetLocalizedString("BEST_VALUE_LABEL");
		bestValueDesc.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("DIAMOND_AMOUNT"), "[XXX]", IAPModel.GetIAPAmount(bestValueIAP).ToString());
	}
	
	public void InitPanel(int iDiamondNeeded)
	{
		int diamonds = Singleton<IAPModel>.instance.diamonds;
		justEnoughIAP = IAPItem.diamonds6;
		// Takes the first of the first six items, in enum order, whose amount plus the balance
		// covers the need. With a balance of 10 and a need of 30, that is the first item giving at
		// least 20. If none does, diamonds6 stays.
		for (int i=0; i<6; i++) {
			int amount = IAPModel.GetIAPAmount((IAPItem)i) + diamonds;
			if (amount >= iDiamondNeeded) {
				justEnoughIAP = (IAPItem)i;
				break;
			}
		}

		bestValueIAP = IAPItem.diamonds6;
		// When diamonds5 would cover the need, it replaces diamonds6 as best value about half the
		// time.
		if (iDiamondNeeded <= IAPModel.GetIAPAmount(IAPItem.diamonds5)+diamonds && UnityEngine.Random.value>0.5f){
			bestValueIAP = IAPItem.diamonds5;
		}

		RefreshPanel();
	}
}
