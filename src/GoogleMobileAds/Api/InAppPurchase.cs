/*
 * A handler checks SKUs, receives finished purchase results and supplies an Android public key; a
 * result exposes its product ID.
 */
using System;

namespace GoogleMobileAds.Api
{
    public interface IInAppPurchaseHandler
    {
        void OnInAppPurchaseFinished(IInAppPurchaseResult result);
        Boolean IsValidPurchase(String sku);

        String AndroidPublicKey { get; }
    }

    public interface IInAppPurchaseResult
    {
        void FinishPurchase();
        String ProductId { get; }
    }
}
