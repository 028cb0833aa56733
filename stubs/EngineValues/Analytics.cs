// Stand-in for UnityEngine.Analytics: events are printed as "[analytics] ..." instead of being sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Engine.Print("[analytics] " + customEventName + Data(eventData));
            // Always Ok in this stub; Unity can also return other results, such as NotInitialized
            // or TooManyRequests, when an event is not sent.
            return AnalyticsResult.Ok;
        }

        // " {key=value, ...}", or nothing without data
        internal static string Data(IDictionary<string, object> eventData) => eventData == null ? ""
            : " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            Engine.Print(string.Format(CultureInfo.InvariantCulture, "[analytics] transaction {0} {1} {2}", productId, amount, currency));
            return AnalyticsResult.Ok;
        }
    }
}
