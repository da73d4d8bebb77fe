/*
 * Holds one daily-reward prize, shakes until tapped, and when opened grants the prize and shows
 * it. SetChestPrize must run before OpenChest so that prizeType, amount, the card list and
 * prizeImage are set. AddPrize then dispatches on prizeType to the diamond, tech card, skill and
 * controller singletons. The first OpenChest grants the prize and enlarges the button, and a
 * second call destroys the chest; card prizes destroy it during the first call instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class DailyRewardChest : InvestmentGameChest
{
	/// <summary>
	/// Card ids granted by a card prize; SetChestPrize swaps a null list for an empty one, so this
	/// is non-null after that call.
	/// </summary>
	public List<int> techCardsWon;
	public Sprite diamondSprite, goldTechCardSprite, normalTechCardSprite, makeItRainSprite, doubleProfitSprite;
	public float destroyWaitTime = 3f;

	protected override void Start ()
	{
		prizeButton.onClick.AddListener (OpenChest);
		StartCoroutine ("StartShakeRoutine");
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// The first call reveals the icon and grants the prize through AddPrize, and isOpened guards
	/// against granting twice; any later call only destroys the chest.
	/// </summary>
	public override void OpenChest ()
	{
		if (isOpened){
			Destroy (gameObject);

			return;
		}
		prizeIcon.sprite = prizeImage;
		// Diamond and gold card prizes keep their icon invisible after opening.
		if (prizeType == PrizeType.DIAMOND || prizeType == PrizeType.GOLD_CARD) {
			prizeIcon.color = Color.clear;
		}
		sparkleImage.gameObject.SetActive(true);
		LeanTween.alpha(sparkleImage.rectTransform, 0f, 0.5f);
		isOpened = true;
		StopShakingChest ();
		AddPrize ();
		AudioController.instance.PlaySound (SoundEnum.FairyTap);
		AudioController.instance.PlaySound (SoundEnum.InvestmentGameCheer);
		AudioController.instance.PlaySound (SoundEnum.MoneyBagDrop);
		// Grows the button to 1080x1920 so that a following tap anywhere in that area reaches
		// OpenChest again and closes the chest.
		prizeButton.transform.GetComponent<RectTransform> ().sizeDelta = new Vector3 (1080f, 1920f);
	}

	public virtual void SetChestPrize(PrizeType prizeType, int amount, List<int> techCards)
	{
		this.prizeType = prizeType;
		this.amount = amount;
		// Null is replaced so that the card branches of AddPrize can call ToArray safely.
		if (techCards == null) {
			techCards = new List<int> ();
		}
		this.techCardsWon = techCards;
		// Types with no case leave prizeImage unchanged.
		switch (prizeType) {
		case PrizeType.DIAMOND:
			prizeImage = diamondSprite;
			break;
		case PrizeType.GOLD_CARD:
			prizeImage = goldTechCardSprite;
			break;
		case PrizeType.DOUBLE_PROFIT:
			prizeImage = doubleProfitSprite;
			break;
		case PrizeType.MONEY:
			prizeImage = makeItRainSprite;
			break;
		case PrizeType.NORMAL_CARD:
			prizeImage = normalTechCardSprite;
			break;
		default:
			break;
		}
	}

	protected override void AddPrize ()
	{
		switch (prizeType) {
		case PrizeType.DIAMOND:
			IAPModel.instance.AddDiamondsWithAnimation (amount, DiamondTransactionType.Server);
			text.text = amount.ToString ();
			break;
		case PrizeType.GOLD_CARD:
			// Card prizes hand display over to the card info view and remove the chest at once.
			TechModel.instance.GetNewTechCard (techCardsWon, true);
			TechModel.instance.ShowCardInfoMultiple (techCardsWon.ToArray (), true);
			Destroy (this.gameObject);
			break;
		case PrizeType.NORMAL_CARD:
			TechModel.instance.GetNewTechCard (techCardsWon, false);
			TechModel.instance.ShowCardInfoMultiple (techCardsWon.ToArray (), true);
			Destroy (this.gameObject);
			break;
		case PrizeType.MONEY:
			// do a actual make it rain effect
			int makeItRainTimes = 20;
			// Amount is in hours, as the double-profit text shows, so 2 becomes 7200 seconds; the
			// total is then paid out in 20 equal drops, for example 1000 as 20 drops of 50.
			double makeItRainAmount = SkillModel.instance.GetMakeItRainAmount(false, amount * 3600);
			PlayerController.instance.DoMakeItRain (makeItRainAmount / (float)makeItRainTimes, makeItRainTimes);
			// set text
			text.text = "$" + TeltaRel.ShowDoubleInShortString(makeItRainAmount);
			text.rectTransform.transform.localPosition = Vector2.up * -170f;
			break;
		case PrizeType.DOUBLE_PROFIT:
			SkillModel.instance.ActivateDoubleProfitManually (amount * 3600f);
			FatCatController.instance.FatCatBonusInEffectDelegate.Invoke(true);
			// set text
			text.text = amount.ToString () + " " + (amount > 1 ? LocalizationModel.GetLocalizedString ("HOURS") : LocalizationModel.GetLocalizedString ("HOUR"));
			text.rectTransform.transform.localPosition = Vector2.up * -170f;
			SaveModel.instance.Save (true);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Retriggers the shake every 1.4 seconds until the chest is opened.
	/// </summary>
	IEnumerator StartShakeRoutine()
	{
		while (!isOpened) {
			ShakeChest();
			yield return new WaitForSeconds (1.4f);
		}
	}

	/// <summary>
	/// Three swings of plus and minus 10 degrees, about 0.3 seconds in all.
	/// </summary>
	protected override IEnumerator ShakeAnimation()
	{
		int i=0;
		while(i<3){
			LeanTween.rotateZ(prizeIcon.gameObject, 10f, 0.05f);
			yield return new WaitForSeconds(0.05f);
			LeanTween.rotateZ(prizeIcon.gameObject, -10f, 0.05f);
			yield return new WaitForSeconds(0.05f);
			i++;
		}
		StopShakingChest ();
	}

	public override void ChestRewardAnimation(Vector2 targetLocation)
	{
		// The travel time is randomised to between 0.4 and 0.45 seconds, so several chests do not
		// arrive together.
		LeanTween.move (GetComponent<RectTransform> (),  (Vector3)targetLocation, 0.5f - Random.Range (0.05f, 0.1f));
		gameObject.transform.localScale = Vector3.one;
		prizeIcon.transform.localScale = Vector3.zero;
		LeanTween.scale (prizeIcon.gameObject, Vector3.one, 0.5f);
	}

	void DestroyChest()
	{
		Destroy (this);
	}
}
