/*
 * Holds the settings for one fairy bonus: its ID, linked skill, duration, magnitude, chance and a
 * video flag. The constructor sets all of them, and the private setters keep them fixed
 * afterwards.
 */
using UnityEngine;

public class FairyBonusInfo
{
    public FairyBonusInfo(FairyBonusID fairyBonusID, SkillID releventSkill, float duration, float magnitude, bool video, float chance)
    {
        this.fairyBonusID = fairyBonusID;
        this.releventSkill = releventSkill;
        this.duration = duration;
        this.magnitude = magnitude;
        this.video = video;
        this.chance = chance;
    }

    public FairyBonusID fairyBonusID { get; private set; }
    public SkillID releventSkill { get; private set; }
    public float duration { get; private set; }
    public float magnitude { get; private set; }
    public bool video { get; private set; }
    public float chance { get; private set; }
}
