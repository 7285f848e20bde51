/*
 * ShopHelper builds the fixed list of four paid coin packs and formats ink amounts, and ShopItem
 * binds one ShopItemInfo to a row of UI. SetShopListInfo writes the amount text, shows the button
 * for the item's type and routes its click to the callback set by RegisterClickListener, which
 * receives the item's info. A negative Ink marks unlimited ink, which is shown as Unlimited.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Shop {
    public class ShopHelper {

        /// <summary>
        /// Replaced by a fresh list on every call to GetShopInfos.
        /// </summary>
        static List<ShopItemInfo> shopItems;

        public static List<ShopItemInfo> GetShopInfos() {

            shopItems = new List<ShopItemInfo>();

            ShopItemInfo shopItemInfo;

            shopItemInfo = new ShopItemInfo();
            shopItemInfo.Type = ShopItemType.Price;
            // Each pack pairs a SkuInfo string with a dollar price and an ink amount. The amounts
            // 1800, 10000, 22000 and 48000 line up with the thresholds in SetCoinsImage.
            shopItemInfo.Price = 0.99f;
            shopItemInfo.SkuInfo = "coin_pack_1";
            shopItemInfo.Ink = 1800;
            shopItems.Add(shopItemInfo);

            shopItemInfo = new ShopItemInfo();
            shopItemInfo.Type = ShopItemType.Price;
            shopItemInfo.Price = 4.99f;
            shopItemInfo.Ink = 10000;
            shopItemInfo.SkuInfo = "coin_pack_5";
            shopItems.Add(shopItemInfo);

            shopItemInfo = new ShopItemInfo();
            shopItemInfo.Type = ShopItemType.Price;
            shopItemInfo.Price = 9.99f;
            shopItemInfo.Ink = 22000;
            shopItemInfo.SkuInfo = "coin_pack_10";
            shopItems.Add(shopItemInfo);

            shopItemInfo = new ShopItemInfo();
            shopItemInfo.Type = ShopItemType.Price;
            shopItemInfo.Price = 19.99f;
            shopItemInfo.Ink = 48000;
            shopItemInfo.SkuInfo = "coin_pack_20";
            shopItems.Add(shopItemInfo);

            return shopItems;
        }

        public static string FormatInk(bool isInfiniteInk, int ink) {
            if (isInfiniteInk) {
                return "Unlimited";
            } else {
                // Other amounts print as a plain integer with no separators, so 22000 shows as
                // 22000.
                return string.Format("{0}", ink);
            }
        }
    }
}

public class ShopItem : MonoBehaviour
{
    [SerializeField]
    public Text inkText;
    [SerializeField]
    public Text priceText;
    [SerializeField]
    public Text supplyVideoText;
    [SerializeField]
    public Image supplyVideoIcon;
    [SerializeField]
    public Image coinsImage;
    [SerializeField]
    public Button freeButton, videoButton, priceButton;

    Action<ShopItemInfo> clickCallback;

    public ShopItemInfo info;

    public void SetShopListInfo(ShopItemInfo shopItemInfo)
    {
        info = shopItemInfo;

        // Unlimited ink gets no plus sign; any other amount is shown as +amount, whatever the item
        // type.
        if(shopItemInfo.IsInfiniteInk) {
            inkText.text = string.Format("{0}", Shop.ShopHelper.FormatInk(shopItemInfo.IsInfiniteInk, shopItemInfo.Ink));
        } else {
            if(shopItemInfo.Type == ShopItemType.Video_Supply) {
                inkText.text = string.Format("+{0}", Shop.ShopHelper.FormatInk(shopItemInfo.IsInfiniteInk, shopItemInfo.Ink));
            } else {
                inkText.text = string.Format("+{0}", Shop.ShopHelper.FormatInk(shopItemInfo.IsInfiniteInk, shopItemInfo.Ink));
            }
        }

        if (shopItemInfo.Type == ShopItemType.Video)
        {
            freeButton.gameObject.SetActive(false);
            videoButton.gameObject.SetActive(true);
            // Ad readiness is checked once, when the row is filled.
            videoButton.interactable = AppHintRewardAd.GetInk.IsLoadedWhenShow();
            priceButton.gameObject.SetActive(false);
            // AddListener accumulates, so each call to SetShopListInfo adds one more
            // OnButtonClicked per tap.
            videoButton.onClick.AddListener(OnButtonClicked);
        } else if(shopItemInfo.Type == ShopItemType.Price){
            freeButton.gameObject.SetActive(false);
            videoButton.gameObject.SetActive(false);
            priceButton.interactable = true;
            priceButton.onClick.AddListener(OnButtonClicked);
            // F2 keeps two decimals, so 0.99 shows as $0.99 and 19.99 as $19.99.
            priceText.text = string.Format("${0:F2}", shopItemInfo.Price);

            SetCoinsImage(shopItemInfo.Ink);
        } else if(shopItemInfo.Type == ShopItemType.Video_Supply) {
            freeButton.gameObject.SetActive(true);
            videoButton.gameObject.SetActive(false);
            priceButton.gameObject.SetActive(false);
            freeButton.interactable = AppHintRewardAd.SupplyInk.IsLoadedWhenShow();
            freeButton.onClick.AddListener(OnButtonClicked);
        }
    }

    public void RegisterClickListener(Action<ShopItemInfo> callback)
    {
        // Replaces any earlier callback, since only one is held.
        clickCallback = callback;
    }

    public void OnButtonClicked()
    {
        if (clickCallback != null)
        {
            // ShopItemInfo is a struct, so the callback receives a copy of info.
            clickCallback(info);
        }
    }

    public void Dispose()
    {
        // Clears only the callback; the button listeners stay attached but then do nothing.
        clickCallback = null;
    }

    /// <summary>
    /// Picks the coin image by amount: up to 1800 loads Images/ic_coins_p1, up to 10000 p2, up to
    /// 22000 p3 and up to 48000 p4, so 10000 loads Images/ic_coins_p2. Larger amounts keep the bare
    /// prefix as the path.
    /// </summary>
    void SetCoinsImage(float amount) {
        string resPath = "Images/ic_coins_p";
        if(amount <= 1800) {
            resPath = string.Format(resPath + "{0}", 1);
        } else if(amount <= 10000) {
            resPath = string.Format(resPath + "{0}", 2);
        } else if(amount <= 22000) {
            resPath = string.Format(resPath + "{0}", 3);
        } else if(amount <= 48000) {
            resPath = string.Format(resPath + "{0}", 4);
        }
        coinsImage.sprite = Resources.Load<Sprite>(resPath);
    }

}

public struct ShopItemInfo
{
    public ShopItemType Type { get; set; }
    public float Price { get; set; }
    public string SkuInfo { get; set; }
    public int Ink { get; set; }
    public bool ButtonEnable { get; set; }

    public bool IsInfiniteInk {
        get {
            // Zero counts as a normal amount; only negative values mean unlimited.
            return Ink < 0;
        }
    }
}
