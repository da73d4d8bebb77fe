// Stand-in for the Zendesk SDK's ZDKRequestCreationConfig (namespace ZendeskSDK): what a new support ticket would hold.
namespace ZendeskSDK
{
    public class ZDKRequestCreationConfig
    {
        public string[] Tags { get; set; }

        public string AdditionalRequestInfo { get; set; }

        public string RequestSubject { get; set; }
    }
}
