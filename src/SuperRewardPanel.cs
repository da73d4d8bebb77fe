/*
 * Panel that can't be closed during its first second, and that starts the max-prestige tutorial
 * before the base class destroys it.
 */
using UnityEngine;

public class SuperRewardPanel : PanelScript
{
    protected override void Awake()
    {
        SetNotClosableForDuration(1.0f);
        base.Awake();
    }

    public override void DestroyPanel()
	{
		Singleton<TutorialController>.instance.DoMaxPrestigeTutorial();
		base.DestroyPanel();
	}
}
