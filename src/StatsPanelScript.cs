/*
 * Builds the stats panel once, in Start, by adding heading and value rows to panelScrollRect in
 * display order. The bonuses come first, then a wealth section that appears only after at least
 * one World1 prestige, then play statistics. A row with empty title and value serves as a spacer
 * between sections. Once all rows exist, SetHeight waits a frame and then sizes statsRect from the
 * description and list heights.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class StatsPanelScript : PanelScript 
{
    public RectTransform panelScrollRect;
    public RectTransform descriptionRect;
    public RectTransform statsRect;
    public GameObject listItemPrefab;
	public GameObject headingListItemPrefab;

	// Use this for initialization
	void Start () 
	{
		AddHeadingListItem (LocalizationModel.GetLocalizedString("BONUSES"));
		// The prestige bonus is shown as stored, with only a percent sign appended.
		AddListItem(LocalizationModel.GetLocalizedString("PRESTIGE_BONUS_STATS") + ":", TeltaRel.ShowDoubleInShortString(Singleton<CountryModel>.instance.prestigeBonus) + "%");

        double countryBonus=Singleton<CountryModel>.instance.countryBonus;
        // Math.Round rounds half to even, so a country bonus of 2.5 shows as 2% and 3.5 shows as
        // 4%.
        AddListItem(LocalizationModel.GetLocalizedString("COUNTRY_BONUS") + ":", TeltaRel.ShowDoubleInShortString(Math.Round(countryBonus)) + "%");

		// These two rows appear only while their boosts are running, and they always show a fixed
		// 200%.
		if(Singleton<BusinessModel>.instance.GetDoubleVideoTimeLeft() > 0)
		{
			AddListItem(LocalizationModel.GetLocalizedString("FAT_CAT_BONUS_STATS") + ":", "200%");
		}

        if (Singleton<SkillModel>.instance.IsDoubleProfitDiamondOn())
        {
            AddListItem(LocalizationModel.GetLocalizedString("DOUBLE_PROFIT_DIAMOND_BONUS") + ":", "200%");
        }

        // The clan bonus is a fraction added to 1 and scaled to a percentage: a clanBonus of 0.25
        // gives (1 + 0.25) * 100 = 125.
        AddListItem(LocalizationModel.GetLocalizedString("CLAN_FUNDRAISING_BONUS") + ":",TeltaRel.ShowDoubleInShortString((1.0 + Singleton<ClanModel>.instance.clanBonus ) * 100) + "%");
        
		if(Singleton<CountryModel>.instance.GetPrestigeCountForWorld(WorldID.World1) > 0)
		{
	        // networth stats
			AddListItem(string.Empty, string.Empty);
			AddHeadingListItem(LocalizationModel.GetLocalizedString("WEALTH_INDEX"));
	        double accu = 0;
	        bool world2Saved = false;

	        // Covers every integer from 0 up to World3's value, cast to WorldID, and the row label
	        // uses that raw integer.
	        for(int i=0;i<=(int)WorldID.World3;i++)
	        {
	            // The wealth index is the base-10 logarithm of the last prestige net worth, so
	            // 1e12 gives 12. A net worth of 1 or below gives 0, a negative value or minus
	            // infinity, and the check below skips all of these.
	            double worldNetworth = Math.Log10(Singleton<CountryModel>.instance.GetLastPrestigeNetworth((WorldID)i));
	            if(worldNetworth>0)
	            {
	                // "0.##" keeps at most two decimals, so 12.3456 shows as "12.35" and 12 as
	                // "12".
	                string worldString = string.Format("{0:0.##}", worldNetworth);
	                AddListItem(LocalizationModel.GetLocalizedString("WORLD")+" "+i + ":", worldString);
	                accu += worldNetworth;
	                if(i==(int)WorldID.World2) world2Saved = true;
	            }
	        }

	        // The total row appears only when World2 produced an entry, and it sums all the logs
	        // that were shown.
	        if(world2Saved)
	            AddListItem(LocalizationModel.GetLocalizedString("TOTAL")+":", string.Format("{0:0.##}",accu));
		}
			
		// Stats
		AddListItem(string.Empty, string.Empty);
		AddHeadingListItem(LocalizationModel.GetLocalizedString("STATS"));
		// totalActiveTime is divided by 60 and truncated, so 125 gives 2, which replaces [XXX] in
		// the localized text.
		AddListItem(LocalizationModel.GetLocalizedString("TIME_PLAYED") + ":", TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("MINUTES"),"[XXX]",( (int) (GHTime.totalActiveTime / 60)).ToString()) );
		AddListItem(LocalizationModel.GetLocalizedString("TOTAL_TAPS") + ":", Singleton<AchievementModel>.instance.statsTaps.ToString());
		// Starts from the World1 count and appends "/count" for World2 and World3 only when each
		// is above zero: counts 4, 2 and 0 give "4/2".
		string prestigeString = Singleton<CountryModel>.instance.GetPrestigeCountForWorld(WorldID.World1) + string.Empty;
		if(Singleton<CountryModel>.instance.GetPrestigeCountForWorld(WorldID.World2) > 0)
		{
			prestigeString = prestigeString + "/"+Singleton<CountryModel>.instance.GetPrestigeCountForWorld(WorldID.World2);
		}
		if(Singleton<CountryModel>.instance.GetPrestigeCountForWorld(WorldID.World3) > 0)
		{
			prestigeString = prestigeString + "/"+Singleton<CountryModel>.instance.GetPrestigeCountForWorld(WorldID.World3);
		}
		AddListItem(LocalizationModel.GetLocalizedString("PRESTIGE_COUNT") + ":",  prestigeString);
		AddListItem(LocalizationModel.GetLocalizedString("MAX_NET_WORTH") + ":", TeltaRel.ShowDoubleInShortString(Singleton<AchievementModel>.instance.statsMaxNetworth));
		AddListItem(LocalizationModel.GetLocalizedString("MAX_BUSINESS_PPS") + ":", TeltaRel.ShowDoubleInShortString(Singleton<AchievementModel>.instance.statsMaxBusinessPPS));
		AddListItem(LocalizationModel.GetLocalizedString("TOTAL_PROFIT") + ":", TeltaRel.ShowDoubleInShortString(Singleton<AchievementModel>.instance.statsAccuCash));
		AddListItem(LocalizationModel.GetLocalizedString("TOTAL_ARMY_SENT") + ":", TeltaRel.ShowDoubleInShortString(Singleton<AchievementModel>.instance.statsTotalArmySent));
        AddListItem(LocalizationModel.GetLocalizedString("TOTAL_ROCKET_RECIEVED") + ":", Singleton<AchievementModel>.instance.statsFairyClicked.ToString());

		// Skill IDs 1 to 5 map to statsSkillCount indices 0 to 4.
		for(int i=1;i<=5;i++)
		{
			string skillName = Singleton<SkillModel>.instance.GetSkillName((SkillID)i);
			AddListItem(TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("SKILL_COUNT"),"[XXX]",skillName) + ":", Singleton<AchievementModel>.instance.statsSkillCount[i - 1].ToString());
		}

		AddListItem(LocalizationModel.GetLocalizedString("TOTAL_CASH_STACK") + ":", Singleton<AchievementModel>.instance.statsAccuCritical.ToString());
		AddListItem(LocalizationModel.GetLocalizedString("TOTAL_TAP_UPGRADE") + ":", Singleton<AchievementModel>.instance.statsAccuPlayerUpgrades.ToString());
		AddListItem(LocalizationModel.GetLocalizedString("TOTAL_BUSINESS_UPGRADE") + ":", Singleton<AchievementModel>.instance.statsAccuBusinessUpgrades.ToString());
		AddListItem(LocalizationModel.GetLocalizedString("TOTAL_BUSINESS_IMPROVEMENT") + ":", Singleton<AchievementModel>.instance.statsAccuImprovements.ToString());
		AddListItem(LocalizationModel.GetLocalizedString("TOTAL_UNLOCKABLES") + ":", Singleton<AchievementModel>.instance.statsAccuUnlockables.ToString());
		AddListItem(LocalizationModel.GetLocalizedString("DAYS_SINCE_INSTALL") + ":", Singleton<AchievementModel>.instance.GetDaysPlayed().ToString());

		// Set size
        statsRect.sizeDelta = new Vector2(panelScrollRect.sizeDelta.x, 0);
		StartCoroutine(SetHeight());
	}

	private IEnumerator SetHeight()
	{
		// Waiting one frame lets the sizes set by layout for the new rows be in place before they
		// are read.
		yield return null;
		
		// For example, a description height of 200 and a list height of 1000 give 200 + 1000 + 50
		// = 1250.
		float rectHeight = descriptionRect.sizeDelta.y + panelScrollRect.sizeDelta.y + 50;
		statsRect.sizeDelta = new Vector2(panelScrollRect.sizeDelta.x, rectHeight);
	}

	private void AddListItem(string statTitleString, string statString)
	{
		GameObject statsScriptInstance = GameObject.Instantiate(listItemPrefab) as GameObject;
		
		if (statsScriptInstance != null)
		{
			StatsPanelStatScript statScript = statsScriptInstance.GetComponent<StatsPanelStatScript>();
			if (statScript != null)
			{
				statsScriptInstance.SetActive(true);
				statScript.SetText(statTitleString, statString);
                // SetParent adds the row as the last child, so rows appear in call order. Passing
                // false makes the row take its position from the scroll rect's local space instead
                // of keeping its world position.
                statsScriptInstance.transform.SetParent(panelScrollRect, false);
			}
		}
	}

	private void AddHeadingListItem(string statTitleString)
	{
		GameObject headingScriptInstance = GameObject.Instantiate(headingListItemPrefab) as GameObject;
		
		if (headingScriptInstance != null)
		{
			StatsPanelStatScript statScript = headingScriptInstance.GetComponent<StatsPanelStatScript>();
			if (statScript != null)
			{
				headingScriptInstance.SetActive(true);
				statScript.SetHeadingText(statTitleString);
                headingScriptInstance.transform.SetParent(panelScrollRect, false);
			}
		}
	}
}
