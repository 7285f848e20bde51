/*
 * Shows the coin shop: a dialog that pops in, pauses the game, lists one ShopItem per entry from
 * ShopHelper, and keeps a supply group and an optional super-bundle group pinned to the scroll
 * position. Clicking an item maps its price to a purchase index for Evledex4Unity.Instance.Pay and
 * registers a callback that plays the coin animation. Payment, video-ad and close events arrive
 * through Reg.EventDispatcher listeners that Show adds and OnDestroy removes. Free coins come from
 * a rewarded video: the reward event sets isRewarded and the later close event grants 200 coins.
 * Close disposes the items and announces "shop_dialog_closed", while OnDestroy decides whether to
 * restore Time.timeScale.
 */
using System.Collections.Generic;
using UnityEngine;
using Shop;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;
using Utils;

public class ShopDialog : Dialog
{
    [SerializeField] protected RectTransform dialogContainer;

    [SerializeField] protected Transform scrollContent;

    [SerializeField] public ScrollRect scrollRect;

    [SerializeField] protected ShopItem shopItemPrefab;

    [SerializeField] protected Button closeButton;

    [SerializeField] protected Text supplyAmoutCommon;

    [SerializeField] protected Button supplyVideoButton;

    [SerializeField] protected Text supplyVideoText;

    [SerializeField] protected Image videoIconImage;

    [SerializeField] protected Image videoLoadingImage;

    [SerializeField] protected RectTransform supplyGroup;

    [SerializeField] protected Transform adCoin;

    [SerializeField] protected RectTransform superBundleGroup;

    [SerializeField] protected GridLayoutGroup gridLayoutGroup;

    /// <summary>
    /// Set by OnVideoReward and consumed by OnVideoClosed, so coins are granted once per watched
    /// video and only if the reward event came before the close event.
    /// </summary>
    private bool isRewarded = false;

    /// <summary>
    /// Read when matching a purchase to its ShopItem by SkuInfo, both in the payment callback and
    /// in OnPaySuccess.
    /// </summary>
    private ShopItemInfo mCurShopItemInfo;

    private Sequence tweener;

    private List<ShopItem> items = new List<ShopItem>();

    /// <summary>
    /// Set by ShowDialog before the dialog is opened; it is false only when the caller asked for
    /// the right-hand position.
    /// </summary>
    public static bool mIsPositionCenter = false;

    /// <summary>
    /// True only when Show found the game running (timeScale above 0.1), meaning this dialog did
    /// the pausing and must undo it.
    /// </summary>
    private bool resumeTimeOnClose = false;

    private float supplyContainerTopMargin;

    /// <summary>
    /// Cached once in Show and read by UpdateListHeaderPosition on every scroll change.
    /// </summary>
    private bool isShowSuperBundle;

    public ShopDialog()
    {
    }

    private void OnDestroy()
    {
        // Restores time when no other dialog is still showing, or when this dialog was the one
        // that paused a running game.
        if (!Dialog.HasDialogShowing() || this.resumeTimeOnClose)
            Time.timeScale = 1.0f;

        DestroyAnim();
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("getInkVideoRewarded", this.OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("getInkVideoLoaded", this.OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("getInkVideoClosed", this.OnVideoClosed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("payment_successed", this.OnPaySuccess);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("payment_failed", this.OnPayFailure);
    }

    private List<DG.Tweening.Sequence> addInkAnimList = new List<DG.Tweening.Sequence>();

    /// <summary>
    /// Kills each sequence in addInkAnimList, clears it and then sets the field to null.
    /// </summary>
    private void DestroyAnim()
    {
        if (addInkAnimList.Count > 0)
        {
            foreach (var tween in addInkAnimList)
            {
                tween.Kill();
            }
            addInkAnimList.Clear();
        }
        addInkAnimList = null;
    }


    public override void Show()
    {
        base.Show();


        // Requests a GetInk rewarded video if none is loaded yet; the "getInkVideoLoaded" event
        // later refreshes the supply info through OnVideoLoaded.
        if (!AppHintRewardAd.GetInk.IsLoaded())
        {
            AppHintRewardAd.GetInk.LoadAd();
        }

        this.dialogContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1450);

        this.isShowSuperBundle = UserStrategy.IsShowSuperBundleItem();

        if (this.isShowSuperBundle)
        {
            // Pushes the grid's first row down by the bundle's height plus a 40-unit gap, leaving
            // room for the super-bundle group that UpdateListHeaderPosition places at the top of
            // the content. For example, a 300-unit group adds 340 to the top padding.
            this.gridLayoutGroup.padding.top += (int)(40 + this.superBundleGroup.sizeDelta.y);
            this.superBundleGroup.gameObject.SetActive(true);
        }
        else
        {
            this.superBundleGroup.gameObject.SetActive(false);
        }

        this.LoadShopItems();

        // Close removes every listener from this button, so each Show adds exactly one.
        this.closeButton.onClick.AddListener(this.OnCloseClicked);
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("getInkVideoRewarded", this.OnVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("getInkVideoLoaded", this.OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("getInkVideoClosed", this.OnVideoClosed);
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("payment_successed", this.OnPaySuccess);
        Reg.EventDispatcher.AddEventListener<AppEvent>("payment_failed", this.OnPayFailure);

        this.dialogContainer.localScale = Vector3.forward;
        this.tweener = DOTween.Sequence();
        this.tweener.Append(this.dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        this.tweener.SetUpdate(true);

        // Any time scale above 0.1 counts as a running game; if another dialog already paused it,
        // resumeTimeOnClose stays false and this dialog leaves the pause to that dialog.
        if (Time.timeScale > 0.1f)
        {
            this.resumeTimeOnClose = true;
        }
        Time.timeScale = 0.0f; 




        this.UpdateSupplyInfo();

        // Places the supply and super-bundle groups for the initial scroll offset before any
        // scroll event arrives.
        CalculateVisibleRowRange();

        //实时事件 shop
        PlatformUtils.ReportRealTimeEvent("shop", "show", "");


        // Reports the shop view as a JSON payload with the player's display level and coin
        // balance.
        string firebaseEventName = "shop";
        JSONObject obj = new JSONObject();
        obj.Add("max_passed_level", GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel));
        obj.Add("coin_volume", GameRecord.CoinsVolume);
        FirebaseAnalyticsUtil.SendEvent(firebaseEventName, obj.ToString());
    }

    private void ClearShopItems()
    {
        foreach (Transform tab in this.scrollContent)
        {
            UnityEngine.Object.Destroy(tab.gameObject);
        }
    }
    // 这里加载shoptiem
    private void LoadShopItems()
    {
        Debug.Log("+++ShopDialog_LoadShopItems ");
        Evledex4Unity.Instance.NoCompleteHideIcon();
        // Creates one ShopItem per info under scrollContent, wires its click to OnCellClicked and
        // keeps it in items, which Close later disposes.
        foreach (ShopItemInfo info in ShopHelper.GetShopInfos())
        {
            ShopItem item = GameObject.Instantiate<ShopItem>(this.shopItemPrefab, this.scrollContent);
            item.SetShopListInfo(info);
            item.RegisterClickListener(this.OnCellClicked); //这里设置cell点击的开启支付流程
            this.items.Add(item);
        }

    }
    private void OnCellClicked(ShopItemInfo cellInfo)
    {
        //这里从cellInfo.price区分ItemType
        int ItemType  = -1;

        int mCurShopItemCash = 0;

        Debug.Log("+++ ShopDialog_OnCellClicked_PRICE="+cellInfo.Price);
        // Maps the price to a purchase index and coin amount; for example, 9.99 gives index 2 and
        // 22000 coins. A price matching none of the four leaves index -1 and 0 coins.
        if ((float)cellInfo.Price == 0.99f)
        {
            ItemType=0;
            mCurShopItemCash = 1800;
        }
        if ((float)cellInfo.Price == 4.99f)
        {
            ItemType=1;
            mCurShopItemCash = 10000;
        }
        if ((float)cellInfo.Price == 9.99f)
        {
            ItemType=2;
            mCurShopItemCash = 22000;
        }
        if ((float)cellInfo.Price == 19.99f)
        {
            ItemType=3;
            mCurShopItemCash = 48000;
        }

        // Starts payment with the index, then registers on AdPayCallback.Instance the callback
        // that adds mCurShopItemCash coins with the coin animation.
        Evledex4Unity.Instance.Pay((int)ItemType);
       
            AdPayCallback.Instance.SetCallback((string transactionId) => {
            Debug.Log("+++ ShopDialog_this.mCurShopItemInfo.Ink"+this.mCurShopItemInfo.Ink);

            Vector3 worldPosition = Vector3.zero;


            // Finds the ShopItem whose SkuInfo matches the current item and starts the animation
            // from its coins image; if none matches or the image is null, the animation starts at
            // Vector3.zero.
            foreach (ShopItem item in items)
            {
                if (item.info.SkuInfo == mCurShopItemInfo.SkuInfo)
                {
                    if (item.coinsImage == null)
                        break;

                    worldPosition = item.coinsImage.transform.position;
                    break;
                }
            }
                
                // 调用界面接口 添加金币
                AddCoinsAnimation.AddCoins(mCurShopItemCash, worldPosition, true);
                    
            });
         


        SoundHelper.Button();
    }

    private void OnCloseClicked()
    {
        Debug.Log("+++OnCloseClicked ");
        SoundHelper.Button();
        this.Close();
    }

    public void onValueChanged(Vector2 value)
    {
        CalculateVisibleRowRange();
    }

    /**
    计算scrollview 可视范围
    */
    private void CalculateVisibleRowRange()
    {
        // Collects the viewport height, the content's vertical scroll offset and the content
        // height, and hands them to UpdateListHeaderPosition.
        float viewportHeight = this.scrollRect.viewport.rect.height;
        float offset = this.scrollRect.content.anchoredPosition.y;
        float contentHeight = this.scrollRect.content.rect.height;

        UpdateListHeaderPosition(viewportHeight, offset, contentHeight);
    }

    /**
    更新列表header位置
    */
    private void UpdateListHeaderPosition(float viewportHeight, float offset, float contentHeight)
    {
        if (this.isShowSuperBundle)
        {
            // Keeps the bundle group's centre half its height plus 40 units below the content's
            // scrolled top, so it moves with the list; offset 0 and height 200 give y = -140.
            float superBundleContainerOffset = offset - this.superBundleGroup.rect.height / 2 - 40;
            this.superBundleGroup.anchoredPosition = new Vector2(0, superBundleContainerOffset);
        }

        float containerOffset;

        if (this.isShowSuperBundle)
        {
            // With the bundle shown, the supply group sits below it: offset 0, supply height 300
            // and bundle height 200 give 0 - 150 - 200 - 100 = -450. Without the bundle, the same
            // supply height gives -190.
            containerOffset = offset - supplyGroup.rect.height / 2 - this.superBundleGroup.rect.height - 100;
        }
        else
        {
            containerOffset = offset - supplyGroup.rect.height / 2 - 40;
        }

        supplyGroup.anchoredPosition = new Vector2(0, containerOffset);
    }

    private void OnVideoClosed(AppEvent evt)
    {
        Debug.Log("+++ ShopDialog_OnVideoClosed");
        //告知用户已发放奖励
            if (this.isRewarded)
            {
                AddCoinsAnimation.AddCoins(200, this.adCoin.position, true);
                this.isRewarded = false;
            }
     
        this.UpdateSupplyInfo();
    }

    private void OnVideoReward(AppEvent<string> evt)
    {
        this.isRewarded = true;
        // Counts the watched video in UserStrategy; the coins themselves wait for the close event.
        UserStrategy.RecordVideoAdWatchTimes();
    }

    private void OnVideoLoaded(AppEvent evt)
    {
        this.UpdateSupplyInfo();
    }

    public void OnPaySuccess(AppEvent<string> appEvent)
    {
        Debug.Log("+++ShopDialog＿OnPaySuccess");
        // The super-bundle purchase is handled first and ends here: it closes the shop, opens the
        // VIP daily reward dialog with true and 500, records the reward time and reports the
        // event.
        if (appEvent.data == MonoSingleton<Controllers.PaymentController>.Instance.GetSuperiouBundleSku(true))
        {
            this.Close();
            DialogUtil.ShowDialogWithContext<VIPDailyRewardDialogContext>("VIPDailyRewardDialog", new VIPDailyRewardDialogContext(true, 500));
            CPlayerPrefs.RecordRewardCoinGotTime();

            PlatformUtils.ReportRealTimeEvent("shop", "super_bundle", "pay_success");

            return;
        }


        // Any other sku must match the item last selected in this dialog; events for other
        // purchases are ignored.
        if (appEvent.data != this.mCurShopItemInfo.SkuInfo)
            return;


        // A "week_card" purchase gets neither the coin animation nor the pay-success report here.
        if (appEvent.data != "week_card") // 非周卡则执行
        {
            Vector3 worldPosition = Vector3.zero;

            foreach (ShopItem item in items)
            {
                if (item.info.SkuInfo == mCurShopItemInfo.SkuInfo)
                {
                    if (item.coinsImage == null)
                        break;

                    worldPosition = item.coinsImage.transform.position;
                    break;
                }
            }

            // Plays the coin animation for the item's Ink amount, starting at its coins image or
            // at Vector3.zero.
            AddCoinsAnimation.AddCoins(mCurShopItemInfo.Ink, worldPosition, true);
            RecordPaySuccessEvent(appEvent.data);
        }
    }

    /// <summary>
    /// Sends a "pay_success" analytics event whose order_id field carries the sku, alongside the
    /// display level and coin balance.
    /// </summary>
    private void RecordPaySuccessEvent(string skuInfo)
    {
        string firebaseEventName = "pay_success";
        JSONObject obj = new JSONObject();
        obj.Add("order_id", skuInfo);
        obj.Add("max_passed_level", GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel));
        obj.Add("coin_volume", GameRecord.CoinsVolume);
        FirebaseAnalyticsUtil.SendEvent(firebaseEventName, obj.ToString());
    }

    public void OnPayFailure(AppEvent appEvent)
    {
        Debug.LogError("Shop OnPayFailure ");
    }

    public static void ShowDialog(bool isPositionRight = false)
    {
        ShopDialog.mIsPositionCenter = !isPositionRight;
        DialogUtil.ShowDialog("ShopDialog");
    }

    public void OnInkCountDownStatusChanged(bool isCountDownShowing)
    {
        this.UpdateSupplyInfo();
    }

    public void OnSupplyVideoButtonClick()
    {
        Debug.Log("+++ ShopDialog_OnSupplyVideoButtonClick");
        // Plays the video ad with the argument "18", then sets a callback on
        // AdVedioCallBack.Instance that adds 200 coins animated from Vector3.zero.
        Evledex4Unity.Instance.ShowVideoAd("18");

        AdVedioCallBack.Instance.SetCallback(()=> {
  
                Debug.Log("+++ ShopDialog_this.mCurShopItemInfo.Ink"+this.mCurShopItemInfo.Ink);

                Vector3 worldPosition = Vector3.zero;
                // 发送金币
                AddCoinsAnimation.AddCoins(200, worldPosition, true);

            }); 


    }

    public void OnSuperBundleButtonClick()
    {
        Debug.Log("+++ShopDialog_OnSuperBundleButtonClick");
        
        MonoSingleton<Controllers.PaymentController>.Instance.PayShopSuperiorBundle();

        //实时事件 super_bundle
        PlatformUtils.ReportRealTimeEvent("shop", "super_bundle", "click");
    }

    /// <summary>
    /// Runs after each video load, video close and countdown change; it always shows the supply
    /// amount and sets the label to the localized "free" text at size 54 before refreshing the
    /// button.
    /// </summary>
    private void UpdateSupplyInfo()
    {
        this.supplyAmoutCommon.gameObject.SetActive(true);
        this.supplyVideoText.text = LocalizedText.Text("free");
        this.supplyVideoText.fontSize = 54; // 更新字体大小
        this.UpdateSupplyVideoButton();
    }

    private void UpdateSupplyVideoButton()
    {
        bool isVideoAdLoaded = AppHintRewardAd.GetInk.IsLoadedWhenShow();
        // The button is always set to the orange image, with the video icon shown and the loading
        // image hidden.
        this.supplyVideoButton.image.sprite = ImageUtil.GetButtonImage(ButtonImageType.ORANGE);
        this.videoIconImage.gameObject.SetActive(true);
        this.videoLoadingImage.gameObject.SetActive(false);
    }

    public override void Close()
    {
        Debug.Log("+++ShopDialog_Close");
        // Marks the shop as opened, so later first-time checks read false.
        CPlayerPrefs.SetFirstTimeOpenShop(false);
        if (this.tweener != null)
        {
            this.tweener.Kill();
            this.tweener = null;
        }

        foreach (ShopItem item in this.items)
        {
            item.Dispose();
        }
        this.items.Clear();

        this.closeButton.onClick.RemoveAllListeners();

        // Announces the close to other listeners before base.Close runs.
        Reg.EventDispatcher.DispatchEvent<AppEvent>(new AppEvent("shop_dialog_closed"));

        base.Close();

        // LoadShopItems hid the icon through NoCompleteHideIcon; here the icon named by
        // curIconName is shown again when that name is not empty.
        if(Evledex4Unity.Instance.curIconName != ""){
            Evledex4Unity.Instance.ShowVideoIcon(Evledex4Unity.Instance.curIconName);
        }
        
    }
}
