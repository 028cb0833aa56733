using UnityEngine;

public class BrowserOpener : MonoBehaviour
{
	public string pageToOpen = "http://www.google.com";

	public void OnButtonClicked()
	{
		//	DisplayOptions controls some UI features in the broswer e.g. whether to show the web page's title or URL
		InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
		// The fixed title below is shown instead of the page URL.
		options.displayURLAsPageTitle = false;
		options.pageTitle = "InAppBrowser example";

		InAppBrowser.OpenURL(pageToOpen, options);
	}

	public void OnClearCacheClicked()
	{
		InAppBrowser.ClearCache();
	}
}
