// Stand-in for the in-app browser plugin: opening pages, clearing the cache and running scripts print
// "[browser] ..."; messages from the page reach the game through InAppBrowserBridge.onJSCallback.
using System;
using UnityEngine;
using UnityEngine.Events;

public static class InAppBrowser
{
    public class DisplayOptions
    {
        public bool displayURLAsPageTitle = true;
        public string pageTitle;
    }

    public static void OpenURL(string url) => OpenURL(url, new DisplayOptions());

    public static void OpenURL(string url, DisplayOptions options)
    {
        Engine.Print("[browser] open " + url + " title=" + (options.displayURLAsPageTitle ? url : options.pageTitle));
    }

    public static void ClearCache() => Engine.Print("[browser] cache cleared");

    public static void ExecuteJS(string code) => Engine.Print("[browser] js " + code);
}

public class InAppBrowserBridge : MonoBehaviour
{
    [Serializable]
    public class BridgeEvent : UnityEvent<string>
    {
    }

    public BridgeEvent onJSCallback = new BridgeEvent();
}
