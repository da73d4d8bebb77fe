using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The tech cards: every card of the "TechInfo" doc as a TechInfo, the cards the player holds and
/// their levels (saved globally), the new cards still to be revealed, and the marketplace where
/// cards are bought with diamonds. A card's bonuses reach BonusModel through its TechInfo; a game
/// reset clears BonusModel, so the cards are then built again and their levels applied anew once
/// the save is loaded.
/// </summary>
public class TechModel : Singleton<TechModel>, ISavableGlobal
{
	private const string INFO_DOC = "TechInfo";
	private const string NEW_TECHNOLOGY_PANEL_PREFAB = "NewTechnologyPanel";

	/// <summary>
	/// Cards in a booster pack.
	/// </summary>
	public const int TECH_PACK_CARD_COUNT = 3;
	/// <summary>
	/// A prestige gives one card at the prestige requirement and one more for each further power of
	/// ten of net worth, up to this many.
	/// </summary>
	public const int MAX_PRESTIGE_TECH_CARDS = 10;

	/// <summary>
	/// The marketplace of the day: three deals until expiryDate and, while the promotion is on, a
	/// new card (newCardID 0 when there is none) on sale until newCardExpiryDate. Times are UTC.
	/// </summary>
	public class MarketPlaceInfo
	{
		public int cardID1;
		public int cardID2;
		public int cardID3;
		public int cardCost1;
		public int cardCost2;
		public int cardCost3;
		public DateTime expiryDate;

		public int newCardID;
		public int newCardCost;
		public DateTime newCardExpiryDate = DateTime.MinValue;
		/// <summary>
		/// DateTime.MinValue when no promotion is planned.
		/// </summary>
		public DateTime newCardNextPromoDate = DateTime.MinValue;
	}

	public Action<TechInfo> TechCardChangedDelegate;

	/// <summary>
	/// Indexed by card ID; a missing icon is loaded from GHConst.PATH_IMAGE_TECHCARD + ID.
	/// </summary>
	public List<Sprite> techCardIcons = new List<Sprite>();

	/// <summary>
	/// The IDs of the cards the player got, in the order they came.
	/// </summary>
	public List<int> unlockedTechCards { get; private set; }
	public MarketPlaceInfo currentMarketPlaceInfo { get; private set; }
	public int prestigeTechCardCount { get; private set; }

	private Dictionary<int, TechInfo> allTechInfos;
	private Dictionary<int, ObscuredInt> cardCosts;
	/// <summary>
	/// Levels waiting to be applied when the save has loaded, one per card.
	/// </summary>
	private Dictionary<int, int> levelsToApply = new Dictionary<int, int>();
	private List<int> newTechCardsToShow = new List<int>();
	private GameObject newTechnologyPanel;

	/// <summary>
	/// Every card received, counted once per level.
	/// </summary>
	public int techCardReceivedCount {
		get {
			int count = 0;
			foreach (TechInfo info in allTechInfos.Values) {
				count += info.level;
			}
			return count;
		}
	}

	public int goldenTechCardReceivedCount {
		get {
			int count = 0;
			foreach (TechInfo info in allTechInfos.Values) {
				if (info.isGolden) {
					count += info.level;
				}
			}
			return count;
		}
	}

	void Awake()
	{
		unlockedTechCards = new List<int>();
		// Subscribed before the cards are built, so the levels are applied before the leaders
		// recount their sets on the same load.
		Singleton<GameController>.instance.SaveFileLoadedDelegate += SaveFileLoadedHandler;
		Singleton<GameController>.instance.GameResetDelegate += GameResetHandler;
		BuildTechInfos();
		LoadMissingIcons();
	}

	void OnDestroy()
	{
		Singleton<GameController>.instance.SaveFileLoadedDelegate -= SaveFileLoadedHandler;
		Singleton<GameController>.instance.GameResetDelegate -= GameResetHandler;
		foreach (TechInfo info in allTechInfos.Values) {
			info.CleanUp();
		}
	}

	/// <summary>
	/// One TechInfo per row of the doc, at level 0. Columns: TechID, BonusType and Amount (one or
	/// more, separated by '/'), Set (0: none), Leader and Golden (1 or 0), Cost (in diamonds).
	/// </summary>
	void BuildTechInfos()
	{
		if (allTechInfos != null) {
			foreach (TechInfo oldInfo in allTechInfos.Values) {
				oldInfo.CleanUp();
			}
		}
		allTechInfos = new Dictionary<int, TechInfo>();
		cardCosts = new Dictionary<int, ObscuredInt>();

		InfoDoc infoDoc = InfoDocs.GetInfoDoc(INFO_DOC);
		for (int row = 0; row < infoDoc.GetRowCount(); row++) {
			int techID;
			if (!infoDoc.TryGetCell<int>(row, "TechID", out techID, false) || techID <= 0) {
				continue;
			}
			string bonusText;
			string amountText;
			if (!infoDoc.TryGetCell<string>(row, "BonusType", out bonusText) || !infoDoc.TryGetCell<string>(row, "Amount", out amountText)) {
				continue;
			}
			string[] bonusParts = bonusText.Split('/');
			string[] amountParts = amountText.Split('/');
			if (bonusParts.Length != amountParts.Length) {
				Debug.LogWarning("TechInfo: card " + techID + " has " + bonusParts.Length + " bonus types but " + amountParts.Length + " amounts");
				continue;
			}
			BonusType[] bonusTypes = new BonusType[bonusParts.Length];
			ObscuredFloat[] baseAmounts = new ObscuredFloat[amountParts.Length];
			bool readable = true;
			for (int i = 0; i < bonusParts.Length; i++) {
				string bonusName = bonusParts[i].Trim();
				float amount;
				if (!Enum.IsDefined(typeof(BonusType), bonusName) || !float.TryParse(amountParts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out amount) || amount <= 0f) {
					readable = false;
					break;
				}
				bonusTypes[i] = (BonusType)Enum.Parse(typeof(BonusType), bonusName);
				baseAmounts[i] = amount;
			}
			if (!readable) {
				Debug.LogWarning("TechInfo: can't read the bonuses of card " + techID + ": " + bonusText + " " + amountText);
				continue;
			}

			int setID = 0;
			bool isLeader = false;
			bool isGolden = false;
			int cost = 0;
			infoDoc.TryGetCell<int>(row, "Set", out setID, false);
			infoDoc.TryGetCell<bool>(row, "Leader", out isLeader, false);
			infoDoc.TryGetCell<bool>(row, "Golden", out isGolden, false);
			infoDoc.TryGetCell<int>(row, "Cost", out cost, false);

			TechInfo info = new TechInfo();
			info.InitTechInfo(techID, bonusTypes, baseAmounts, isLeader, isGolden, setID, bonusTypes.Length);
			allTechInfos[techID] = info;
			cardCosts[techID] = cost;
		}
	}

	void LoadMissingIcons()
	{
		if (techCardIcons == null) {
			techCardIcons = new List<Sprite>();
		}
		foreach (int techID in allTechInfos.Keys) {
			while (techCardIcons.Count <= techID) {
				techCardIcons.Add(null);
			}
			if (techCardIcons[techID] == null) {
				techCardIcons[techID] = Resources.Load<Sprite>(GHConst.PATH_IMAGE_TECHCARD + techID);
			}
		}
	}

	/// <summary>
	/// BonusModel is being cleared: the cards are built again at level 0 and get their levels
	/// back when the save has loaded.
	/// </summary>
	void GameResetHandler()
	{
		Dictionary<int, int> levels = new Dictionary<int, int>();
		foreach (TechInfo info in allTechInfos.Values) {
			// A level still waiting from the last load counts over the card's own.
			levels[info.techID] = levelsToApply.ContainsKey(info.techID) ? levelsToApply[info.techID] : info.level;
		}
		levelsToApply = levels;
		BuildTechInfos();
	}

	/// <summary>
	/// Only a card whose level differs is changed, and TechInfo applies just the change of its
	/// bonus.
	/// </summary>
	void SaveFileLoadedHandler(bool isNewGame, bool isNewWorld)
	{
		foreach (KeyValuePair<int, int> cardLevel in levelsToApply) {
			TechInfo info = GetTechInfo(cardLevel.Key);
			if (info != null && info.level != cardLevel.Value) {
				info.SetLevelFromSave(cardLevel.Value);
			}
		}
		levelsToApply.Clear();
	}

	public TechInfo GetTechInfo(int techID)
	{
		TechInfo info;
		if (allTechInfos.TryGetValue(techID, out info)) {
			return info;
		}
		return null;
	}

	/// <summary>
	/// How many cards of the set the player holds, a leader included.
	/// </summary>
	public float GetSetCount(int setID)
	{
		int count = 0;
		foreach (TechInfo info in allTechInfos.Values) {
			if (info.setID == setID && info.level > 0) {
				count++;
			}
		}
		return count;
	}

	public void SetPrestigeTechCardCountByServer(int count)
	{
		prestigeTechCardCount = count;
	}

	#region Getting cards

	/// <summary>
	/// Adds each card: a new one is unlocked at level 1, one already held goes up a level. With
	/// showNewTechnologyPanel the cards wait for the new technology panel, whose collect button
	/// reveals them (ShowNewCardsAnimation).
	/// </summary>
	public void GetNewTechCard(List<int> techCards, bool showNewTechnologyPanel = false)
	{
		if (techCards == null || techCards.Count == 0) {
			return;
		}
		foreach (int techID in techCards) {
			TechInfo info = GetTechInfo(techID);
			if (info == null) {
				Debug.LogError("There is no tech card " + techID);
				continue;
			}
			if (!unlockedTechCards.Contains(techID)) {
				unlockedTechCards.Add(techID);
			}
			info.Upgrade();
			if (TechCardChangedDelegate != null) {
				TechCardChangedDelegate(info);
			}
			if (showNewTechnologyPanel) {
				newTechCardsToShow.Add(techID);
			}
		}
		Singleton<AchievementModel>.instance.RefreshAchievement(AchievementType.TechCards);
		if (showNewTechnologyPanel && newTechCardsToShow.Count > 0) {
			CreateNewTechnologyPanel();
		}
		Singleton<SaveModel>.instance.Save();
	}

	/// <summary>
	/// The cards a prestige at this net worth gives (drawn at random, so only the count is the
	/// same from call to call).
	/// </summary>
	public List<int> GetNewTechCardByNetworth(double netWorth)
	{
		List<int> techCards = new List<int>();
		List<int> pool = GetRegularCardIDs();
		if (pool.Count == 0 || ServerVarsModel.prestigeReq <= 0d || netWorth < ServerVarsModel.prestigeReq) {
			return techCards;
		}
		int count = (int)Math.Floor(Math.Log10(netWorth / ServerVarsModel.prestigeReq)) + 1;
		count = Mathf.Clamp(count, 0, MAX_PRESTIGE_TECH_CARDS);
		for (int i = 0; i < count; i++) {
			techCards.Add(pool[UnityEngine.Random.Range(0, pool.Count)]);
		}
		return techCards;
	}

	/// <summary>
	/// The cards that prestiges, packs and daily deals give: all but the golden ones.
	/// </summary>
	List<int> GetRegularCardIDs()
	{
		List<int> ids = new List<int>();
		foreach (TechInfo info in allTechInfos.Values) {
			if (!info.isGolden) {
				ids.Add(info.techID);
			}
		}
		ids.Sort();
		return ids;
	}

	/// <summary>
	/// The server's card count differs from this one: the player's cards are sent to the server
	/// with the rest of the player.
	/// </summary>
	public void SyncServerTechCards()
	{
		Singleton<AccountModel>.instance.SyncPlayer();
	}

	#endregion

	#region Showing cards

	void CreateNewTechnologyPanel()
	{
		// One panel reveals every card waiting.
		if (newTechnologyPanel != null) {
			return;
		}
		PanelScript panel = Singleton<PanelModel>.instance.CreatePanel<PanelScript>(NEW_TECHNOLOGY_PANEL_PREFAB);
		panel.SetTitle("NEW_TECH_DISCOVERY");
		newTechnologyPanel = panel.gameObject;
	}

	/// <summary>
	/// Reveals the cards waiting since the last reveal, each once.
	/// </summary>
	public void ShowNewCardsAnimation()
	{
		if (newTechCardsToShow.Count == 0) {
			return;
		}
		int[] techCards = newTechCardsToShow.ToArray();
		newTechCardsToShow.Clear();
		ShowCardInfoMultiple(techCards, true);
		Singleton<SaveModel>.instance.Save();
	}

	/// <summary>
	/// One info panel per card (a card named twice shows once), the first card on top.
	/// </summary>
	public void ShowCardInfoMultiple(int[] techCards, bool isNew)
	{
		List<int> shown = new List<int>();
		for (int i = techCards.Length - 1; i >= 0; i--) {
			if (shown.Contains(techCards[i])) {
				continue;
			}
			shown.Add(techCards[i]);
			ShowCardInfo(techCards[i], isNew);
		}
	}

	public void ShowCardInfo(int techID, bool isNew)
	{
		TechInfo info = GetTechInfo(techID);
		if (info != null) {
			ShowCardInfo2(info, isNew);
		}
	}

	public void ShowCardInfo2(int techID, bool isNew)
	{
		ShowCardInfo(techID, isNew);
	}

	/// <summary>
	/// The card's name, description, set, level and bonuses in a panel. A card not held shows the
	/// bonuses of its first level.
	/// </summary>
	public void ShowCardInfo2(TechInfo info, bool isNew)
	{
		PanelScript panel = Singleton<PanelModel>.instance.CreateAlertPanel(string.Empty, string.Empty);
		string title = info.GetCardName();
		if (isNew) {
			title = LocalizationModel.GetLocalizedString("NEW") + "! " + title;
		}
		panel.title.text = title;

		string text = info.GetDescription();
		string setName = info.GetSetName();
		if (setName.Length > 0) {
			text += "\n" + setName;
		}
		if (info.level > 0) {
			text += "\n" + LocalizationModel.GetLocalizedString("LEVEL") + " " + info.level;
		}
		for (int i = 0; i < info.numBonusTypes; i++) {
			float amount = info.level > 0 ? info.amount[i] : info.baseAmount[i];
			text += "\n" + LocalizationModel.GetLocalizedString("TECH_BONUS_" + info.bonusType[i]) + " x" + amount.ToString("0.##", CultureInfo.InvariantCulture);
		}
		panel.description.text = text;
	}

	#endregion

	#region Marketplace

	/// <summary>
	/// Asks the server for the marketplace: the day's three deals and their expiry, and the new card
	/// on sale with its dates. The panel hears back with success or failure.
	/// </summary>
	public void RefreshMarketPlaceInfo(MarketplacePanelScript panel)
	{
		ServerAPI.MarketplaceInfo((ServerResponse response) => {
			if (response.IsSuccess) {
				List<int> cards = response.GetIntList("daily_cards");
				MarketPlaceInfo info = new MarketPlaceInfo();
				info.cardID1 = cards[0];
				info.cardID2 = cards[1];
				info.cardID3 = cards[2];
				info.cardCost1 = GetCardCost(cards[0]);
				info.cardCost2 = GetCardCost(cards[1]);
				info.cardCost3 = GetCardCost(cards[2]);
				info.expiryDate = response.GetDateTime("expires_at");
				if (response.ContainsKey("new_card_id")) {
					info.newCardID = response.GetInt("new_card_id");
					info.newCardCost = GetCardCost(info.newCardID);
					info.newCardExpiryDate = response.GetDateTime("new_card_expires_at");
					info.newCardNextPromoDate = response.GetDateTime("new_card_next_promo_at");
				}
				currentMarketPlaceInfo = info;
			}
			if (panel == null) {
				return;
			}
			if (response.IsSuccess) {
				panel.ServerSyncSuccessful();
			} else {
				panel.ServerSyncFailed();
			}
		});
	}

	int GetCardCost(int techID)
	{
		ObscuredInt cost;
		if (cardCosts.TryGetValue(techID, out cost)) {
			return cost;
		}
		return 0;
	}

	/// <summary>
	/// Buys one card of the marketplace with diamonds spent on this device.
	/// </summary>
	public void BuyMarketplaceTechCard(MarketplacePanelScript panel, int techID, int cost)
	{
		if (GetTechInfo(techID) == null) {
			return;
		}
		if (!Singleton<IAPModel>.instance.CheckEnoughDiamondThenSpend(cost, DiamondTransactionType.Local, "TechCard:" + techID, true)) {
			return;
		}
		AudioController.instance.PlaySound(SoundEnum.soundPurchase);
		GetNewTechCard(new List<int> { techID });
		if (panel != null) {
			panel.NotifyCardPurchased(techID, currentMarketPlaceInfo);
		}
		ShowCardInfo(techID, true);
		Singleton<SaveModel>.instance.Save(true);
	}

	/// <summary>
	/// A booster pack of TECH_PACK_CARD_COUNT cards drawn from the regular cards, for
	/// ServerVarsModel.techPackDiamondCost diamonds spent on this device.
	/// </summary>
	public void BuyTechCardPack()
	{
		List<int> pool = GetRegularCardIDs();
		if (pool.Count == 0) {
			return;
		}
		if (!Singleton<IAPModel>.instance.CheckEnoughDiamondThenSpend(ServerVarsModel.techPackDiamondCost, DiamondTransactionType.Local, "TechCardPack", true)) {
			return;
		}
		AudioController.instance.PlaySound(SoundEnum.soundPurchase);
		List<int> techCards = new List<int>();
		for (int i = 0; i < TECH_PACK_CARD_COUNT; i++) {
			techCards.Add(pool[UnityEngine.Random.Range(0, pool.Count)]);
		}
		GetNewTechCard(techCards);
		ShowCardInfoMultiple(techCards.ToArray(), true);
		Singleton<SaveModel>.instance.Save(true);
	}

	#endregion

	#region Saving

	public SaveDict GetSaveDictGlobal()
	{
		List<int> techIDs = new List<int>();
		List<int> levels = new List<int>();
		foreach (int techID in unlockedTechCards) {
			TechInfo info = GetTechInfo(techID);
			if (info != null) {
				techIDs.Add(techID);
				levels.Add(levelsToApply.ContainsKey(techID) ? levelsToApply[techID] : info.level);
			}
		}
		SaveDict saveDict = new SaveDict();
		saveDict.Add("unlockedTechCards", techIDs);
		saveDict.Add("techCardLevels", levels);
		saveDict.Add("prestigeTechCardCount", prestigeTechCardCount);
		saveDict.Add("newTechCardsToShow", newTechCardsToShow);
		return saveDict;
	}

	/// <summary>
	/// The levels are applied when the whole save has loaded (SaveFileLoadedHandler); a card not
	/// in the save goes to level 0.
	/// </summary>
	public void LoadSaveDictGlobal(SaveDict saveDict)
	{
		List<int> techIDs = saveDict.GetValueOrEmpty<List<int>>("unlockedTechCards");
		List<int> levels = saveDict.GetValueOrEmpty<List<int>>("techCardLevels");
		unlockedTechCards = new List<int>();
		levelsToApply = new Dictionary<int, int>();
		foreach (int techID in allTechInfos.Keys) {
			levelsToApply[techID] = 0;
		}
		for (int i = 0; i < techIDs.Count && i < levels.Count; i++) {
			if (levels[i] > 0 && allTechInfos.ContainsKey(techIDs[i])) {
				levelsToApply[techIDs[i]] = levels[i];
				if (!unlockedTechCards.Contains(techIDs[i])) {
					unlockedTechCards.Add(techIDs[i]);
				}
			}
		}
		prestigeTechCardCount = saveDict.GetValueOrDefault("prestigeTechCardCount", 0);
		newTechCardsToShow = saveDict.GetValueOrEmpty<List<int>>("newTechCardsToShow");
	}

	#endregion
}
