using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Using the standalone version of Google's mobile ads SDK, exposes methods
    // to request an interstitial ad, show it, or release the resources the
    // interstitial ad is using.
    internal interface IGoogleMobileAdsInterstitialClient
    {
        /// <summary>
        /// Creates the interstitial for one ad unit, ahead of LoadAd.
        /// </summary>
        void CreateInterstitialAd(string adUnitId);

        // Requests to load an interstitial.
        void LoadAd(AdRequest request);

        // Returns true if this instance has an interstitial ad that has loaded
        // successfully.
        bool IsLoaded();

        // Shows the loaded interstitial.
        void ShowInterstitial();

        void DestroyInterstitial();

        /// <summary>
        /// Links purchase callbacks and the Android public key to this interstitial.
        /// </summary>
        void SetInAppPurchaseParams(IInAppPurchaseListener listener, String androidPublicKey);
    }
}
