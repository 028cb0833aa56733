// Stand-in for the Tapdaq ads SDK: every load succeeds on the next frame; shows print "[ad] ..." and close at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tapdaq
{
    public enum TDBannerPosition { TOP }

    public class TDAdEvent
    {
        public string adType;
        public string tag;

        public TDAdEvent(string adType, string tag)
        {
            this.adType = adType;
            this.tag = tag;
        }

        public bool IsRewardedVideoEvent() => adType == AdManager.RewardAd;
        public bool IsInterstitialEvent() => adType == AdManager.Interstitial;
    }

    public class TDVideoReward
    {
        public bool RewardValid;
        public int RewardAmount;
        public string RewardName;
    }

    public static class TDCallbacks
    {
        public static event Action TapdaqConfigLoaded;
        public static event Action<TDAdEvent> AdAvailable;
        /// <summary>
        /// Never raised in this stub, because every load succeeds; the real SDK raises it when an
        /// ad fails to load.
        /// </summary>
        public static event Action<TDAdEvent> AdNotAvailable;
        public static event Action<TDVideoReward> RewardVideoValidated;
        public static event Action<TDAdEvent> AdClosed;

        internal static void RaiseConfigLoaded() => TapdaqConfigLoaded?.Invoke();
        internal static void RaiseAdAvailable(TDAdEvent e) => AdAvailable?.Invoke(e);
        internal static void RaiseRewardValidated(TDVideoReward r) => RewardVideoValidated?.Invoke(r);
        internal static void RaiseAdClosed(TDAdEvent e) => AdClosed?.Invoke(e);

        internal static void Reset()
        {
            TapdaqConfigLoaded = null;
            AdAvailable = null;
            AdNotAvailable = null;
            RewardVideoValidated = null;
            AdClosed = null;
        }
    }

    public static class AdManager
    {
        internal const string RewardAd = "REWARD_AD", Interstitial = "INTERSTITIAL", MoreApps = "MORE_APPS";
        static readonly HashSet<string> ready = new HashSet<string>();

        public static void Init()
        {
            Engine.Print("[ad] init");
            TDCallbacks.RaiseConfigLoaded();
        }

        public static void LoadRewardedVideo(string tag) => Load(RewardAd, tag);
        public static void LoadInterstitial(string tag) => Load(Interstitial, tag);
        public static void LoadMoreApps() => Load(MoreApps, null);
        public static bool IsRewardedVideoReady(string tag) => ready.Contains(RewardAd + ":" + tag);
        public static bool IsInterstitialReady(string tag) => ready.Contains(Interstitial + ":" + tag);
        public static bool IsMoreAppsReady() => ready.Contains(MoreApps + ":");

        public static void ShowRewardVideo(string tag)
        {
            if (Show(RewardAd, tag, "rewarded video " + tag))
            {
                TDCallbacks.RaiseRewardValidated(new TDVideoReward { RewardValid = true, RewardAmount = 1, RewardName = "continue" });
                TDCallbacks.RaiseAdClosed(new TDAdEvent(RewardAd, tag));
            }
        }

        public static void ShowInterstitial(string tag)
        {
            if (Show(Interstitial, tag, "interstitial " + tag))
            {
                TDCallbacks.RaiseAdClosed(new TDAdEvent(Interstitial, tag));
            }
        }

        public static void ShowMoreApps()
        {
            if (Show(MoreApps, null, "more apps"))
            {
                TDCallbacks.RaiseAdClosed(new TDAdEvent(MoreApps, null));
            }
        }

        public static void ShowBanner(TDBannerPosition position) => Engine.Print("[ad] banner " + position);
        public static void HideBanner() => Engine.Print("[ad] banner hidden");

        public static void OnApplicationPause(bool paused)
        {
        }

        static void Load(string adType, string tag)
        {
            Engine.Print("[ad] load " + adType + (tag == null ? "" : " " + tag));
            Engine.Later(() =>
            {
                ready.Add(adType + ":" + tag);
                TDCallbacks.RaiseAdAvailable(new TDAdEvent(adType, tag));
            });
        }

        static bool Show(string adType, string tag, string what)
        {
            bool wasReady = ready.Remove(adType + ":" + tag);
            Engine.Print("[ad] " + what + (wasReady ? "" : " not ready"));
            return wasReady;
        }

        internal static void Reset()
        {
            ready.Clear();
            TDCallbacks.Reset();
        }
    }
}
