// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api), with only the members that the
// game calls. No network: a load fills at once (or, while MobileAds.Offline is set, fails at once),
// and showing an ad prints one line naming it and the extras of the request it was loaded with, then
// raises the ad's events.
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable CS0067 // leaving the application never happens here

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }

        /// <summary>Stand-in only: while set, as with no network, every load fails.</summary>
        public static bool Offline { get; set; }
    }

    public class AdRequest
    {
        Dictionary<string, string> extras;

        public class Builder
        {
            Dictionary<string, string> extras = new Dictionary<string, string>();

            public Builder AddExtra(string key, string value)
            {
                extras[key] = value;
                return this;
            }

            public AdRequest Build() => new AdRequest { extras = new Dictionary<string, string>(extras) };
        }

        public override string ToString() =>
            extras.Count == 0 ? "no extras" : "extras " + string.Join(", ", extras.Select(e => e.Key + "=" + e.Value));
    }

    public class Reward : EventArgs { }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class InterstitialAd
    {
        string adUnitId;
        AdRequest loaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            loaded = MobileAds.Offline ? null : request;
            if (MobileAds.Offline) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
        }

        public bool IsLoaded() => loaded != null;

        /// <summary>Shows and closes at once.</summary>
        public void Show()
        {
            Console.WriteLine("ad: interstitial " + adUnitId + ", " + loaded);
            loaded = null;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        AdRequest loaded;
        string adUnitId;

        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = MobileAds.Offline ? null : request;
            this.adUnitId = adUnitId;
            if (MobileAds.Offline) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
        }

        public bool IsLoaded() => loaded != null;

        /// <summary>Watched to the end: rewards, then closes.</summary>
        public void Show()
        {
            Console.WriteLine("ad: rewarded video " + adUnitId + ", " + loaded);
            loaded = null;
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
