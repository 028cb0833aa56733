// Stand-in for the GameAnalytics SDK: prints "[analytics] gameanalytics ..." for the events it would send.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName) => Engine.Print("[analytics] gameanalytics design " + eventName);

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Engine.Print("[analytics] gameanalytics business " + itemId + " " + amount + " " + currency);
        }
    }
}
