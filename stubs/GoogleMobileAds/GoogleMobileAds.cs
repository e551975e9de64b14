// Stand-in for Google Mobile Ads (GoogleMobileAds.Api, before v6): an ad service that never loads an ad.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    /// <summary>Never raises OnAdLoaded, and Show shows nothing.</summary>
    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { }
        public void Show() => Host.Print("[ads] AdMob: no ad loaded");
        public void Destroy() { }
    }
}
