// Stand-in for the Zendesk SDK's ZDKRequests (namespace ZendeskSDK): no support service is here, so no screen opens;
// each call is only recorded, as one line in Calls and in the log.
using System.Collections.Generic;

namespace ZendeskSDK
{
    public static class ZDKRequests
    {
        /// <summary>Each Zendesk call asked for, in order; cleared by UnityEngine.Engine.Reset().</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>Keeps the call and writes it to the log.</summary>
        internal static void Record(string call)
        {
            Calls.Add(call);
            UnityEngine.Debug.Log("Zendesk: " + call);
        }

        static ZDKRequests()
        {
            UnityEngine.Engine.Resetting += () => Calls.Clear();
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
