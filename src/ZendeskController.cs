using UnityEngine;

using ZendeskSDK;

/// <summary>
/// The SDK is configured and the identity set lazily, on first use of any of the three openers.
/// </summary>
public class ZendeskController : Singleton<ZendeskController>
{
    private bool isInit = false;

    private void Init()
    {
        // The flag is set before the SDK calls, so a throwing init is not retried.
        isInit = true;

        ZDKConfig.Instance.InitializeWithAppId("YOUR_ZENDESK_APP_ID", "https://support.example", "YOUR_ZENDESK_CLIENT_ID");
        // The account email is passed as both name and email, with the support code.
        ZDKConfig.Instance.AuthenticateAnonymousIdentity(
            Singleton<AccountModel>.instance.email,
            Singleton<AccountModel>.instance.email,
            Singleton<AccountModel>.instance.supportCode);
    }

    public void OpenHelpDesk()
    {
        if(!isInit)
            Init();

        // Open help center; the help centre is the Android plugin's, so there is none on other platforms.
        if(Application.platform == RuntimePlatform.Android)
            GHPlugin.OpenZendeskHelpCenter();
    }

    public void OpenExistingTickets()
    {
        if(!isInit)
            Init();

        ZDKRequests.ShowRequestList();
    }

    public void OpenCreateTicket(string tags = null, string subject = null)
    {
        if(!isInit)
            Init();

        // e.g. "App Version: 1.2.3 Support Code: ABC-123";
        string additionalRequestInfo = "";
        // Android gets two leading blank lines before the info; other devices do not.
        if(GameModel.deviceType == DeviceType.Android)
            additionalRequestInfo += "\n\n";

        additionalRequestInfo += "App version: " + GameModel.appVersion;
        additionalRequestInfo += "\nDevice type: " + GameModel.deviceType.ToString();
        additionalRequestInfo += "\nSupport code: " + Singleton<AccountModel>.instance.supportCode;

        // Configures the creation of a request. 
        // Use this to configure the request, for example to specify tags, a subject and additional information..
        ZDKRequestCreationConfig requestCreation = new ZDKRequestCreationConfig();

        // Comma separated tags
        if(tags != null)
        {
            // Spaces are removed before splitting, so "bug, ios" becomes "bug" and "ios". Spaces
            // inside a tag are removed too.
            tags = tags.Replace(" ", string.Empty);
            requestCreation.Tags = tags.Split(',');
        }

        requestCreation.AdditionalRequestInfo = additionalRequestInfo;
        // Only a null subject gets the default; an empty string is kept.
        requestCreation.RequestSubject = (subject == null ? "App ticket" : subject);

        ZDKRequests.ShowRequestCreation(requestCreation);
    }
}
