/*
 * Tracks which ad types the ad service reports as available, and offers show, hide and load calls
 * for banner, rewarded-video, more-apps and interstitial placements. SDK callbacks are attached in
 * OnEnable and detached in OnDisable. Once the ad configuration has loaded, rewarded video,
 * interstitial and more-apps are requested up front. The show and readiness calls check the SDK
 * first and, when nothing is ready, request a load instead, so a later call can succeed. Each
 * closed rewarded video triggers a load under the same tag, which keeps one queued.
 */
using UnityEngine.UI;
using UnityEngine;

using Tapdaq;

public class AdsManager : SingletonPersistent<AdsManager> {
    public bool bannerAdIsAvailable;
    public bool rewardedVideoIsAvailable;
    public bool moreAppsAvailable;
    public bool interstitialAdIsAvailable;

    bool rewardedAdValidated = false;

    // Use this for initialization
    void Start () {
        // Init only starts the SDK; no ad is requested until OnTapdaqConfigLoaded fires.
        AdManager.Init();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnEnable()
    {
        // Each handler added here has a matching removal in OnDisable, so a disabled or destroyed
        // instance stops receiving SDK events.
        TDCallbacks.TapdaqConfigLoaded += OnTapdaqConfigLoaded;
        TDCallbacks.AdAvailable += OnAdAvailable;
        TDCallbacks.AdNotAvailable += AdNotAvailable;
        TDCallbacks.RewardVideoValidated += OnRewardVideoValidated;
        TDCallbacks.AdClosed += OnAdClosed;
    }

    void OnDisable()
    {
        TDCallbacks.TapdaqConfigLoaded -= OnTapdaqConfigLoaded;
        TDCallbacks.AdAvailable -= OnAdAvailable;
        TDCallbacks.AdNotAvailable -= AdNotAvailable;
        TDCallbacks.RewardVideoValidated -= OnRewardVideoValidated;
        TDCallbacks.AdClosed -= OnAdClosed;
    }

    void OnTapdaqConfigLoaded()
    {
        Debug.Log("TapDaq: requesting ads");
        AdManager.LoadRewardedVideo("rewarded-video");
        AdManager.LoadInterstitial("interstitial");
        AdManager.LoadMoreApps();
    }

    void OnAdAvailable(TDAdEvent e) {
        Debug.Log("TapDaq: ad available " + e.adType);
        // The flags are matched against fixed type strings; any other adType changes no flag.
        if (e.adType == "BANNER")
        {
            bannerAdIsAvailable = true;
        }

       if (e.adType == "REWARD_AD")
        {
            rewardedVideoIsAvailable = true;
        }
        
       if(e.adType == "MORE_APPS")
        {
            moreAppsAvailable = true;
        }

       if(e.adType == "INTERSTITIAL")
        {
            interstitialAdIsAvailable = true;
        }
    }

    /// <summary>
    /// Mirror of OnAdAvailable: the same type strings clear the matching flag.
    /// </summary>
    void AdNotAvailable(TDAdEvent e)
    {
        Debug.Log("TapDaq: ad available " + e.adType);
        if (e.adType == "BANNER")
        {
            bannerAdIsAvailable = false;
        }

        if (e.adType == "REWARD_AD")
        {
            rewardedVideoIsAvailable = false;
        }

        if (e.adType == "MORE_APPS")
        {
            moreAppsAvailable = false;
        }
        if (e.adType == "INTERSTITIAL")
        {
            interstitialAdIsAvailable = false;
        }
    }

    public void ShowBannerAd()
    {
        Debug.Log("TapDaq: show banner ad");
        AdManager.ShowBanner(TDBannerPosition.TOP);
    }

    public void HideBannerAd()
    {
        AdManager.HideBanner();
    }

    public void ShowRewardedVideo()
    {
        rewardedAdValidated = false;
        // When no video is ready, nothing is shown and only a load is requested, so the caller
        // must try again later.
        if(AdManager.IsRewardedVideoReady("rewarded-video"))
        {
                Debug.Log("TapDaq: show video ad");
                AdManager.ShowRewardVideo("rewarded-video");  
        }
        else
        {
            AdManager.LoadRewardedVideo("rewarded-video");
        }
    }

    public void ShowMoreGames()
    {
        // Same pattern as ShowRewardedVideo: show if ready, otherwise request a load and show
        // nothing.
        if(AdManager.IsMoreAppsReady())
        {
            AdManager.ShowMoreApps();
        }
        else
        {
            AdManager.LoadMoreApps();
        }        
    }

    void OnRewardVideoValidated(TDVideoReward videoReward)
    {
        Debug.Log("TapDaq: I got "+videoReward.RewardAmount+ " of "+videoReward.RewardName);
    }

    void OnAdClosed(TDAdEvent e)
    {
        if (e.IsRewardedVideoEvent())
        {
            // Reloads under the closed ad's own tag, so the next rewarded video is queued straight
            // after each one ends.
            AdManager.LoadRewardedVideo(e.tag);
        }
    }

    /// <summary>
    /// Polling this has a side effect: each false result also requests an interstitial load.
    /// </summary>
    public bool isInterstitialReady()
    {
        if (AdManager.IsInterstitialReady("interstitial"))
        {
            return true;
        }
        else
        {
            AdManager.LoadInterstitial("interstitial");
            return false;
        }
    }

    public bool isRewardedVideoReady()
    {
        // Unlike isInterstitialReady, a false result here requests no load.
        return AdManager.IsRewardedVideoReady("rewarded-video");
    }
}
