// Stand-in for the Google Mobile Ads (AdMob) plug-in: an interstitial is loaded once LoadAd is
// called; Show prints it, unloads it and raises OnAdClosed at once, as a viewer closing it;
// Destroy unloads it. A banner shows (is recorded) once its request is loaded, until it is
// destroyed. Host state resets on Host.WorldReset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        static readonly List<string> shown = new List<string>();
        static readonly List<string> banners = new List<string>();

        static MobileAds()
        {
            Host.WorldReset += () => { HostAppId = null; shown.Clear(); banners.Clear(); };
        }

        public static string HostAppId { get; private set; }
        public static IReadOnlyList<string> HostShownInterstitials => shown;
        public static IReadOnlyList<string> HostBanners => banners;

        public static void Initialize(string appId)
        {
            HostAppId = appId;
            Debug.Log("[MobileAds] initialized for app " + appId);
        }

        internal static void Shown(string adUnitId) => shown.Add(adUnitId);
        internal static void Banner(string adUnitId) => banners.Add(adUnitId);
        internal static void BannerGone(string adUnitId) => banners.Remove(adUnitId);
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        readonly int width, height;

        AdSize(int width, int height) { this.width = width; this.height = height; }

        public override string ToString() => width + "x" + height;
    }

    public enum AdPosition { Bottom }

    public class BannerView
    {
        readonly string adUnitId, place;
        bool loaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            place = adSize + " at " + position;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            MobileAds.Banner(adUnitId);
            Debug.Log("[MobileAds] banner " + adUnitId + " " + place);
        }

        public void Destroy()
        {
            if (loaded) MobileAds.BannerGone(adUnitId);
            loaded = false;
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        /// <summary>
        /// LoadAd ignores the request and marks the ad loaded at once in this stub, so a load never
        /// fails; the real plug-in loads asynchronously and reports the outcome later through its
        /// loaded and failed-to-load events.
        /// </summary>
        public void LoadAd(AdRequest request) { loaded = true; }

        public bool IsLoaded() => loaded;

        public void Destroy() { loaded = false; }

        public void Show()
        {
            if (!loaded)
            {
                Debug.Log("[MobileAds] interstitial " + adUnitId + " is not loaded");
                return;
            }
            loaded = false;
            MobileAds.Shown(adUnitId);
            Debug.Log("[MobileAds] interstitial " + adUnitId + " shown");
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}
