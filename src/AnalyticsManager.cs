/*
 * Forwards app events to three analytics services: Tenjin, GameAnalytics and Unity Analytics.
 * Tenjin connects at start and again each time the app resumes from the background. A purchase is
 * reported to all three services. A named event is looked up in GlobalValue.AL to get a separate
 * name for each service.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class AnalyticsManager : SingletonPersistent<AnalyticsManager> {

	// Use this for initialization
	void Start () {
        Tenjin.getInstance(GlobalValue.tenjinAPIKey).Connect();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    //App is resumed from background
    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus false means the app is resuming, so the session is reconnected.
        if (pauseStatus == false)
        {
            Tenjin.getInstance(GlobalValue.tenjinAPIKey).Connect();
        }
    }

    public void CompletedPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice)
    {
        Tenjin.getInstance(GlobalValue.tenjinAPIKey).Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, null, null, null);
        // GameAnalytics takes the total as an int in minor units: 2 items at 1.50 give 300, and
        // any fraction of a unit is cut off by the cast.
        GameAnalyticsSDK.GameAnalytics.NewBusinessEvent(CurrencyCode, (int)(UnitPrice * Quantity * 100), string.Empty, ProductId, string.Empty);
        Analytics.Transaction(ProductId, (decimal)(Quantity * UnitPrice), CurrencyCode);
    }

    public void LogEvent(string eventName, Dictionary<string, object> eventData = null)
    {
        // With event data, only Unity Analytics receives the event. The GameAnalytics design event
        // is sent only on the path without data.
        if (eventData != null)
        {
            Analytics.CustomEvent(GlobalValue.AL[eventName]["UA"], eventData);
        }
        else
        {
            Analytics.CustomEvent(GlobalValue.AL[eventName]["UA"]);
            GALogEvent(GlobalValue.AL[eventName]["GA"]);
        }
    }

    public void GALogEvent(string eventName)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName);
    }
}
