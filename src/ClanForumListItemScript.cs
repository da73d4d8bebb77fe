/*
 * Shows one clan forum entry in a Unity UI list and handles taps on it. Init stores the message
 * and its sender id, fills in the name and body, then calls UpdateLanguage. Awake also subscribes
 * UpdateLanguage to the localization model's language-changed delegate, so the timestamp, labels
 * and type-specific styling are rebuilt on every language switch. Tapping the message toggles a
 * stats popup. The popup's button opens a member info panel or an alert, and Update hides the
 * popup when a touch lands outside it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanForumListItemScript : MonoBehaviour
{
	public Text nameText;

	public Text timestampText;

	public Text messageText;

	public Text roleText;

	/// <summary>
	/// Font size that SetSystemMessageLayout applies to join, leave, kick, promote and demote
	/// entries.
	/// </summary>
	public int systemMessageTextSize = 36;

	public GameObject topHeader;

	public Image messageBackground;

	public Image bubbleSprite;

	public Image rumorImage;

	public Image mineImage;

	public LayoutElement messageLayoutElement;

	public HorizontalLayoutGroup messageHorizontalGroup;

	public Color playerListItemColor;

	public Color systemListItemColor;

	public Color rumorListItemColor;

	public Color normalListItemColor;

	public Color fundraisingListItemColor;

	public Button messageButton;

	public VerticalLayoutGroup layoutGroup;

	/// <summary>
	/// Left padding for the local player's messages and right padding for the fallback branch
	/// (other players' messages). It is also doubled to offset the bubble from bubbleRightPosition.
	/// </summary>
	public int indentAmount = 50;

	public float bubbleRightPosition = 816f;

	public GameObject playerStatsObject;

	public Button playerStatsButton;

	private RectTransform playerStatsRect;

	/// <summary>
	/// Indexed by the rumor number minus one, so a rumor body of "1" uses element 0.
	/// </summary>
	public Sprite[] buildingIcons;

	private string playerId;

	private ForumMessage message;

	public GameObject fundraisingCompletedMessage;

	public Text fundraisingCompletedText;

	public RectTransform superRewardBorder;

	public GameObject superRewardIcon;

	/// <summary>
	/// Starts with the rumor, mine, stats popup and super-reward visuals hidden; UpdateLanguage
	/// turns on only what the message type needs.
	/// </summary>
	private void Awake()
	{
		rumorImage.gameObject.SetActive(false);
		mineImage.gameObject.SetActive(false);
		messageButton.onClick.AddListener(MessageButtonClicked);
		playerStatsButton.onClick.AddListener(PlayerStatsButtonClicked);
		playerStatsRect = playerStatsObject.GetComponent<RectTransform>();
		playerStatsObject.SetActive(value: false);
		superRewardBorder.gameObject.SetActive(value: false);
		superRewardIcon.gameObject.SetActive(value: false);
		// Appends UpdateLanguage to the delegate; OnDestroy must remove it, or the model keeps
		// calling into a destroyed item.
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate = (Action<Language>)Delegate.Combine(Singleton<LocalizationModel>.instance.LanguageChangedDelegate, new Action<Language>(UpdateLanguage));
	}

	private void Update()
	{
		if (superRewardBorder.gameObject.activeInHierarchy)
		{
			// Keeps the super-reward border 1% larger than the message background and on top of it
			// each frame, so it follows any layout resize.
			superRewardBorder.sizeDelta = new Vector2(messageBackground.rectTransform.sizeDelta.x * 1.01f, messageBackground.rectTransform.sizeDelta.y * 1.01f);
			superRewardBorder.position = messageBackground.rectTransform.position;
		}
		// Closes the open popup when the first touch falls outside its rect, tested in screen
		// space with the HUD camera; only touch input is checked.
		if (playerStatsObject.activeSelf && Input.touchCount > 0 && !RectTransformUtility.RectangleContainsScreenPoint(playerStatsRect, Input.touches[0].position, Singleton<HUD>.instance.camera))
		{
			playerStatsObject.SetActive(value: false);
		}
	}

	private void OnDestroy()
	{
		// A new delegate for the same method and target compares equal, so Remove drops the
		// subscription added in Awake.
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate = (Action<Language>)Delegate.Remove(Singleton<LocalizationModel>.instance.LanguageChangedDelegate, new Action<Language>(UpdateLanguage));
	}

	private void MessageButtonClicked()
	{
		playerStatsObject.SetActive(!playerStatsObject.activeSelf);
	}

	private void PlayerStatsButtonClicked()
	{
		// The sender may no longer be in the clan, in which case an alert is shown instead of the
		// member panel.
		if (Singleton<ClanModel>.instance.clan.ClanMembers.ContainsKey(playerId))
		{
			ClanMemberInfoPanelScript clanMemberInfoPanelScript = Singleton<PanelModel>.instance.CreateClanMemberInfoPanel();
			clanMemberInfoPanelScript.Init(Singleton<ClanModel>.instance.clan.ClanMembers[playerId], Singleton<ClanModel>.instance.clan.ClanMembers[playerId].rank, false);
		}
		else
		{
			Singleton<PanelModel>.instance.CreateAlertPanel("CLAN_PLAYER_NOT_IN_CLAN");
		}
		playerStatsObject.SetActive(value: false);
	}

	private void PlayerStatsBlockerClicked()
	{
		playerStatsObject.SetActive(value: false);
	}

	/// <summary>
	/// The message must not be null, because UpdateLanguage reads its fields. The language argument
	/// is ignored by UpdateLanguage, which reads strings from LocalizationModel.
	/// </summary>
	public void Init(ForumMessage message)
	{
		this.message = message;
		playerId = message.playerId;
		nameText.text = message.playerName;
		messageText.text = message.message;
		UpdateLanguage(Language.English);
	}

	private void UpdateLanguage(Language newLanguage)
	{
		roleText.text = LocalizationModel.GetLocalizedString(message.role.ToString());
		// Age of the message in UTC. Ten seconds or less shows NOW, and so does a future
		// timestamp, because its span is negative. 90 seconds gives TotalMinutes 1.5 and shows "1
		// MINUTES_AGO".
		TimeSpan timeSpan = GHTime.GetCurrentTimeUTC() - message.timeStamp;
		if (timeSpan.TotalSeconds <= 10.0)
		{
			timestampText.text = LocalizationModel.GetLocalizedString("NOW");
		}
		else if (timeSpan.TotalMinutes < 1.0)
		{
			timestampText.text = timeSpan.Seconds + " " + LocalizationModel.GetLocalizedString("SECONDS_AGO");
		}
		else if (timeSpan.TotalHours < 1.0)
		{
			timestampText.text = timeSpan.Minutes + " " + LocalizationModel.GetLocalizedString("MINUTES_AGO");
		}
		else if (timeSpan.Days <= 0)
		{
			// Reached only for spans under a day, so Hours is whole hours; for example, 5h40m
			// shows 5.
			timestampText.text = timeSpan.Hours + " " + LocalizationModel.GetLocalizedString("HOURS_AGO");
		}
		else if (timeSpan.Days < 7)
		{
			timestampText.text = timeSpan.Days + " " + LocalizationModel.GetLocalizedString("DAYS_AGO");
		}
		else
		{
			// Entries a week old or older show the absolute timestamp instead of a relative age.
			timestampText.text = message.timeStamp.ToString();
		}
		if (message.type == ForumMessageType.SystemMessage)
		{
			// Removing the listener stops system entries from toggling the stats popup.
			messageButton.onClick.RemoveAllListeners();
			nameText.text = string.Empty;
			roleText.text = string.Empty;
			topHeader.SetActive(value: false);
			messageText.color = Color.white;
			messageBackground.color = systemListItemColor;
			bubbleSprite.gameObject.SetActive(value: false);
		}
		else if (message.type == ForumMessageType.Rumor)
		{
			SetRumorMessageLayout();
			messageBackground.color = rumorListItemColor;
			bubbleSprite.gameObject.SetActive(value: false);
			// The rumor body is a number that picks both the localization key and the icon: "3"
			// gives key "RUMOR3" and buildingIcons[2]. int.Parse throws if the body is not
			// numeric.
			messageText.text = LocalizationModel.GetLocalizedString("RUMOR" + message.message);
			int num = int.Parse(message.message);
			rumorImage.sprite = buildingIcons[num - 1];
		}
		else if (Singleton<ClanModel>.instance.player.playerID == message.playerId && message.type == ForumMessageType.Message)
		{
			// Places the bubble at bubbleRightPosition minus twice indentAmount, which with the
			// defaults is 816 - 100 = 716.
			bubbleSprite.rectTransform.position = new Vector3(bubbleRightPosition - (float)(indentAmount * 2), bubbleSprite.rectTransform.position.y, bubbleSprite.rectTransform.position.z);
			nameText.text = LocalizationModel.GetLocalizedString("ME");
			messageBackground.color = playerListItemColor;
			bubbleSprite.color = playerListItemColor;
			// RainbowText is added only if it is absent, so repeated language changes don't stack
			// components.
			if (message.max_prestiged)
			{
				superRewardBorder.gameObject.SetActive(value: true);
				superRewardIcon.gameObject.SetActive(value: true);
				if (nameText.GetComponent<RainbowText>() == null)
				{
					nameText.gameObject.AddComponent<RainbowText>();
				}
			}
			// RectOffset is read, changed and assigned back so the layout group picks up the new
			// padding.
			RectOffset padding = layoutGroup.padding;
			padding.left = indentAmount;
			layoutGroup.padding = padding;
		}
		else if (message.type == ForumMessageType.Join)
		{
			SetSystemMessageLayout();
			string text = LocalizationModel.GetLocalizedString("ADD_CLAN_MEMBER");
			// Replaces only the first "{0}" with the message body; the +3 skips the placeholder.
			// For example, "{0} joined" with body "X" becomes "X joined". Text without a
			// placeholder is shown unchanged.
			if (text.Contains("{0}"))
			{
				text = text.Substring(0, text.IndexOf("{0}")) + message.message + text.Substring(text.IndexOf("{0}") + 3);
			}
			messageText.text = text;
		}
		else if (message.type == ForumMessageType.Leave)
		{
			SetSystemMessageLayout();
			string text2 = LocalizationModel.GetLocalizedString("LEAVE_CLAN_MEMBER");
			if (text2.Contains("{0}"))
			{
				text2 = text2.Substring(0, text2.IndexOf("{0}")) + message.message + text2.Substring(text2.IndexOf("{0}") + 3);
			}
			messageText.text = text2;
		}
		else if (message.type == ForumMessageType.Kick)
		{
			SetSystemMessageLayout();
			string text3 = LocalizationModel.GetLocalizedString("KICK_CLAN_MEMBER");
			if (text3.Contains("{0}"))
			{
				text3 = text3.Substring(0, text3.IndexOf("{0}")) + message.message + text3.Substring(text3.IndexOf("{0}") + 3);
			}
			messageText.text = text3;
		}
		else if (message.type == ForumMessageType.Promote)
		{
			SetSystemMessageLayout();
			string text4 = LocalizationModel.GetLocalizedString("PROMOTE_CLAN_MEMBER");
			if (text4.Contains("{0}"))
			{
				text4 = text4.Substring(0, text4.IndexOf("{0}")) + message.message + text4.Substring(text4.IndexOf("{0}") + 3);
			}
			messageText.text = text4;
		}
		else if (message.type == ForumMessageType.Demote)
		{
			SetSystemMessageLayout();
			string text5 = LocalizationModel.GetLocalizedString("DEMOTE_CLAN_MEMBER");
			if (text5.Contains("{0}"))
			{
				text5 = text5.Substring(0, text5.IndexOf("{0}")) + message.message + text5.Substring(text5.IndexOf("{0}") + 3);
			}
			messageText.text = text5;
		}
		else if (message.type == ForumMessageType.LevelUp)
		{
			// Level-up entries stay visible only on the same UTC date as the current time; older
			// ones destroy this list item.
			if (message.timeStamp.Date == GHTime.currentTimeUTC.Date)
			{
				fundraisingCompletedMessage.gameObject.SetActive(value: true);
				// Hides the header's parent so the whole header row disappears behind the
				// completion banner.
				topHeader.transform.parent.gameObject.SetActive(value: false);
				if (Singleton<ClanModel>.instance.clan != null)
				{
					fundraisingCompletedText.text = LocalizationModel.GetLocalizedString("FUNDRAISING_COMPLETED");
				}
			}
			else
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
		else
		{
			// Fallback for every other type, in practice other players' messages, indented from
			// the right.
			RectOffset padding2 = layoutGroup.padding;
			padding2.right = indentAmount;
			layoutGroup.padding = padding2;
			if (message.max_prestiged)
			{
				superRewardBorder.gameObject.SetActive(value: true);
				superRewardIcon.gameObject.SetActive(value: true);
				if (nameText.GetComponent<RainbowText>() == null)
				{
					nameText.gameObject.AddComponent<RainbowText>();
				}
			}
		}
	}

	/// <summary>
	/// Centers white, full-width text at systemMessageTextSize on the system color, and hides the
	/// header, timestamp, bubble and super-reward icon.
	/// </summary>
	private void SetSystemMessageLayout()
	{
		topHeader.SetActive(value: false);
		timestampText.gameObject.SetActive(value: false);
		messageText.alignment = TextAnchor.MiddleCenter;
		messageHorizontalGroup.childForceExpandWidth = true;
		messageText.color = Color.white;
		messageText.fontSize = systemMessageTextSize;
		messageBackground.color = systemListItemColor;
		bubbleSprite.gameObject.SetActive(value: false);
		superRewardIcon.SetActive(value: false);
	}

	/// <summary>
	/// Shows the rumor icon, fixes the text's preferred width at 622 and hides the role label.
	/// </summary>
	private void SetRumorMessageLayout()
	{
		rumorImage.gameObject.SetActive(value: true);
		messageLayoutElement.preferredWidth = 622f;
		roleText.gameObject.SetActive(value: false);
	}
}
