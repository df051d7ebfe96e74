/*
 * Internal callbacks that relay a finished purchase result and ask whether a SKU is valid.
 */
using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    internal interface IInAppPurchaseListener
    {
        void FireOnInAppPurchaseFinished(IInAppPurchaseResult result);
        Boolean FireIsValidPurchase(String sku);
    }
}
