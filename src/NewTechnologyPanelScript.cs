/*
 * Shows the new-technology panel with the menu tab closed. Collecting plays a click, opens the
 * Techs tab with animation, starts the new card animation and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewTechnologyPanelScript : PanelScript {

	public Button collectButton;

	protected override void Awake(){
		base.Awake();
		Singleton<HUD>.instance.menuBar.SwitchTab(Tab.Closed, false);
		
		MakePanelNotClosable();
		collectButton.onClick.AddListener(OnCollectButtonClicked);
	}
	
	void OnCollectButtonClicked(){
		AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		Singleton<HUD>.instance.menuBar.SwitchTab(Tab.Techs, true);
		Singleton<TechModel>.instance.ShowNewCardsAnimation();
		DestroyPanel();
	}

	private void ShowSoon(){
		Singleton<TechModel>.instance.ShowNewCardsAnimation();
		DestroyPanel();
	}	
}
