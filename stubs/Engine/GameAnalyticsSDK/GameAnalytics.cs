// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): no analytics service is here, so each event is only
// recorded, as one line in Calls and in the log, and nothing is sent.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        /// <summary>Each event asked for, in order; cleared by UnityEngine.Engine.Reset().</summary>
        public static readonly List<string> Calls = new List<string>();

        static void Record(string call)
        {
            Calls.Add(call);
            UnityEngine.Debug.Log("GameAnalytics: " + call);
        }

        static GameAnalytics()
        {
            UnityEngine.Engine.Resetting += () => Calls.Clear();
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Record("NewBusinessEvent " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Record("NewBusinessEventGooglePlay " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType);
        }

        public static void NewDesignEvent(string eventName)
        {
            Record("NewDesignEvent " + eventName);
        }

        public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("NewResourceEvent " + flowType + " " + currency + " " + amount + " " + itemType + " " + itemId);
        }
    }
}
