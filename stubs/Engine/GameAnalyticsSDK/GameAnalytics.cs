// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): no analytics service is here, so each event is only
// written to the log, and nothing is sent.

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        static void Record(string call)
        {
            UnityEngine.Debug.Log("GameAnalytics: " + call);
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
