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
            string data = eventData == null ? ""
                : " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
            Engine.Print("[analytics] " + customEventName + data);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            Engine.Print(string.Format(CultureInfo.InvariantCulture, "[analytics] transaction {0} {1} {2}", productId, amount, currency));
            return AnalyticsResult.Ok;
        }
    }
}
