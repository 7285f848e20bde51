/*
 * Starts purchases through PlatformUtils and reports how they end. Each Pay method, and
 * GotoPayment, hands one purchase to the platform layer and then shows the loading dialog. The
 * private PaymentSuccess, PaymentFailure and PaymentCheating methods close that dialog again and
 * send an event that other screens listen for. A success carries the sku as its data, for example
 * SettingsController.OnPaySuccess. The VIP methods only send events, with no data.
 */
using static Reg;
using UnityEngine;
using DG.Tweening;
using LitJson;

namespace Controllers
{
    public class PaymentController : MonoSingleton<PaymentController>
    {
        public const string SKU_WEEKLY_CARD = "week_card";

        // Products whose names are the skus the billing answers with.
        public enum PayProductList { week_card, no_ads, remove_ads_discount }

        /// <summary>
        /// Set in GotoPayment to the item the purchase was started for, and kept after the call
        /// returns.
        /// </summary>
        private ShopItemInfo curShopItemInfo;

        public void GotoPayment(ShopItemInfo shopItemInfo, string source = null)
        {
            curShopItemInfo = shopItemInfo;

            // The purchase is started before the loading dialog appears, so the dialog covers the
            // wait for the billing answer.
            PlatformUtils.BuyInk(curShopItemInfo.SkuInfo);

            LoadingDialog.StartLoading();
        }

        public void PayRemoveAds()
        {
            PlatformUtils.PayRemoveAds();

            LoadingDialog.StartLoading();
        }

        public void PaySuperiorBundle()
        {
            PlatformUtils.PaySuperiorBundle();

            LoadingDialog.StartLoading();
        }

        public void PayNoAds()
        {
            PlatformUtils.PayNoAds();

            LoadingDialog.StartLoading();
        }

        public void PayShopSuperiorBundle()
        {
            PlatformUtils.PayShopSuperiorBundle();

            LoadingDialog.StartLoading();
        }

        public void PaySubscription()
        {
            PlatformUtils.PaySubscription();

            LoadingDialog.StartLoading();
        }

        public void RestorePurchases()
        {
        }

        /// <summary>
        /// Closes the loading dialog first, then sends "payment_successed" with the sku as event
        /// data, so listeners can tell purchases apart.
        /// </summary>
        private void PaymentSuccess(string sku)
        {
            LoadingDialog.EndLoading();
            EventDispatcher.DispatchEventWith("payment_successed", sku);
        }

        private void PaymentFailure(string msg)
        {
            // Failure and cheating both log their message and then send the same "payment_failed"
            // event with no data, so listeners cannot tell the two cases apart.
            AndroidAdBridge.Instance.logMsg("PaymentFailure msg:" + msg);
            LoadingDialog.EndLoading();
            EventDispatcher.DispatchEvent("payment_failed");
        }

        private void PaymentCheating(string msg)
        {
            AndroidAdBridge.Instance.logMsg("PaymentCheating msg:" + msg);
            LoadingDialog.EndLoading();
            EventDispatcher.DispatchEvent("payment_failed");
        }

        public void PaymentRevoke(string sku)
        {
        }

        /// <summary>
        /// Returns "shop_superior_bundle" for a purchase from the shop and "superior_bundle"
        /// otherwise.
        /// </summary>
        public string GetSuperiouBundleSku(bool isFromShop)
        {
            return isFromShop ? "shop_superior_bundle" : "superior_bundle";
        }

        private void VIPLogin()
        {
            EventDispatcher.DispatchEvent("vip_login");
        }

        private void VIPSubscribeSuccess()
        {
            EventDispatcher.DispatchEvent("vip_subscribe_success");
        }
    }
}
