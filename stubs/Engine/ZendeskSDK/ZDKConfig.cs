// Stand-in for the Zendesk SDK's ZDKConfig (namespace ZendeskSDK): no support service is here, so the set-up calls are
// only written to the log (ZDKRequests.Record).
namespace ZendeskSDK
{
    public class ZDKConfig
    {
        static ZDKConfig instance;

        static ZDKConfig()
        {
            UnityEngine.Engine.Resetting += () => instance = null;
        }

        ZDKConfig() { }

        public static ZDKConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ZDKConfig();
                }
                return instance;
            }
        }

        public void InitializeWithAppId(string appId, string zendeskUrl, string clientId)
        {
            ZDKRequests.Record("InitializeWithAppId " + appId + " " + zendeskUrl + " " + clientId);
        }

        public void AuthenticateAnonymousIdentity(string name, string email, string externalId)
        {
            ZDKRequests.Record("AuthenticateAnonymousIdentity " + name + " " + email + " " + externalId);
        }
    }
}
