/*
 * Fills the achievement scroll list when the panel starts. A fixed list of achievement types sets
 * the order of the rows. Each type is looked up in the AchievementModel singleton. Each type that
 * returns info gets a row instantiated from the prefab, initialised and attached under the scroll
 * content.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementPanel : PanelScript {

    public RectTransform scrollListContent;
    public GameObject achievementListItemPrefab;

    public void Start () {
        List<AchievementType> achievements = new List<AchievementType>();
        achievements.Add(AchievementType.Taps);
        achievements.Add(AchievementType.Networth);
        achievements.Add(AchievementType.BusinessPPS);
        achievements.Add(AchievementType.FairyPresent);
        achievements.Add(AchievementType.Skill2Count);
        achievements.Add(AchievementType.Skill1Count);
        achievements.Add(AchievementType.Skill3Count);
        achievements.Add(AchievementType.Skill5Count);
        achievements.Add(AchievementType.Skill4Count);
        achievements.Add(AchievementType.TechCards);
        achievements.Add(AchievementType.PrestigeBonus);
        achievements.Add(AchievementType.TotalArmySent);
        for (int i = 0; i < achievements.Count; i++) {

            AchievementInfo achievement = Singleton<AchievementModel>.instance.GetAchievementInfo(achievements[i]);

            // Types the model has no info for get no row.
            if (achievement != null) {

                var uiObject = GameObject.Instantiate(achievementListItemPrefab);

                AchievementListItem achievementListItem = uiObject.GetComponent<AchievementListItem>();
                achievementListItem.Init(achievement);

                // Passing false keeps the prefab's local layout instead of its world position, so
                // the row fits inside the scroll content.
                achievementListItem.transform.SetParent(scrollListContent, false);

            }
        }
    }
}
