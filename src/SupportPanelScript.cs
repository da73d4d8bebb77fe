/*
 * Connects the panel's yes button to opening the help desk, its no button to creating the
 * request-support panel, and a separate view button to showing existing tickets. The yes and no
 * handlers are added after base.Awake and removed before base.OnDestroy. Both handlers ignore the
 * panel they are passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class SupportPanelScript : PanelScript 
{
	public Button viewButton;

	protected override void Awake()
	{
		base.Awake();

		yesButtonDelegate += HelpCenterButtonHandler;
		noButtonDelegate += RequestSupportButtonHandler;

		viewButton.onClick.AddListener(ViewButtonHandler);
	}

	protected override void OnDestroy()
	{
		yesButtonDelegate -= HelpCenterButtonHandler;
		noButtonDelegate -= RequestSupportButtonHandler;

		base.OnDestroy();
	}

	void HelpCenterButtonHandler(PanelScript script)
	{
        Singleton<ZendeskController>.instance.OpenHelpDesk();
	}

	void RequestSupportButtonHandler(PanelScript script)
	{
        Singleton<PanelModel>.instance.CreateRequestSupportPanel();
	}

    void ViewButtonHandler()
    {
        Singleton<ZendeskController>.instance.OpenExistingTickets();
    }
}
