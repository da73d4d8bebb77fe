// Stand-in for the GameAnalytics SDK's GA_Resource (namespace GameAnalyticsSDK): only the flow type enum the game names.
namespace GameAnalyticsSDK
{
    public class GA_Resource
    {
        public enum GAResourceFlowType
        {
            GAResourceFlowTypeSink
        }
    }
}
