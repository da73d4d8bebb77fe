using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the one-off tutorial panels, each once: the keys already shown are kept in the global save.
/// </summary>
public class TutorialController : Singleton<TutorialController>, ISavableGlobal
{
	List<string> shownTutorials = new List<string>();

	/// <summary>
	/// With onlyOnce, a tutorial already shown is not shown again.
	/// </summary>
	public void ShowTutorialPanel(string title, string description, bool onlyOnce)
	{
		if (onlyOnce && shownTutorials.Contains(description)) return;
		shownTutorials.Add(description);
		Singleton<PanelModel>.instance.CreateAlertPanel(description, title);
	}

	public void ShowInactiveProfitTutorialPanel()
	{
		ShowTutorialPanel("TUTORIAL", "TUTORIAL_INACTIVE_PROFIT", true);
	}

	public void CheckToShowSkillTutorialMenu(SkillID skillID)
	{
		ShowTutorialPanel("TUTORIAL", "TUTORIAL_SKILL_UNLOCKED", true);
	}

	public void DoCountryLeaderboardTutorial()
	{
		ShowTutorialPanel("TUTORIAL", "TUTORIAL_COUNTRY_LEADERBOARD", true);
	}

	public void DoMaxPrestigeTutorial()
	{
		ShowTutorialPanel("TUTORIAL", "TUTORIAL_MAX_PRESTIGE", true);
	}

	public SaveDict GetSaveDictGlobal()
	{
		SaveDict saveDict = new SaveDict();
		saveDict.Add("shownTutorials", shownTutorials);
		return saveDict;
	}

	public void LoadSaveDictGlobal(SaveDict saveDict)
	{
		shownTutorials = saveDict.GetValueOrEmpty<List<string>>("shownTutorials");
	}
}
