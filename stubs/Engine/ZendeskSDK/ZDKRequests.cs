// Stand-in for the Zendesk SDK's ZDKRequests (namespace ZendeskSDK): no support service is here, so no screen opens;
// each call is only written to the log.

namespace ZendeskSDK
{
    public static class ZDKRequests
    {
        /// <summary>Writes the call to the log.</summary>
        internal static void Record(string call)
        {
            UnityEngine.Debug.Log("Zendesk: " + call);
        }

        public static void ShowRequestList()
        {
            Record("ShowRequestList");
        }

        public static void ShowRequestCreation(ZDKRequestCreationConfig config)
        {
            string tags = config.Tags == null ? string.Empty : string.Join(",", config.Tags);
            Record("ShowRequestCreation subject=" + config.RequestSubject + " tags=" + tags + " info=" + config.AdditionalRequestInfo);
        }
    }
}
