/*
 * Loads a Google Mobile Ads interstitial when the object wakes and shows it 1.4 seconds after
 * death. If the load event has not arrived by then, it shows a Unity Ads advertisement. Leaving
 * the app through the ad is logged as an analytics event.
 */
using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class Player_PlayAdOnDeath : MonoBehaviour, IDamageable
{
    private InterstitialAd interstitial;
    private ShowOptions showOptions;
    private bool adLoaded;

    [SerializeField]
    private bool testMode = true;

    private void Awake()
    {
        // Must run before LoadAd: it creates the interstitial and hooks the handler that sets
        // adLoaded.
        RequestInterstitial();
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    public void RequestInterstitial()
    {
        string adId = string.Empty;
        // testMode chooses which unit ID is used; it defaults to true.
        if (!testMode)
            adId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
        else
            adId = "ca-app-pub-3940256099942544/1033173712";

        interstitial = new InterstitialAd(adId);
        interstitial.OnAdLoaded += HandleOnAdLoaded;
        interstitial.OnAdClosed += HandleOnAdClosed;

        interstitial.OnAdLeavingApplication += HandleOnAdLeftApplication;
    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received");
        adLoaded = true;
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        interstitial.Destroy();
    }

    public void HandleOnAdLeftApplication(object sender, EventArgs args)
    {
        Analytics.CustomEvent("LeaveOnAd");
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
    }

    public void OnDeath()
    {
        StartCoroutine(DisplayAdCoroutine());
    }

    private IEnumerator DisplayAdCoroutine()
    {
        yield return new WaitForSeconds(1.4f);

        if (adLoaded)
            interstitial.Show();
        else
            Advertisement.Show(showOptions);
    }

    public void OnDestroy()
    {
        interstitial.Destroy();
    }
}
