/*
 * Lets the player type a clan forum message and send it either from the panel's yes button or when
 * the on-screen keyboard reports done; both paths go through SendMessageToServer. Empty text
 * raises an alert instead of a request.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanForumSendMessagePanelScript : PanelScript {
  public SubmitInputField message;
  public Text placeHolderText;
  public Text sendText;

  void Start () {
    message.text = string.Empty;

    // Register for button events
    message.onKeyboardDone.AddListener (KeyboardDone);

    // Labels
    sendText.text = LocalizationModel.GetLocalizedString ("SEND");
  }

  protected override void YesButtonHandler () {
    SendMessageToServer ();

    base.YesButtonHandler ();
  }

  private void SendMessageToServer () {
    // Can't submit empty messages
    if (!string.IsNullOrEmpty (message.text)) {
      Singleton<ClanController>.instance.SendForumMessage (message.text, success => {
        if (success) {
          // Asks for messages after the last known id so the one just sent can be picked up before
          // the panel closes.
          Singleton<ClanController>.instance.FetchNewMessages (Singleton<ClanModel>.instance.lastMessageId);
          DestroyPanel ();
        } else {
          Singleton<PanelModel>.instance.CreateAlertPanel ("FAILED_MESSAGE_SEND", "ERROR");
        }
      });
    } else {
      Singleton<PanelModel>.instance.CreateAlertPanel ("CLAN_MESSAGE_NO_TEXT", "ERROR");
    }
  }

  private void KeyboardDone () {
    SendMessageToServer ();
  }
}
