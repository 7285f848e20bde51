/*
 * Pauses the game over an offer to buy ad removal or a subscription, with a looping light sweep
 * across the art. The buy buttons only start purchases through PaymentController. The dialog
 * closes itself when a payment_successed event names a product it handles, and a subscription
 * success also grants 500 coins through DailyRewardCoinsDialog and unlocks the VIP stickman. Close
 * and OnDestroy share resumeGameOnDestroy, so time is restored on close, or on destroy if Close
 * never ran.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Controllers;

public class NoAdsGuideDialog : Dialog
{
    [SerializeField]
    private Transform dialogContainer;
    [SerializeField]
    private GameObject flashShadow;
    [SerializeField]
    private RectTransform bgRectTransform;
    [SerializeField]
    private RectTransform containerRectTransform;
    [SerializeField]
    private GameObject vipContainer;

    private Sequence tweener = null;
    private Sequence flashTweener = null;

    private float startFlashShadowX = 0;

    private bool resumeGameOnDestroy = true;

    private bool noRemindAgain = true;

    public override void Show()
    {
        base.Show();

        dialogContainer.localScale = Vector3.forward;

        // The start X is read before any tween moves the shadow, and the sweep runs from there to
        // its mirror at -X.
        startFlashShadowX = flashShadow.transform.localPosition.x;

        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        tweener.SetUpdate(true);

        // Hiding the VIP section makes the container 650 high and its background 602; showing it
        // uses 1350 and 1302, so both layouts keep the same 48-unit difference.
        if (ConfigController.IsVIPFuncHide())
        {
            containerRectTransform.sizeDelta = new Vector2(containerRectTransform.sizeDelta.x, 650);
            bgRectTransform.sizeDelta = new Vector2(bgRectTransform.sizeDelta.x, 602);
            vipContainer.gameObject.SetActive(false);
        }
        else
        {
            containerRectTransform.sizeDelta = new Vector2(containerRectTransform.sizeDelta.x, 1350);
            bgRectTransform.sizeDelta = new Vector2(bgRectTransform.sizeDelta.x, 1302);
            vipContainer.gameObject.SetActive(true);
        }

        if (flashShadow)
        {
            // Each loop waits 1.5 s and then sweeps for 0.6 s. With the default restart looping,
            // the shadow jumps back to its start X each cycle, and SetUpdate(true) keeps it moving
            // while the game is paused.
            flashTweener = DOTween.Sequence();
            flashTweener.AppendInterval(1.5f);
            flashTweener.Append(flashShadow.transform.DOLocalMoveX(-startFlashShadowX, 0.6f));
            flashTweener.SetLoops(-1);
            flashTweener.SetUpdate(true);
        }

        Time.timeScale = 0.0f;

        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("payment_successed", OnPaySuccess);

        PlatformUtils.ReportRealTimeEvent("no_ads", "guide_dialog", "show");
    }

    void OnDestroy()
    {
        if (resumeGameOnDestroy)
            Time.timeScale = 1.0f;

        if (flashTweener != null)
        {
            flashTweener.Kill();
        }

        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("payment_successed", OnPaySuccess);
    }

    public void OnCloseClicked()
    {
        Close();
    }

    public void OnPayVIPClick()
    {
        PaymentController.Instance.PaySubscription();
        PlatformUtils.ReportRealTimeEvent("no_ads", "pay", "vip");
    }

    public void OnPayNoAdsButtonClick()
    {
        PaymentController.Instance.PayNoAds();
        PlatformUtils.ReportRealTimeEvent("no_ads", "pay", "no_ads");
    }

    /// <summary>
    /// Unlisted products are ignored and the dialog stays open; a handled product removes the
    /// listener before Close, so no later event reaches this dialog.
    /// </summary>
    public void OnPaySuccess(AppEvent<string> appEvent)
    {
        string itemName = appEvent.data;
        if (itemName == PaymentController.PayProductList.week_card.ToString())
        {
            Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("payment_successed", OnPaySuccess);

            Close();

            DialogUtil.ShowDialogWithContext<DailyRewardCoinsDialogContext>("DailyRewardCoinsDialog", new DailyRewardCoinsDialogContext(500, null));
            UserStrategy.RecordVIPRewardCoinssGotTime();

            StickUpgradeManager.Instance.UnlockVIPStickman();

            PlatformUtils.ReportRealTimeEvent("no_ads", "pay_success", "vip");
        }
        else if (itemName == PaymentController.PayProductList.no_ads.ToString() || itemName == PaymentController.PayProductList.remove_ads_discount.ToString())
        {
            Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("payment_successed", OnPaySuccess);

            Close();

            PlatformUtils.ReportRealTimeEvent("no_ads", "pay_success", "no_ads");
        }
    }

    public override void Close()
    {
        tweener.Kill();
        tweener = null;

        Time.timeScale = 1.0f;
        // After Close, OnDestroy leaves Time.timeScale alone, so a value set after closing is not
        // overwritten when the object is destroyed.
        resumeGameOnDestroy = false;
        base.Close();
    }
}
