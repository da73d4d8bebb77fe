using System;
using System.Collections.Generic;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The player's diamonds and the store that sells them. The balance is kept as five counts, so
/// the server can check the part it knows: diamonds received and spent on this device, diamonds
/// given for net worth titles, and diamonds received and spent through the server (the server's
/// replies set those two). Packs are bought through IAPController; a pack's diamonds are added
/// only after the server has verified its receipt. Saved in the global save.
/// </summary>
public class IAPModel : Singleton<IAPModel>, ISavableGlobal
{
	// One entry per IAPItem, in enum order: diamonds in the pack, its price in US dollars, and
	// the days without ads it brings (the smallest pack brings none).
	private static readonly int[] IAP_AMOUNTS = { 100, 550, 1200, 2500, 6500, 14000 };
	private static readonly double[] IAP_PRICES_USD = { 0.99, 4.99, 9.99, 19.99, 49.99, 99.99 };
	private static readonly int[] IAP_ADS_OFF_DAYS = { 0, 7, 30, 90, 180, 365 };

	/// <summary>
	/// Diamonds for each power of ten of the best net worth, up to the last title.
	/// </summary>
	public const int DIAMONDS_PER_TITLE = 5;

	private const string FUNDING_PANEL_PREFAB = "FundingPanel";
	/// <summary>
	/// The screen stays blocked while the store and the server work on a purchase, at most this
	/// many seconds.
	/// </summary>
	private const float PURCHASE_BLOCK_TIME = 30f;

	public Action<int> diamondChangedDelegate;
	public Action iAPLoadedDelegate;

	public bool iAPModelInitialized { get; private set; }

	private ObscuredInt diamondsReceived;
	private ObscuredInt diamondsReceivedNetworth;
	private ObscuredInt diamondsSpent;
	public ObscuredInt diamondReceivedServer { get; private set; }
	private ObscuredInt diamondSpentServer;

	/// <summary>
	/// Store transactions whose diamonds were added, so a receipt verified twice pays once.
	/// </summary>
	private List<string> creditedTransactions = new List<string>();

	// The purchase in progress: where it was started from, and the blocker shown meanwhile.
	private PurchaseType purchaseType = PurchaseType.Bank;
	private string purchaseItemName = string.Empty;
	private int purchaseBlockerID = -1;

	public int diamonds {
		get { return (int)diamondsReceived + (int)diamondsReceivedNetworth + (int)diamondReceivedServer - (int)diamondsSpent - (int)diamondSpentServer; }
	}

	/// <summary>
	/// What the server verifies a receipt with comes back to VerifyReceiptHander as the sender.
	/// </summary>
	private class IAPSender
	{
		public Product product;
		public string productID;
		public string transactionID;
		public string payload;
		public string signature;
		public PurchaseType purchaseType;
		public string itemName;
	}

	void Start()
	{
		Singleton<IAPController>.instance.IAPInitializedDelegate += IAPInitializedHandler;
		Singleton<IAPController>.instance.IAPPurchaseFailedDelegate += IAPPurchaseFailedHandler;
		Singleton<IAPController>.instance.InitIAP();
	}

	void OnDestroy()
	{
		Singleton<IAPController>.instance.IAPInitializedDelegate -= IAPInitializedHandler;
		Singleton<IAPController>.instance.IAPPurchaseFailedDelegate -= IAPPurchaseFailedHandler;
	}

	#region Packs and prices

	public static int GetIAPAmount(IAPItem item)
	{
		return IAP_AMOUNTS[(int)item];
	}

	public static double GetDefaultIAPPriceInUSD(IAPItem item)
	{
		return IAP_PRICES_USD[(int)item];
	}

	/// <summary>
	/// The pack's extra line, e.g. "No ads for 30 days."; empty for a pack without it.
	/// </summary>
	public static string GetAdsOffString(IAPItem item)
	{
		int days = IAP_ADS_OFF_DAYS[(int)item];
		if (days <= 0) {
			return string.Empty;
		}
		return TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("IAP_ADS_OFF"), "[XXX]", days.ToString());
	}

	/// <summary>
	/// The store's price once it has loaded, the default US dollar price before.
	/// </summary>
	public decimal GetIAPPrice(IAPItem item)
	{
		if (IAPController.IsInitialized) {
			return Singleton<IAPController>.instance.GetIAPPrice(item);
		}
		return (decimal)GetDefaultIAPPriceInUSD(item);
	}

	public string GetFormattedPrice(IAPItem item)
	{
		if (IAPController.IsInitialized) {
			return Singleton<IAPController>.instance.GetFormattedPrice(item);
		}
		return "$" + ((decimal)GetDefaultIAPPriceInUSD(item)).ToString("0.00", CultureInfo.InvariantCulture);
	}

	#endregion

	#region Buying packs

	void IAPInitializedHandler()
	{
		iAPModelInitialized = true;
		if (iAPLoadedDelegate != null) {
			iAPLoadedDelegate();
		}
	}

	/// <summary>
	/// Starts buying a pack; itemName says what the player was buying it for (may be empty). The
	/// answer comes to VerifyReceiptHander when paid, or to IAPPurchaseFailedHandler.
	/// </summary>
	public void PurchaseIAP(IAPItem item, PurchaseType type, string itemName)
	{
		if (!IAPController.IsInitialized) {
			Singleton<PanelModel>.instance.CreateAlertPanel("STORE_NOT_READY");
			Singleton<IAPController>.instance.InitIAP();
			return;
		}
		purchaseType = type;
		purchaseItemName = itemName;
		EndPurchaseBlock();
		purchaseBlockerID = ScreenBlocker.Add(PURCHASE_BLOCK_TIME);
		Singleton<IAPController>.instance.PurchaseIAP(item);
	}

	/// <summary>
	/// A declined or cancelled purchase: nothing was paid, so nothing changes.
	/// </summary>
	void IAPPurchaseFailedHandler(IAPProduct product)
	{
		EndPurchaseBlock();
		Singleton<PanelModel>.instance.CreateAlertPanel("PURCHASE_FAILED");
	}

	void EndPurchaseBlock()
	{
		if (purchaseBlockerID >= 0) {
			ScreenBlocker.Remove(purchaseBlockerID);
			purchaseBlockerID = -1;
		}
	}

	/// <summary>
	/// Called by IAPController for a paid purchase, before its receipt goes to the server.
	/// </summary>
	public object CreateIAPSenderObject(Product product, string productID, string payload, string signature)
	{
		IAPSender sender = new IAPSender();
		sender.product = product;
		sender.productID = productID;
		sender.transactionID = GetTransactionID(product);
		sender.payload = payload;
		sender.signature = signature;
		sender.purchaseType = purchaseType;
		sender.itemName = purchaseItemName;
		return sender;
	}

	static string GetTransactionID(Product product)
	{
		if (product == null || string.IsNullOrEmpty(product.receipt)) {
			return string.Empty;
		}
		Dictionary<string, object> receipt = MiniJSON.Json.Deserialize(product.receipt) as Dictionary<string, object>;
		if (receipt == null || !receipt.ContainsKey("TransactionID") || receipt["TransactionID"] == null) {
			return string.Empty;
		}
		return receipt["TransactionID"].ToString();
	}

	/// <summary>
	/// The server's answer on a receipt. Verified: the pack's diamonds (and the gold cards the
	/// server gives with it) are added, once per transaction, and the purchase is closed. Refused:
	/// the purchase is closed with nothing added. No answer: the purchase stays open, so the store
	/// offers it again.
	/// </summary>
	public void VerifyReceiptHander(ServerResponse response)
	{
		EndPurchaseBlock();
		IAPSender sender = response.Sender as IAPSender;
		if (sender == null) {
			Debug.LogError("IAP receipt answer without its purchase: " + response);
			return;
		}

		if (response.IsSuccess) {
			bool alreadyCredited = sender.transactionID.Length > 0 && creditedTransactions.Contains(sender.transactionID);
			if (!alreadyCredited) {
				if (sender.transactionID.Length > 0) {
					creditedTransactions.Add(sender.transactionID);
				}
				IAPItem item = IAPController.GetIAPItem(sender.productID);
				AddDiamondsWithAnimation(GetIAPAmount(item), DiamondTransactionType.Server);
				SyncDiamondToServer(response, false);

				if (response.ContainsKey("tech_card_rewards")) {
					List<int> techCards = response.GetIntList("tech_card_rewards");
					if (techCards.Count > 0) {
						Singleton<TechModel>.instance.GetNewTechCard(techCards);
						Singleton<TechModel>.instance.ShowCardInfoMultiple(techCards.ToArray(), true);
					}
				}

				IAPController iapController = Singleton<IAPController>.instance;
				iapController.SetIAPSpending(iapController.IAPSpendingInUSD + (decimal)GetDefaultIAPPriceInUSD(item));
				Singleton<AnalyticsModel>.instance.LogIAP(item, sender.payload, sender.signature, sender.purchaseType, sender.itemName);
				Singleton<SaveModel>.instance.Save(true);
			}
			Singleton<IAPController>.instance.ConfirmPendingPurchase(sender.product);
		}
		else if (response.ErrorCode == "Unknown") {
			Singleton<PanelModel>.instance.CreateAlertPanel("PURCHASE_NOT_VERIFIED_YET");
		}
		else {
			Debug.LogError("IAP receipt refused (" + response.ErrorCode + "): " + response.ErrorMessage);
			Singleton<IAPController>.instance.ConfirmPendingPurchase(sender.product);
			Singleton<PanelModel>.instance.CreateAlertPanel("PURCHASE_NOT_VERIFIED");
		}
	}

	#endregion

	#region Diamonds

	/// <summary>
	/// When the player is short, showFundingPanel opens the panel that offers the pack covering
	/// the cost.
	/// </summary>
	public bool CheckEnoughDiamond(int cost, bool showFundingPanel = false)
	{
		if (diamonds >= cost) {
			return true;
		}
		if (showFundingPanel) {
			ShowFundingPanel(cost);
		}
		return false;
	}

	/// <summary>
	/// Spends at once. A Server spend is one the caller then reports to the server, whose reply
	/// sets the server's count (SetDiamondSpentServer) or gives it back (RefundDiamondSpentServer).
	/// </summary>
	public bool CheckEnoughDiamondThenSpend(int cost, DiamondTransactionType type, string itemName, bool showFundingPanel = false)
	{
		if (!CheckEnoughDiamond(cost, showFundingPanel)) {
			return false;
		}
		if (type == DiamondTransactionType.Server) {
			diamondSpentServer = (int)diamondSpentServer + cost;
		}
		else {
			diamondsSpent = (int)diamondsSpent + cost;
		}
		Singleton<AnalyticsModel>.instance.LogPurchaseItem(itemName, ResourceType.Diamond, cost);
		DiamondsChanged();
		Singleton<SaveModel>.instance.Save();
		return true;
	}

	/// <summary>
	/// fromPosition is where the reward is shown to come from (the diamond sound plays there).
	/// </summary>
	public void AddDiamondsWithAnimation(int amount, DiamondTransactionType type, Vector3 fromPosition = default(Vector3))
	{
		if (amount <= 0) {
			return;
		}
		switch (type) {
		case DiamondTransactionType.Server:
			diamondReceivedServer = (int)diamondReceivedServer + amount;
			break;
		case DiamondTransactionType.Networth:
			diamondsReceivedNetworth = (int)diamondsReceivedNetworth + amount;
			break;
		default:
			diamondsReceived = (int)diamondsReceived + amount;
			break;
		}
		DiamondsChanged();
		PlayDiamondAnimation(fromPosition);
		Singleton<SaveModel>.instance.Save();
	}

	/// <summary>
	/// The diamond sound, and a short pulse of the HUD's diamond count.
	/// </summary>
	void PlayDiamondAnimation(Vector3 fromPosition)
	{
		AudioController.instance.PlaySound(SoundEnum.DiamondSound, fromPosition);
		DiamondUI counter = FindObjectOfType<DiamondUI>();
		if (counter != null) {
			GameObject counterObject = counter.gameObject;
			TeltaRel.ScaleTo(counterObject, Vector3.one * 1.3f, 0.15f, 0f, LeanTweenType.easeOutBack, () => {
				TeltaRel.ScaleTo(counterObject, Vector3.one, 0.15f);
			});
		}
	}

	void DiamondsChanged()
	{
		if (diamondChangedDelegate != null) {
			diamondChangedDelegate(diamonds);
		}
	}

	void ShowFundingPanel(int diamondsNeeded)
	{
		Singleton<PanelModel>.instance.CreatePanel<FundingPanel>(FUNDING_PANEL_PREFAB).InitPanel(diamondsNeeded);
	}

	/// <summary>
	/// Diamonds received on this device, net worth titles included.
	/// </summary>
	public int GetDiamondsReceived()
	{
		return (int)diamondsReceived + (int)diamondsReceivedNetworth;
	}

	public int GetDiamondsSpent()
	{
		return diamondsSpent;
	}

	public void SetDiamondSpentServer(int amount)
	{
		diamondSpentServer = amount;
		DiamondsChanged();
	}

	/// <summary>
	/// Gives back a Server spend whose request failed.
	/// </summary>
	public void RefundDiamondSpentServer(int amount)
	{
		diamondSpentServer = Math.Max(0, (int)diamondSpentServer - amount);
		DiamondsChanged();
		Singleton<SaveModel>.instance.Save();
	}

	/// <summary>
	/// Takes the server's counts from a reply ("diamond_received_server", "diamond_spent_server";
	/// a count the reply lacks stays). With showAnimation, diamonds the server gave meanwhile are
	/// shown arriving.
	/// </summary>
	public void SyncDiamondToServer(ServerResponse response, bool showAnimation)
	{
		if (!response.IsSuccess) {
			return;
		}
		int gained = 0;
		if (response.ContainsKey("diamond_received_server")) {
			int received = response.GetInt("diamond_received_server");
			gained = received - diamondReceivedServer;
			diamondReceivedServer = received;
		}
		if (response.ContainsKey("diamond_spent_server")) {
			diamondSpentServer = response.GetInt("diamond_spent_server");
		}
		DiamondsChanged();
		if (showAnimation && gained > 0) {
			PlayDiamondAnimation(Vector3.zero);
		}
		if (response.ContainsKey("diamonds") && response.GetInt("diamonds") != diamonds) {
			TeltaRel.LogErrorInTestMode("server diamonds " + response.GetInt("diamonds") + " differ from client diamonds " + diamonds);
		}
	}

	#endregion

	#region Net worth titles

	/// <summary>
	/// The diamonds of the titles reached and not yet paid: one reward per power of ten of the
	/// best net worth, so a jump over several titles pays each of them.
	/// </summary>
	public int GetNewTitleDiamond()
	{
		return Math.Max(0, GetTitleDiamondsTotal() - diamondsReceivedNetworth);
	}

	/// <summary>
	/// Sets the net worth title diamonds to what the titles reached give.
	/// </summary>
	public void RefreshDiamondReceivedNetworth()
	{
		int total = GetTitleDiamondsTotal();
		if (total != diamondsReceivedNetworth) {
			diamondsReceivedNetworth = total;
			DiamondsChanged();
		}
	}

	int GetTitleDiamondsTotal()
	{
		int titleIndex = Singleton<AchievementModel>.instance.GetMaxNetworthExponent();
		titleIndex = Mathf.Clamp(titleIndex, 0, ServerVarsModel.maxPlayerTitleIndex * 3);
		return titleIndex * DIAMONDS_PER_TITLE;
	}

	#endregion

	#region Saving

	public SaveDict GetSaveDictGlobal()
	{
		SaveDict saveDict = new SaveDict();
		saveDict.Add("diamondsReceived", (int)diamondsReceived);
		saveDict.Add("diamondsReceivedNetworth", (int)diamondsReceivedNetworth);
		saveDict.Add("diamondsSpent", (int)diamondsSpent);
		saveDict.Add("diamondReceivedServer", (int)diamondReceivedServer);
		saveDict.Add("diamondSpentServer", (int)diamondSpentServer);
		saveDict.Add("creditedTransactions", creditedTransactions);
		return saveDict;
	}

	public void LoadSaveDictGlobal(SaveDict saveDict)
	{
		diamondsReceived = saveDict.GetValueOrDefault("diamondsReceived", 0);
		diamondsReceivedNetworth = saveDict.GetValueOrDefault("diamondsReceivedNetworth", 0);
		diamondsSpent = saveDict.GetValueOrDefault("diamondsSpent", 0);
		diamondReceivedServer = saveDict.GetValueOrDefault("diamondReceivedServer", 0);
		diamondSpentServer = saveDict.GetValueOrDefault("diamondSpentServer", 0);
		creditedTransactions = saveDict.GetValueOrEmpty<List<string>>("creditedTransactions");
		DiamondsChanged();
	}

	#endregion
}
