/*
 * Drives a three-tab leaderboard panel: a global list of countries, a table of reward brackets for
 * the player's country, and a clan list. Server replies arrive through the callbacks. These parse
 * the response and pass the lists to InitPanelData, or the data dictionary to InitClanPanelData,
 * which build the rows and tables and then switch to the tab to show. A tab button shows its view
 * once its data flag is set, and otherwise asks the server again, at most once per five seconds.
 * The global rows and SelectCountry share dataList and count rank the same way, so the selected
 * country's rank matches its row.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using System.Linq;

public sealed class GlobalLeaderboardPanelScript : PanelScript
{
	public RectTransform panelScrollRect;
	public GameObject listItemPrefab;
	
	public Button globalButton;
	public Button countryButton;
	public Button clanButton;

	public Image globalButtonImage;
	public Image countryButtonImage;
	public Image clanButtonImage;
	public Text globalButtonText;
	public Text countryButtonText;
	public Text clanButtonText;

	public Color selectedColor;
	public Color unselectedColor;
	
	public RectTransform globalLeaderboardParent;
	
	public Text rankText;
	public Text countryText;
	public Text multiplierText;
	public Text countryBonusText;

	public Text goldMedalText;
	public Text silverMedalText;
	public Text bronzeMedalText;
	
	public Button questionMarkButton;
	
	public GameObject goldMedalGrey;
	public GameObject silverMedalGrey;
	public GameObject bronzeMedalGrey;
	
	public RectTransform countryRankingParent;
	
	public Text armyRankTitleText;
	public Image countryFlag;
	
	public Text countryTableRankTitleText;
	public Text countryTableArmyTitleText;
	public Text countryTableRewardsTitleText;
	
	public GameObject countryTableSelector;
	

	public Text[] countryTableRankTexts;
	public Text[] countryTableArmyTexts;
	public Text[] countryTableDiamondTexts;
	public Text[] countryTableTechCardTexts;
	public Text[] countryTableGoldTechCardTexts;

	public GameObject[] countryTableDiamondIcons;
	public GameObject[] countryTableTechCardIcons;
	public GameObject[] countryTableTechCardGoldIcons;
	
	public Text countryBottomText;


	public RectTransform clanLeaderboardParent;
	public RectTransform panelClanScrollRect;
	public RectTransform panelClanSrollSize;
	public GameObject clanListItemPrefab;
	public GameObject clanBottom;
	public ClanLeaderboardListItem bottomListItem1;
	public ClanLeaderboardListItem bottomListItem2;
	public ClanLeaderboardListItem bottomListItem3;

	public float clanListFullLength;


	/// <summary>
	/// Set only after a successful clan reply. Until then the clan tab button re-requests instead
	/// of switching.
	/// </summary>
	private bool clanDataLoaded = false;
	/// <summary>
	/// Shared by the global and country tabs, since both are filled from the same global
	/// leaderboard reply.
	/// </summary>
	private bool leaderboardDataLoaded = false;

	/// <summary>
	/// Starts at MinValue so the first tap on an unloaded tab always passes the five-second check
	/// and sends a request.
	/// </summary>
	private System.DateTime lastClickedLoadAttempt = System.DateTime.MinValue;
	
	private void Start()
	{
		questionMarkButton.onClick.AddListener(HelpButtonPressed);
		
		globalButton.onClick.AddListener(GlobalButtonPressed);
		countryButton.onClick.AddListener(CountryButtonPressed);
		clanButton.onClick.AddListener(ClanButtonPressed);


	}
	
	
	/// <summary>
	/// The row currently highlighted. SelectCountry unhighlights it before highlighting the new
	/// one.
	/// </summary>
	private GlobalLeaderboardListItem selectedCountry;
	
	/// <summary>
	/// Raw global leaderboard entries, kept so SelectCountry can look up a country's medals,
	/// multiplier and rank after the rows are built.
	/// </summary>
	private List<object> dataList;
	
	/// <summary>
	/// Fills the global country list and the country reward table, marks the leaderboard as loaded,
	/// then opens the country tab when showCountry is set and the global tab otherwise. Either list
	/// may be null, and the matching section is then left as it was.
	/// </summary>
	public void InitPanelData(List<object> dataList, List<object> countryDataList, bool showCountry = false)
	{
		string myCountry = Singleton<AccountModel>.instance.countryCode;
		if (dataList != null)
		{
			this.dataList = dataList;

			// Rank grows only for entries that have both country_code and score, so skipped
			// entries leave no gaps in the numbering.
			int rank = 1;
			
			foreach (object entry in dataList)
			{
				Dictionary<string, object> entryDic = entry as Dictionary<string, object>;

				if (entryDic != null)
				{
					if (entryDic != null && entryDic.ContainsKey ("country_code") && entryDic.ContainsKey ("score")) 
					{
						string country = entryDic["country_code"].ToString();
						double num = double.Parse(entryDic["score"].ToString());
						
						GlobalLeaderboardListItem item = AddListItem(country, num, rank);
						
						// The player's own country starts out selected, which also fills the rank,
						// medal and bonus texts.
						if (country == myCountry)
						{
							SelectCountry(myCountry,item);
						}
						
						rank++;
					}
				}
			}
			
		}
		
		
		countryFlag.sprite = Singleton<CountryModel>.instance.GetCountrySprite(myCountry);
		
		// The reward table has five rows. Both loops below stop at this count so they never index
		// past the row arrays.
		int topClansCount = 5;
		// Rows shown are limited by the shortest of the four reward lists. For example, with 5
		// percentiles but only 3 diamond values, just the first 3 rows are filled.
		int count = Mathf.Min(new int[]{ServerVarsModel.countryRewardPercentiles.Count, ServerVarsModel.countryRewardDiamonds.Count, ServerVarsModel.countryRewardTechCards.Count, ServerVarsModel.countryRewardTechCardsGold.Count});
		
		for (int i = 0; i < count && i < topClansCount; i++)
		{
			countryTableRankTexts[i].text = ServerVarsModel.countryRewardPercentiles[i].ToString() + "%";
			
			int diamondCount = ServerVarsModel.countryRewardDiamonds[i];
			
			// A zero or negative reward hides its icon and blanks its text. The same rule is
			// applied to gold tech cards and tech cards below.
			if (diamondCount > 0)
			{
				countryTableDiamondIcons[i].SetActive(true);
				countryTableDiamondTexts[i].text = "+" + diamondCount.ToString();
			}
			else
			{
				countryTableDiamondIcons[i].SetActive(false);
				countryTableDiamondTexts[i].text = string.Empty;
			}
			
			int techCards = ServerVarsModel.countryRewardTechCards[i];
			int goldTechCards = ServerVarsModel.countryRewardTechCardsGold[i];
			
			if (goldTechCards > 0)
			{
				countryTableGoldTechCardTexts[i].text = "+" + goldTechCards.ToString();
				countryTableTechCardGoldIcons[i].SetActive(true);
			}
			else
			{
				countryTableGoldTechCardTexts[i].text = string.Empty;
				countryTableTechCardGoldIcons[i].SetActive(false);
			}
			
			if (techCards > 0)
			{
				countryTableTechCardTexts[i].text = "+" + techCards.ToString();
				countryTableTechCardIcons[i].SetActive(true);
			}
			else
			{
				countryTableTechCardTexts[i].text = string.Empty;
				countryTableTechCardIcons[i].SetActive(false);
			}
		}

		if (countryDataList != null)
		{
			// The player's total army sent, compared against each bracket's minimum score to find
			// the bracket reached.
			double armySentAllWorlds = Singleton<CountryModel>.instance.GetArmySentAllWorlds();
			
			// -1 means no bracket row has been written yet. It marks the first row and is also
			// tested after the loop.
			double prevRightScore = -1;
			int prevPercentile = 0;

			bool chosen = false;
			
			int i = 0;

			if (countryDataList.Count == 0)
			{
				countryBottomText.text = string.Empty;
			}
			else
			{
				foreach (object entry in countryDataList)
				{
					Dictionary<string, object> entryDic = entry as Dictionary<string, object>;
					
					if (entryDic != null)
					{
						if (entryDic != null && entryDic.ContainsKey ("top_n") && entryDic.ContainsKey ("score")) 
						{
							double score = double.Parse(entryDic["score"].ToString());
							int percentile = int.Parse(entryDic["top_n"].ToString());

							// Entries past the fifth still advance i, but they write nothing and
							// do not update prevRightScore or prevPercentile.
							if (i < topClansCount)
							{ 
								string armySentString = string.Empty;
								
								// Brackets are expected highest first. The first row reads
								// "score+", and each later row runs from its own score up to one
								// below the previous row's score. For example, scores 1000 then
								// 500 give "1000+" and "500 - 999" (shown in short form).
								if (prevRightScore == -1)
								{
									armySentString = TeltaRel.ShowDoubleInShortString(score) + "+";
								}
								else
								{
									armySentString = TeltaRel.ShowDoubleInShortString(score) + " - " + TeltaRel.ShowDoubleInShortString(prevRightScore - 1);
								}
								
								countryTableArmyTexts[i].text = armySentString;
								
								prevRightScore = score;
								prevPercentile = percentile;

								if (!chosen)
								{
									// The first bracket whose minimum the player's army meets is
									// the one reached. Its row gets the selector, and the bottom
									// text names its percentile.
									if (armySentAllWorlds >= score)
									{
										chosen = true;
										
										countryTableSelector.gameObject.SetActive(true);

										Vector3 newPos = countryTableSelector.transform.position;
										// Only the selector's y is changed, so it keeps its x and
										// lines up with the chosen row's rank text.
										newPos.y = countryTableRankTexts[i].transform.position.y;

										countryTableSelector.transform.position = newPos;

										countryBottomText.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOP_PERCENT"), "[XXX]", percentile.ToString() + "%");
									}
								}
							}
							
							i++;
						}
					}
				}
			}



			// Not chosen means the army is below every bracket written, or no bracket row was
			// written at all.
			if (!chosen)
			{
				// When no row was written, prevRightScore is still -1, so this is negative for any
				// non-negative army and the bottom text is cleared.
				if (prevRightScore - armySentAllWorlds < 0)
				{
					countryBottomText.text = string.Empty;
				}
				else
				{
					// A percentile of 0 from the data is shown as 1%, and the target score is
					// reset to 1 along with it.
					if (prevPercentile == 0)
					{
						prevPercentile = 1;
						prevRightScore = 1;
					}

					string btString = LocalizationModel.GetLocalizedString("SEND_MORE_ARMY");
					// Shows how much more army is needed to reach the lowest bracket shown. For
					// example, last row score 500, percentile 50, army 320 gives 180 more for 50%.
					btString = TeltaRel.ReplaceStringInString(btString, "[XXX]", TeltaRel.ShowDoubleInShortString(prevRightScore - armySentAllWorlds));
					btString = TeltaRel.ReplaceStringInString(btString, "[YYY]", prevPercentile.ToString() + "%");
					countryBottomText.text = btString;
				}
			}
			
			// Rows without a bracket show "0". When more than five entries were read, i is already
			// past the end and nothing is written.
			for (;i < topClansCount; i++)
			{
				countryTableArmyTexts[i].text = "0";
			}
		}
		
		// Refreshes the localized titles, including the country rank title that uses the player's
		// country name.
		UpdateLanguage(LocalizationModel.currentLanguage);
		
		leaderboardDataLoaded = true;
		
		
		if (showCountry)
		{
			CountryButtonPressed();
		}
		else
		{
			GlobalButtonPressed();
		}
	}

	/// <summary>
	/// Fills the pinned bottom area with the player's clan and its neighbours, then adds one row
	/// per leaderboard entry and opens the clan tab. The bottom area's height and the scroll area's
	/// lower offset are adjusted to match how many pinned rows are used.
	/// </summary>
	public void InitClanPanelData(Dictionary<string, object> clanLeaderboardData)
	{
		Clan currentClan = Singleton<ClanModel>.instance.clan;
		string currentClanCode = string.Empty;

		if (currentClan != null)
		{
			currentClanCode = currentClan.ClanID;

			Dictionary<string, object> clanAboveDic = null;
			Dictionary<string, object> clanDic = null;
			Dictionary<string, object> clanBelowDic = null;

			if (clanLeaderboardData.ContainsKey("clan_above_info"))
			{
				clanAboveDic = clanLeaderboardData["clan_above_info"] as Dictionary<string, object>;
			}

			if (clanLeaderboardData.ContainsKey("clan_info"))
			{
				clanDic = clanLeaderboardData["clan_info"] as Dictionary<string, object>;
				
				if (clanDic != null && clanDic.Count > 0) 
				{
					// The player's own entry gets the current clan ID as its code, so
					// InitializeClanListItem marks it as the player's clan.
					clanDic["clan_code"] = currentClanCode;
				}
			}

			if (clanLeaderboardData.ContainsKey("clan_below_info"))
			{
				clanBelowDic = clanLeaderboardData["clan_below_info"] as Dictionary<string, object>;
			}
		



			// Without the player's entry, the pinned area is hidden whatever the neighbours
			// contain.
			if (clanDic != null && clanDic.Count > 0) 
			{
				if (clanAboveDic != null && clanAboveDic.Count > 0)
				{
					if (clanBelowDic != null && clanBelowDic.Count > 0)
					{
						// Above, self and below fill all three pinned rows. The outer two use the
						// first row colour and the player's row uses the second.
						InitializeClanListItem(bottomListItem1, clanAboveDic, currentClanCode, true);
						InitializeClanListItem(bottomListItem2, clanDic, currentClanCode, false);
						InitializeClanListItem(bottomListItem3, clanBelowDic, currentClanCode, true);
					}
					else
					{
						// Without a clan below, the rows shift down so the player sits last. One
						// row is hidden, so the area shrinks by 100 and the scroll offset becomes
						// 370.
						InitializeClanListItem(bottomListItem2, clanAboveDic, currentClanCode, true);
						InitializeClanListItem(bottomListItem3, clanDic, currentClanCode, false);
						
						RectTransform clanBottomRect = clanBottom.GetComponent<RectTransform>();
						clanBottomRect.sizeDelta = new Vector2(clanBottomRect.sizeDelta.x, clanBottomRect.sizeDelta.y - 100);

						bottomListItem1.gameObject.SetActive(false);

						panelClanSrollSize.offsetMin = new Vector2(panelClanSrollSize.offsetMin.x, 370.0f);
					}
				}
				else
				{
					// With a clan below but none above, the player takes the middle pinned row and
					// the first row is hidden.
					if (clanBelowDic != null && clanBelowDic.Count > 0)
					{
						bottomListItem1.gameObject.SetActive(false);
						
						RectTransform clanBottomRect = clanBottom.GetComponent<RectTransform>();
						clanBottomRect.sizeDelta = new Vector2(clanBottomRect.sizeDelta.x, clanBottomRect.sizeDelta.y - 100);
						
						InitializeClanListItem(bottomListItem2, clanDic, currentClanCode, true);
						
						InitializeClanListItem(bottomListItem3, clanBelowDic, currentClanCode, false);

						panelClanSrollSize.offsetMin = new Vector2(panelClanSrollSize.offsetMin.x, 370.0f);
					}
					else
					{
						// With no neighbours, only the last pinned row is used. Two rows are
						// hidden, so the area shrinks by 200 and the scroll offset becomes 270.
						bottomListItem1.gameObject.SetActive(false);
						bottomListItem2.gameObject.SetActive(false);

						RectTransform clanBottomRect = clanBottom.GetComponent<RectTransform>();
						clanBottomRect.sizeDelta = new Vector2(clanBottomRect.sizeDelta.x, clanBottomRect.sizeDelta.y - 200);

						InitializeClanListItem(bottomListItem3, clanDic, currentClanCode, true);

						panelClanSrollSize.offsetMin = new Vector2(panelClanSrollSize.offsetMin.x, 270.0f);
					}
				}
			}
			else
			{
				// Without the player's entry, the scroll area reaches down to an offset of 40
				// because nothing is pinned below it.
				clanBottom.SetActive(false);
				
				panelClanSrollSize.offsetMin = new Vector2(panelClanSrollSize.offsetMin.x, 40.0f);
			}
		} 
		else 
		{
			clanBottom.SetActive(false);

			panelClanSrollSize.offsetMin = new Vector2(panelClanSrollSize.offsetMin.x, 40.0f);
		}

		// A missing or non-list "leaderboard" value adds no rows, but the tab is still marked
		// loaded and opened.
		List<object> leaderBoardList = null;

		if (clanLeaderboardData.ContainsKey("leaderboard"))
		{
			leaderBoardList = clanLeaderboardData["leaderboard"] as List<object>;
		}

		if (leaderBoardList != null)
		{
			int i = 0;

			foreach (object listItemData in leaderBoardList) 
			{
				Dictionary<string, object> listItemDic = listItemData as Dictionary<string, object>;

				if (listItemDic != null)
				{
					ClanLeaderboardListItem clanListItem = AddClanListItem();

					// Row colours alternate by the order of valid entries: indices 0, 2, 4 use the
					// first colour.
					InitializeClanListItem(clanListItem, listItemDic, currentClanCode, (i % 2 == 0));

					i++;
				}
			}
		}
	
		UpdateLanguage(LocalizationModel.currentLanguage);
		
		clanDataLoaded = true;
		
		
		ClanButtonPressed ();
	}
	
	/// <summary>
	/// Instantiates one global row, initializes it with this panel as its owner, and places it
	/// under the scroll content. Returns null if the prefab lacks GlobalLeaderboardListItem.
	/// </summary>
	private GlobalLeaderboardListItem AddListItem(string countryCode, double num, int rank)
	{
		
		GlobalLeaderboardListItem returnItem = null;
		
		GameObject obj = GameObject.Instantiate(listItemPrefab) as GameObject;
		
		if (obj != null)
		{
			returnItem = obj.GetComponent<GlobalLeaderboardListItem>();
			
			if (returnItem != null)
			{
				returnItem.InitializeListItem(countryCode, num, rank, this);
				// Passing false keeps the prefab's local layout instead of its world position, so
				// the row fits the scroll content.
				obj.transform.SetParent(panelScrollRect,false);
			}
		}
		return returnItem;
	}

	/// <summary>
	/// Creates an empty clan row under the clan scroll content. The caller fills it through
	/// InitializeClanListItem.
	/// </summary>
	private ClanLeaderboardListItem AddClanListItem()
	{
		
		ClanLeaderboardListItem returnItem = null;
		
		GameObject obj = GameObject.Instantiate(clanListItemPrefab) as GameObject;
		
		if (obj != null)
		{
			returnItem = obj.GetComponent<ClanLeaderboardListItem>();
			
			if (returnItem != null)
			{
				obj.transform.SetParent(panelClanScrollRect,false);
			}
		}
		
		return returnItem;
	}

	/// <summary>
	/// Leaves the item untouched unless the entry has rank, score, name and country_code. clan_code
	/// is optional and defaults to empty.
	/// </summary>
	private void InitializeClanListItem(ClanLeaderboardListItem clanListItem, Dictionary<string, object> listItemDic, string myClanCode, bool colour1)
	{
		if (clanListItem != null && listItemDic != null && listItemDic != null && listItemDic.ContainsKey("rank") && listItemDic.ContainsKey("score") && listItemDic.ContainsKey("name") && listItemDic.ContainsKey("country_code")) 
		{
			string clanCode = string.Empty;

			if (listItemDic.ContainsKey("clan_code"))
			{
				clanCode = listItemDic["clan_code"].ToString();
			}

			double score = double.Parse(listItemDic["score"].ToString());
			int rank = int.Parse(listItemDic["rank"].ToString());
			string name = listItemDic["name"].ToString();
			string countryCode = listItemDic["country_code"].ToString();

			// The row is marked as the player's own when its clan code equals myClanCode.
			clanListItem.InitializeListItem(clanCode, countryCode, name, score, rank, (clanCode == myClanCode), colour1);
		}
	}
	
	/// <summary>
	/// Public entry for selecting a country by code and row. An empty code or a null row is
	/// ignored.
	/// </summary>
	public void CountryButtonPressed(string country, GlobalLeaderboardListItem newCountry)
	{
		if (!string.IsNullOrEmpty(country) && newCountry != null)
		{
			SelectCountry(country,newCountry);
		}
	}
	
	/// <summary>
	/// Looks up the country in dataList, counting rank as InitPanelData did, and fills medals,
	/// multiplier and rank from the first match. It then swaps the row highlight and shows the
	/// bonus text only for the player's own country. Does nothing when no data has been loaded yet.
	/// </summary>
	private void SelectCountry(string newCountryCode, GlobalLeaderboardListItem newCountry)
	{
		if (dataList == null)
		{
			return;
		}
		
		int rank = 1;
		
		foreach (object entry in dataList)
		{
			Dictionary<string, object> entryDic = entry as Dictionary<string, object>;
			
			if (entryDic != null)
			{
				if (entryDic != null && entryDic.ContainsKey ("country_code") && entryDic.ContainsKey ("score")) 
				{
					string country_code = entryDic["country_code"].ToString();
					
					if (country_code == newCountryCode)
					{
						SetUpMetals(int.Parse(entryDic["gold_medals"].ToString()), int.Parse(entryDic["silver_medals"].ToString()),int.Parse(entryDic["bronze_medals"].ToString()));
						multiplierText.text = LocalizationModel.GetLocalizedString ("MULTIPLIER") + ": x" + GetMultiplierString(entryDic["multiplier"].ToString());
						rankText.text = LocalizationModel.GetLocalizedString ("RANK") + " #" + rank.ToString();
						break;
					}
					
					rank++;
				}
			}
		}

		countryText.text = LocalizationModel.GetLocalizedString("COUNTRY_NAME_" + newCountryCode);
		
		// The previous row is unhighlighted before the new one is highlighted, so only one row
		// shows as selected.
		if (selectedCountry != null)
		{
			selectedCountry.SelectCountry(false);
		}
		
		if (newCountry != null)
		{
			newCountry.SelectCountry(true);
		}
		
		if (newCountryCode == Singleton<AccountModel>.instance.countryCode)
		{
			countryBonusText.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString ("COUNTRY_BONUS_SELF"),"[XXX]",Singleton<CountryModel>.instance.countryBonus.ToString() + "%");
		}
		else
		{
			countryBonusText.text = string.Empty;
		}

		selectedCountry = newCountry;
	}
	
	/// <summary>
	/// Writes the three medal counts and hides the grey medal overlays.
	/// </summary>
	private void SetUpMetals(int goldMedalCount, int silverMedalCount, int bronzeMedalCount)
	{
		goldMedalText.text = goldMedalCount.ToString();
		silverMedalText.text = silverMedalCount.ToString();
		bronzeMedalText.text = bronzeMedalCount.ToString();
		
		goldMedalGrey.SetActive(false);
		silverMedalGrey.SetActive(false);
		bronzeMedalGrey.SetActive(false);
	}
	
	/// <summary>
	/// Cuts the multiplier string to its first four characters without rounding. For example,
	/// "1.2399" becomes "1.23", while "2.5" is returned unchanged.
	/// </summary>
	public string GetMultiplierString(string multStringOrig)
	{
		if (multStringOrig.Length <= 4)
		{
			return multStringOrig;
		}
		else
		{
			return multStringOrig.Substring(0,4);
		}
	}
	
	public void HelpButtonPressed()
	{
		Singleton<PanelModel>.instance.CreateWarHelpPanel("HELP_TITLE", "HELP_WAR");
		AudioController.instance.PlaySound(SoundEnum.ButtonClick);
	}
	
	/// <summary>
	/// Shows the country tab when the leaderboard is loaded. Otherwise it requests the global
	/// leaderboard with the callback that opens the country tab once the reply is applied.
	/// </summary>
	public void CountryButtonPressed()
	{
		if (leaderboardDataLoaded)
		{
			countryButtonImage.color = selectedColor;
			globalButtonImage.color = unselectedColor;
			clanButtonImage.color = unselectedColor;

			globalLeaderboardParent.gameObject.SetActive(false);
			countryRankingParent.gameObject.SetActive(true);
			clanLeaderboardParent.gameObject.SetActive(false);
		}
		else if ((GHTime.currentTimeUTC - lastClickedLoadAttempt).TotalSeconds > 5)
		{
			// Requests are spaced by more than five seconds since the last attempt, so repeated
			// taps while waiting send no extra calls.
			lastClickedLoadAttempt = GHTime.currentTimeUTC;
			ServerAPI.GlobalLeaderboard(CountryLeaderboardCallback, false);
		}
	}

	public void GlobalButtonPressed()
	{
		// Same tab switch as the country tab, but showing the global list. Its request callback
		// opens the global tab instead.
		if (leaderboardDataLoaded)
		{
			globalButtonImage.color = selectedColor;
			countryButtonImage.color = unselectedColor;
			clanButtonImage.color = unselectedColor;

			globalLeaderboardParent.gameObject.SetActive(true);
			countryRankingParent.gameObject.SetActive(false);
			clanLeaderboardParent.gameObject.SetActive(false);
		}
		else if ((GHTime.currentTimeUTC - lastClickedLoadAttempt).TotalSeconds > 5)
		{
			lastClickedLoadAttempt = GHTime.currentTimeUTC;
			ServerAPI.GlobalLeaderboard(GlobalLeaderboardCallBack, false);
		}
	}

	public void ClanButtonPressed()
	{
		// Clan data is loaded separately from the global data, so this tab checks its own flag and
		// requests the clan leaderboard.
		if (clanDataLoaded)
		{
			clanButtonImage.color = selectedColor;
			globalButtonImage.color = unselectedColor;
			countryButtonImage.color = unselectedColor;

			globalLeaderboardParent.gameObject.SetActive(false);
			countryRankingParent.gameObject.SetActive(false);
			clanLeaderboardParent.gameObject.SetActive(true);
		}
		else if ((GHTime.currentTimeUTC - lastClickedLoadAttempt).TotalSeconds > 5)
		{
			lastClickedLoadAttempt = GHTime.currentTimeUTC;
			ServerAPI.ClanLeaderboard(ClanLeaderboardCallBack, null);
		}
	}

	private void CountryLeaderboardCallback(ServerResponse result)
	{
		CreateLeaderboard(result, true);
	}

	private void GlobalLeaderboardCallBack(ServerResponse result)
	{
		CreateLeaderboard(result, false);
	}

	/// <summary>
	/// On success, passes the global and country lists (either may be null) to InitPanelData, which
	/// opens the tab chosen by showCountry.
	/// </summary>
	private void CreateLeaderboard(ServerResponse result, bool showCountry)
	{
		if (result.IsSuccess)
		{
			List<object> resultList = null;
			List<object> resultCountryList = null;
			
			if(result.ContainsKey("leaderboard"))
			{
				resultList = result.GetList("leaderboard");
			}

			if(result.ContainsKey("country_leaderboard"))
			{
				resultCountryList = result.GetList("country_leaderboard");
			}
			
			// A tab's request starts the 5-second window for later taps; the reply starts it again.
			lastClickedLoadAttempt = GHTime.currentTimeUTC;
			
			leaderboardDataLoaded = true;
			
			InitPanelData(resultList, resultCountryList, showCountry);
		}
		else if (result.ErrorCode == "Unknown")
		{
			// Only the "Unknown" error code shows the connection notice, for five seconds. Other
			// failures are ignored.
			Singleton<NotificationModel>.instance.ShowNotification(LocalizationModel.GetLocalizedString("INTERNET_REQUIRED"), 5.0f);
		}
	}

	/// <summary>
	/// On success, the whole response data goes to InitClanPanelData, which reads the clan info
	/// entries and the leaderboard list from it.
	/// </summary>
	private void ClanLeaderboardCallBack(ServerResponse result)
	{
		if (result.IsSuccess)
		{
			lastClickedLoadAttempt = GHTime.currentTimeUTC;
			
			clanDataLoaded = true;
			
			InitClanPanelData(result.GetData());
		}
		else if (result.ErrorCode == "Unknown")
		{
			Singleton<NotificationModel>.instance.ShowNotification(LocalizationModel.GetLocalizedString("INTERNET_REQUIRED"), 5.0f);
		}
	}


	/// <summary>
	/// Sets the panel title, the tab labels, the reward table headers and the country rank title,
	/// then lets the base class apply its own updates.
	/// </summary>
	public override void UpdateLanguage(Language language)
	{
		string countryName = LocalizationModel.GetLocalizedString("COUNTRY_NAME_" + Singleton<AccountModel>.instance.countryCode);
		
		SetTitle("LEADERBOARD");
		SetDescription("COUNTRY_RANK_DESCRIPTION");
		
		
		countryButtonText.text = LocalizationModel.GetLocalizedString("COUNTRY_PANEL_TITLE");
		globalButtonText.text = LocalizationModel.GetLocalizedString("GLOBAL_TITLE");
		clanButtonText.text = LocalizationModel.GetLocalizedString("CLAN_TITLE");
		
		countryTableRankTitleText.text = LocalizationModel.GetLocalizedString("RANK");
		countryTableArmyTitleText.text = LocalizationModel.GetLocalizedString("ARMY_SENT");
		countryTableRewardsTitleText.text = LocalizationModel.GetLocalizedString("REWARDS");
		
		// The title takes the player's own country name even when another country is selected.
		armyRankTitleText.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("COUNTRY_RANK_TITLE"), "[XXX]",countryName);
		
		base.UpdateLanguage(language);
	}
}
