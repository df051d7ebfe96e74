using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Exposes methods to request a banner ad, show or hide the banner ad, and
    // release the resources the banner ad is using.
    internal interface IGoogleMobileAdsBannerClient
    {
        /// <summary>
        /// Creates the banner view for one ad unit at a fixed screen position, ahead of LoadAd.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        // Sends a request to load a banner ad.
        void LoadAd(AdRequest request);

        // Shows the banner ad.
        void ShowBannerView();

        // Hides the banner ad.
        void HideBannerView();

        /// <summary>
        /// Releases the banner view made by CreateBannerView.
        /// </summary>
        void DestroyBannerView();
    }
}
