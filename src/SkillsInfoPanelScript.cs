/*
 * Fills the skills info panel with one prefab item for each of five base skills, in the fixed
 * order listed, under the scroll list. Each item is set up for its skill once it is parented, and
 * the confirm button reads "OKAY".
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillsInfoPanelScript : PanelScript
{
    public GameObject skillItemPrefab;
    public RectTransform scrollListRect;

    public void InitSkillsInfoPanelScript()
    {
        SetYesButtonText("OKAY");
        List<SkillID> skills = new List<SkillID>();
        skills.Add(SkillID.BurstCash);
        skills.Add(SkillID.BusinessDuration);
        skills.Add(SkillID.AutoTap);
        skills.Add(SkillID.CritChance);
        skills.Add(SkillID.SuperTap);
        foreach (SkillID skillID in skills)
        {
            GameObject item = Instantiate<GameObject>(skillItemPrefab);
            // Passing false keeps the prefab's local layout instead of its world position, so the
            // scroll list's layout can place it.
            item.transform.SetParent(scrollListRect, false);
            item.name = "Skill_" + skillID;
            SkillItemScript skillItem = item.GetComponent<SkillItemScript>();
            skillItem.InitSkillItem(skillID);
        }
    }
}
