using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Ad lifecycle events. After an open, closing comes before closed, as the comments below
    /// describe.
    /// </summary>
    internal interface IAdListener
    {
        // Called when an ad is successfully loaded.
        void FireAdLoaded();

        // Called when an ad request failed.
        void FireAdFailedToLoad(string message);

        // Called when an ad is clicked.
        void FireAdOpened();

        // Called when an ad action is about to return the user to the
        // app.
        void FireAdClosing();

        // Called when an ad action has concluded and the user has
        // returned to the app.
        void FireAdClosed();

        // Called when an ad action causes the user to leave the
        // application.
        void FireAdLeftApplication();
    }
}
