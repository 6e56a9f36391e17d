/*
 * Keeps an AdMob interstitial, and on request an AdMob banner, loaded. These are exposed through
 * static methods that reach the instance set in Start, which survives scene loads; Unity Ads
 * rewarded video is exposed the same way. Interstitials are reloaded after each close and whenever
 * a show is requested while none is loaded. A loaded interstitial is shown only on every fourth
 * request.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;

namespace ALNERO.Other
{
    public class AdsProvider : MonoBehaviour
    {
        private static AdsProvider _instance;
        
        private InterstitialAd _interstitial;
        private BannerView _banner;
        
        /// <summary>
        /// Starts at 1, so the fourth request made while an ad is loaded is the first one shown
        /// (counter 4), then the eighth, and so on. Requests made while nothing is loaded do not
        /// advance it.
        /// </summary>
        private int _interCounter = 1;

        [SerializeField] private string _admobAppID;
        [SerializeField] private string _admobInterID;
        [SerializeField] private string _admobBannerID;
        
        private void Start()
        {
            _instance = this;
            
            MobileAds.Initialize(_admobAppID);

            PreloadInter();

            DontDestroyOnLoad(gameObject);
        }

        private void PreloadInter()
        {
            // The ad before, closed or never loaded, is released before a new one replaces it.
            if (_interstitial != null)
            {
                _interstitial.OnAdClosed -= _interstitial_OnAdClosed;
                _interstitial.Destroy();
            }

            _interstitial = new InterstitialAd(_admobInterID);            
            var request = new AdRequest.Builder().Build();
            _interstitial.LoadAd(request);

            _interstitial.OnAdClosed += _interstitial_OnAdClosed;          
        }

        public static void ShowBanner()
        {
            // A banner shown before is replaced, not left behind.
            if (_instance._banner != null)
                _instance._banner.Destroy();
            _instance._banner = new BannerView(_instance._admobBannerID, AdSize.Banner, AdPosition.Bottom);
            _instance._banner.LoadAd(new AdRequest.Builder().Build());
        }
        
        public static bool IsInterLoaded()
        {
            // Like every static method here, this needs Start to have run, because it goes through
            // _instance.
            return _instance._interstitial.IsLoaded();
        }
        
        /// <summary>
        /// onComplete, when given, learns whether an interstitial was shown.
        /// </summary>
        public static void ShowInter(Action<bool> onComplete = null)
        {
            bool shown = false;
            if (_instance._interstitial.IsLoaded())
            {
                if (_instance._interCounter % 4 == 0)
                {
                    _instance._interstitial.Show();
                    shown = true;
                }
                
                _instance._interCounter++;
            }
            else
            {
                // A request with nothing loaded only starts a fresh load, and onComplete still
                // gets false.
                _instance.PreloadInter();
            }

            if (onComplete != null)
                onComplete(shown);
        }

        private static void _interstitial_OnAdClosed(object sender, EventArgs e)
        {
            // The closed ad's handler is removed first; PreloadInter then destroys the closed ad
            // and subscribes the new one.
            _instance._interstitial.OnAdClosed -= _interstitial_OnAdClosed;
            _instance.PreloadInter();
        }
        
        public static bool IsVideoLoaded()
        {
            return Advertisement.IsReady();
        }
        
        public static void ShowVideo(Action<ShowResult> onComplete)
        {
            var options = new ShowOptions();
            options.resultCallback = onComplete;
            // Shows the Unity Ads placement named rewardedVideo, and the result reaches onComplete
            // through ShowOptions.resultCallback.
            Advertisement.Show("rewardedVideo", options);
        }
    }
}
