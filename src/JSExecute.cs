using UnityEngine;
using UnityEngine.Events;

public class JSExecute : MonoBehaviour
{
    // this can be any JavaScript code
    // In this simple example it just prints out 'pong!' in a native Alert
    public string javaScriptCode = "alert('pong!')";

    void Start()
    {
        // We use this to catch messages from our Javascript code
        // If our Javascript sends 'ping' , then Javascript code is sent
        InAppBrowserBridge bridge = FindObjectOfType<InAppBrowserBridge>();
        // FindObjectOfType returns null when no bridge is in the scene, and this line then throws.
        bridge.onJSCallback.AddListener(OnMessageFromJS);
   }

    void OnMessageFromJS(string jsMessage)
    {
        // Only an exact, case-sensitive "ping" triggers the script. Other messages are ignored.
        if(jsMessage.Equals("ping"))
        {
            Debug.Log("Ping message received!");
            InAppBrowser.ExecuteJS(javaScriptCode);
        }
    }
}
