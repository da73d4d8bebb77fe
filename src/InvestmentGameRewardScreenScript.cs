using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The investment game's reward screen, laid over its panel: one chest per prize, which the player
/// taps open to receive it (InvestmentGameChest grants it). The done button opens any chest still
/// closed and closes the investment panel with this screen, so the same prizes cannot be shown
/// and granted a second time.
/// </summary>
public class InvestmentGameRewardScreenScript : MonoBehaviour
{
	public GameObject chestPrefab;
	public RectTransform chestContainer;
	public float chestSpacing = 220f;
	public Button doneButton;
	public Text headerText;
	public Text doneButtonText;

	public Sprite diamondSprite;
	public Sprite goldTechCardSprite;
	public Sprite normalTechCardSprite;
	public Sprite makeItRainSprite;
	public Sprite doubleProfitSprite;

	private InvestmentGamePanelScript parentPanel;
	private List<InvestmentGameChest> chests = new List<InvestmentGameChest>();

	void Awake()
	{
		doneButton.onClick.AddListener(DoneButtonClicked);
		headerText.text = LocalizationModel.GetLocalizedString("REWARDS");
		doneButtonText.text = LocalizationModel.GetLocalizedString("COLLECT");
	}

	public void SetParentPanel(InvestmentGamePanelScript panel)
	{
		parentPanel = panel;
	}

	/// <summary>
	/// Lays out a chest per prize, growing out of the middle into a row. A diamond, money or double
	/// profit prize of 0 gets no chest: opening it would still start a make-it-rain or a bonus.
	/// Cards were already given by the panel; their chests only show them.
	/// </summary>
	public void SetPrizes(List<Prize> prizes)
	{
		List<Prize> shownPrizes = new List<Prize>();
		foreach (Prize prize in prizes)
		{
			bool isCard = prize.prizeType == PrizeType.GOLD_CARD || prize.prizeType == PrizeType.NORMAL_CARD;
			if (isCard || prize.amount > 0)
			{
				shownPrizes.Add(prize);
			}
		}

		for (int i = 0; i < shownPrizes.Count; i++)
		{
			GameObject chestObject = Instantiate(chestPrefab) as GameObject;
			chestObject.transform.SetParent(chestContainer, false);
			chestObject.name = "Chest" + i;
			InvestmentGameChest chest = chestObject.GetComponent<InvestmentGameChest>();
			chest.SetChestPrize(shownPrizes[i].prizeType, GetPrizeSprite(shownPrizes[i].prizeType), shownPrizes[i].amount);

			RectTransform chestRect = chestObject.GetComponent<RectTransform>();
			chestRect.anchoredPosition = Vector2.zero;
			chestRect.localScale = Vector3.zero;
			// Centred row: with 3 chests and a spacing of 220 they land at -220, 0 and 220.
			float x = (i - (shownPrizes.Count - 1) / 2f) * chestSpacing;
			chest.ChestRewardAnimation(new Vector2(x, 0f));
			chests.Add(chest);
		}
	}

	private Sprite GetPrizeSprite(PrizeType prizeType)
	{
		switch (prizeType)
		{
			case PrizeType.DIAMOND:
				return diamondSprite;
			case PrizeType.GOLD_CARD:
				return goldTechCardSprite;
			case PrizeType.NORMAL_CARD:
				return normalTechCardSprite;
			case PrizeType.MONEY:
				return makeItRainSprite;
			case PrizeType.DOUBLE_PROFIT:
				return doubleProfitSprite;
		}
		return null;
	}

	private void DoneButtonClicked()
	{
		AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		foreach (InvestmentGameChest chest in chests)
		{
			if (chest != null && !chest.isOpened)
			{
				chest.OpenChest();
			}
		}

		if (parentPanel != null)
		{
			parentPanel.DestroyPanel();
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
