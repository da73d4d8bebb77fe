// Stand-in for the Zendesk SDK's ZDKRequests (namespace ZendeskSDK): no support service is here, so no screen opens;
// each call is only recorded, as one line in Calls.
using System.Collections.Generic;

namespace ZendeskSDK
{
    public static class ZDKRequests
    {
        /// <summary>Each Zendesk call asked for, in order; cleared by UnityEngine.Engine.Reset().</summary>
        public static readonly List<string> Calls = new List<string>();

        static ZDKRequests()
        {
            UnityEngine.Engine.Resetting += () => Calls.Clear();
        }

        public static void ShowRequestList()
        {
            Calls.Add("ShowRequestList");
        }

        public static void ShowRequestCreation(ZDKRequestCreationConfig config)
        {
            string tags = config.Tags == null ? string.Empty : string.Join(",", config.Tags);
            Calls.Add("ShowRequestCreation subject=" + config.RequestSubject + " tags=" + tags + " info=" + config.AdditionalRequestInfo);
        }
    }
}
