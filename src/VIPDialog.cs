/*
 * Presents the weekly VIP subscription offer and pauses the game while the dialog is open. Show
 * sets the terms text, wires the close and pay buttons, starts the pop-in, particle and looping
 * shine animations, subscribes to the payment events and reports a show event tagged with the
 * context source. Pay and restore hand off to the payment controller. A success event for the
 * weekly product may open the daily reward dialog with 500 coins, and then this dialog closes.
 * OnDestroy undoes what Show set up: event subscriptions, particles, the shine loop and the zero
 * time scale.
 */
using DG.Tweening;
using static Reg;
using UnityEngine;
using UnityEngine.UI;

using Controllers;

public class VIPDialog : Dialog<VIPDialogContext>
{
    [SerializeField]
    Text messageText;

    [SerializeField]
    Button closeButton;

    [SerializeField]
    Button payButton;

    [SerializeField]
    GameObject flashShadow;

    [SerializeField]
    Transform dialogContainer;

    [SerializeField]
    ParticleSystem[] particleSystems;

    Sequence tweener;
    Sequence flashTweener;
    float startFlashShadowX;

    bool isInited;

    /// <summary>
    /// Restores the time scale to 1 however the dialog ends, undoing the pause that Show applied.
    /// </summary>
    protected void OnDestroy()
    {
        Cleanup();
        EventDispatcher.RemoveEventListener<AppEvent<string>>("payment_successed", OnPaySuccess);
        EventDispatcher.RemoveEventListener<AppEvent>("payment_failed", OnPayFailure);
        Time.timeScale = 1f;

        if ((particleSystems != null) && (particleSystems.Length > 0))
        {
            foreach (var p in particleSystems)
            {
                if (p && p.gameObject.activeSelf)
                    Destroy(p);
            }
        }

        if (flashTweener != null)
            flashTweener.Kill(false);
    }

    void Cleanup()
    {
        if (isInited)
        {
            isInited = false;
            closeButton.onClick.RemoveAllListeners();
            payButton.onClick.RemoveAllListeners();
        }
    }

    public override void Show()
    {
        base.Show();
        SetMessageText();
        closeButton.onClick.AddListener(OnCloseButtonClicked);
        payButton.onClick.AddListener(OnPayButtonClicked);
        StartAnim();

        EventDispatcher.AddEventListener<AppEvent<string>>("payment_successed", OnPaySuccess);
        EventDispatcher.AddEventListener<AppEvent>("payment_failed", OnPayFailure);

        // Every analytics call sends an empty source when there is no context.
        PlatformUtils.ReportRealTimeEvent("vip", "show", dialogContext == null ? string.Empty : dialogContext.Source);
        RecordFireBaseLog("vip_show");

        //暂停游戏
        Time.timeScale = 0f;
    }

    void SetMessageText()
    {
        messageText.text = "VIP Membership offers a weekly subscription, After buying this subscription, you will unlock following features: +500 coins, daily gift, one rare dress and remove pop-up ads. This is an Auto-renewable subscription. Payment is charged to Google account after confirmation. The subscription is renewed unless you turn it off 24h before the period ends. Your account will be charged for renewal as well. You can turn if off in you account settings. For more information. Check the links below: ";
    }

    void StartAnim()
    {
        dialogContainer.localScale = Vector3.forward;
        // The shine starts at its current X position and moves to the mirrored position each
        // cycle. For example, from -300 it waits 1.5 seconds, then moves to 300 over 0.6 seconds,
        // and repeats.
        startFlashShadowX = flashShadow.transform.localPosition.x;

        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        // Both tweens use unscaled time, because the time scale is zero while this dialog is open
        // and a scaled tween would not move.
        tweener.SetUpdate(true);

        if ((particleSystems != null) && (particleSystems.Length > 0))
        {
            foreach (var p in particleSystems)
            {
                p.gameObject.SetActive(true);
                p.Play();
            }
        }

        if (flashShadow)
        {
            flashTweener = DOTween.Sequence();
            flashTweener.AppendInterval(1.5f);
            flashTweener.Append(flashShadow.transform.DOLocalMoveX(-startFlashShadowX, 0.6f));
            // A loop count of -1 repeats forever, so OnDestroy must kill this sequence.
            flashTweener.SetLoops(-1);
            flashTweener.SetUpdate(true);
        }
    }

    public void OnPayButtonClicked()
    {
        SoundHelper.Button();
        // The pay event is reported when payment is requested, not when it completes; success is
        // reported separately in OnPaySuccess.
        MonoSingleton<PaymentController>.Instance.PaySubscription();

        PlatformUtils.ReportRealTimeEvent("vip", "pay", dialogContext == null ? string.Empty : dialogContext.Source);
        RecordFireBaseLog("vip_pay");
    }

    public void OnRestoreClicked()
    {
        SoundHelper.Button();
        MonoSingleton<PaymentController>.Instance.RestorePurchases();

        PlatformUtils.ReportRealTimeEvent("vip", "restore", dialogContext == null ? string.Empty : dialogContext.Source);
    }

    public void OnCloseButtonClicked()
    {
        SoundHelper.Button();
        Close();
    }

    public void OnPaySuccess(AppEvent<string> appEvent)
    {
        // Only the "week_card" product id reacts here; any other product id leaves the dialog
        // open.
        if (appEvent.data == "week_card")
        {
            // The reward dialog and the pay_success analytics happen only when subscription reward
            // coins are enabled, but the dialog closes either way.
            if (UserStrategy.IsSubscriptionRewardCoinsEnabel())
            {
                DialogUtil.ShowDialogWithContext<VIPDailyRewardDialogContext>("VIPDailyRewardDialog", (new VIPDailyRewardDialogContext(true, 500)));

                PlatformUtils.ReportRealTimeEvent("vip", "pay_success", dialogContext == null ? string.Empty : dialogContext.Source);
                RecordFireBaseLog("vip_pay_success");
            }

            Close();
        }
    }

    public void OnPayFailure(AppEvent appEvent)
    {
        Debug.LogError("VIPDialog OnPayFailure ");
    }

    public void OpenPrivacy()
    {
        Application.OpenURL("http://www.gamestudio.example/privacy.html");
    }

    void RecordFireBaseLog(string eventName)
    {
        // Builds a JSON snapshot of the player's progress for the named event. Retry and hint
        // counts are looked up by the display level, not the internal level index.
        SimpleJSON.JSONObject jsonObject = new SimpleJSON.JSONObject();
        string levelName = GameRecord.GetLevelName(GameRecord.CurrentLevel);
        int level = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        int retryTimes = UserBehaviour.Instance.GetRetryCount(level);
        int useHintCount = UserBehaviour.Instance.GetUseHintCount(level);
        int adWatchTimes = UserStrategy.GetTotalVideoAdWatchTimes();
        jsonObject.Add("level_name", levelName);
        jsonObject.Add("retry_times", retryTimes);
        jsonObject.Add("use_hint_count", useHintCount);
        jsonObject.Add("coin_volume", GameRecord.CoinsVolume);
        jsonObject.Add("video_ad_count", adWatchTimes);
        jsonObject.Add("vip_source", dialogContext == null ? string.Empty : dialogContext.Source);
        FirebaseAnalyticsUtil.SendEvent(eventName, jsonObject.ToString());
    }
}
