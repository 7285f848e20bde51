/*
 * Offers a timed continue: a ring drains over 8 seconds, and reaching zero, skipping or closing a
 * video all close this dialog and open WinPageDialog. Paying coins or finishing a rewarded video
 * sets ShowGameCenter true. The isCountDownPaused flag pauses the countdown: Style 1 starts paused, Style
 * 0 pauses once a video is shown, and opening the shop pauses it until a shop_dialog_closed event
 * resumes it with a refilled timer. Hint-video and shop events arrive through Reg.EventDispatcher
 * and are unsubscribed only on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NewMoreSolutionDialogContext : DialogContext
{
    /// <summary>
    /// Style is compared only with 0 and 1 here, and it is also sent in analytics as "style_"
    /// followed by its value.
    /// </summary>
    public NewMoreSolutionDialogContext(int level, int  starCount, int style, WinPageDialogContext winContext, string from = null) : base(from)
    {
        this.Level = level;
        this.StarCount = starCount;
        this.WinContext = winContext;
        this.Style = style;
    }

    public int Level { get; private set; }

    public int StarCount { get; private set; }

    public int Style { get; private set; }

    public WinPageDialogContext WinContext { get; private set; }
}

public class NewMoreSolutionDialog : Dialog<NewMoreSolutionDialogContext>
{
    [SerializeField]
    private Text levelText = null;

    [SerializeField]
    private StarArea starArea = null;

    [SerializeField]
    private Image countDownImage = null;

    [SerializeField]
    private Button videoButton = null;
    [SerializeField]
    private Image videoReadyImage = null;
    [SerializeField]
    private Image videoLoadingImage = null;

    [SerializeField]
    private RectTransform panelArea = null;
    [SerializeField]
    protected RectTransform normalContainer = null;
    [SerializeField]
    protected RectTransform buttonAreaContainer = null;

    [SerializeField]
    public Button continueBtn = null;

    /// <summary>
    /// Remaining seconds; the ring shows this as a fraction of MaxCountDownTime.
    /// </summary>
    private float countDownTime = MaxCountDownTime;
    private const float MaxCountDownTime = 8f;

    private bool isRewarded = false;
    /// <summary>
    /// True while the countdown is paused; Update does nothing while it is set.
    /// </summary>
    private bool isCountDownPaused = false;

    private const int COST_COINS = 200;
    private Sequence sequence = null;

    public override void Show()
    {
        base.Show();

        this.levelText.text = string.Format("{0} {1}", LocalizedText.Text("level"), GameRecord.GetDisplayLevel(this.dialogContext.Level));

        this.starArea.gameObject.SetActive(this.dialogContext.StarCount > 0);
        this.starArea.SetStarCount(this.dialogContext.StarCount, null, false);

        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("hintVideoRewarded", OnHintVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("hintVideoLoaded", OnHintVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("hintVideoClosed", OnHintVideoClosed);
        Reg.EventDispatcher.AddEventListener<AppEvent>("shop_dialog_closed", OnShopDialogClosed);

        UpdateVideoState(AppHintRewardAd.Hint.IsLoadedWhenShow());

        PlayShowAnimation();

        // Style 1 shows a static ring, and only OnShopDialogClosed can start its countdown.
        isCountDownPaused = (dialogContext.Style == 1);

        PlatformUtils.ReportRealTimeEvent("continue", "style_" + dialogContext.Style, "show");
    }

    void OnDestroy()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("hintVideoRewarded", OnHintVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("hintVideoLoaded", OnHintVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("hintVideoClosed", OnHintVideoClosed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("shop_dialog_closed", OnShopDialogClosed);

    }

    void Update()
    {
        if (isCountDownPaused)
        {
            return;
        }

        // Uses scaled deltaTime: 2 s after showing, 6/8 gives a fill of 0.75. At or below zero the
        // ring empties and the dialog continues without game center.
        countDownTime -= Time.deltaTime;

        float amount = countDownTime / MaxCountDownTime;

        if (amount > 0)
        {
            countDownImage.fillAmount = amount;
        }
        else
        {
            countDownImage.fillAmount = 0;
            CloseAndContinue(false);
        }
    }

    public override bool Closable()
    {
        return false;
    }

    public void OnVideoButtonClicked()
    {
        ShowHintAd();
        UserBehaviorUtil.TrackUserBehavior("continue", "continue_video", true);
    }

    public void OnSkipButtonClicked()
    {
        CloseAndContinue(false);
        UserBehaviorUtil.TrackUserBehavior("continue", "continue_no_thxs", true);
    }

    /// <summary>
    /// Records the resting anchored positions first, then snaps the top container 800 units up and
    /// the button area 800 units down with zero-duration tweens. It shrinks the ring and both
    /// buttons to zero and slides the containers back over 0.4 s.
    /// </summary>
    private void PlayShowAnimation()
    {
        Image image = panelArea.GetComponent<Image>();
        UnityUtil.SetAlpha(image, 0f);
        image.DOFade(0.8f, 0.3f);

        var videoButtonCntPos = normalContainer.anchoredPosition;
        var bottomButtonCntPos = buttonAreaContainer.anchoredPosition;
        normalContainer.DOAnchorPosY(videoButtonCntPos.y + 800f, 0f);
        buttonAreaContainer.DOAnchorPosY(bottomButtonCntPos.y - 800f, 0f);

        countDownImage.transform.localScale = Vector3.zero;
        videoButton.transform.localScale = Vector3.zero;
        continueBtn.transform.localScale = Vector3.zero;

        normalContainer.DOAnchorPosY(videoButtonCntPos.y, 0.4f).SetEase(Ease.OutBack);
        buttonAreaContainer.DOAnchorPosY(bottomButtonCntPos.y, 0.4f);

        // The entry is staggered: the ring pops in after 0.25 s, the continue button only after 1
        // s, and the video button starts its endless pulse once its own scale-in finishes.
        countDownImage.transform.DOScale(Vector3.one, 0.35f).SetEase(Ease.OutBack).SetDelay(0.25f);
        continueBtn.transform.DOScale(Vector3.one, 0.3f).SetDelay(1f);

        videoButton.transform.DOScale(Vector3.one, 0.3f).OnComplete(delegate(){
           PlayVideoButtonAnim(videoButton);
        });
    }

    /// <summary>
    /// One cycle lasts 0.8 + 0.2 + 0.2 + 0.1 + 0.2 + 0.2 + 0.1 = 1.8 s, and it loops until the
    /// sequence is killed.
    /// </summary>
    private void PlayVideoButtonAnim(Button button)
    {
        button.gameObject.transform.localScale = Vector3.one;
        sequence = DOTween.Sequence();
        sequence.AppendInterval(0.8f);
        sequence.Append(button.gameObject.transform.DOScale(1.1f, 0.2f));
        sequence.Append(button.gameObject.transform.DOScale(1f, 0.2f));
        sequence.AppendInterval(0.1f);
        sequence.Append(button.gameObject.transform.DOScale(1.1f, 0.2f));
        sequence.Append(button.gameObject.transform.DOScale(1f, 0.2f));
        sequence.AppendInterval(0.1f);
        sequence.SetLoops(-1);
    }

    private void CloseAndContinue(bool showGameCenter)
    {
        // Setting the flag first stops Update from calling this again on later frames before the
        // object is gone.
        isCountDownPaused = true;
        StopVideoButtonAnim(videoButton);
        Close();
        this.dialogContext.WinContext.ShowGameCenter = showGameCenter;
        DialogUtil.ShowDialogWithContext<WinPageDialogContext>("WinPageDialog", this.dialogContext.WinContext);
    }

    private void ShowHintAd()
    {
        Debug.Log("+++NewMoreSolutionDialog_ShowHintAd");
        if (AppHintRewardAd.Hint.IsLoadedWhenShow())
        {
            AppHintRewardAd.Hint.ShowAd();
            // Style 0 freezes and empties the ring as soon as the ad is shown, so the timer cannot
            // close the dialog during playback.
            if (dialogContext.Style == 0)
            {
                isCountDownPaused = true;
                countDownImage.fillAmount = 0;
            }
            PlatformUtils.ReportRealTimeEvent("continue", "style_" + dialogContext.Style, "video_click");
        }
        else
        {
            // With no ad ready, only a load request and a toast happen, and the countdown keeps
            // its current state.
            AppHintRewardAd.Hint.LoadAd();
            PlatformUtils.showToastNoAds();
        }     
    }


    /// <summary>
    /// With at least 200 coins, for example 250, the continue is counted, 200 coins are spent
    /// leaving 50, and the result carries ShowGameCenter true. With fewer coins, the countdown
    /// pauses and ShopDialog opens instead.
    /// </summary>
    public void OnUseCoinButtonClicked()
    {
        if (GameRecord.CoinsVolume >= COST_COINS)
        {
            ChallengeInfos.Instance.RecordContinueCount();

            GameRecord.CostCoins(COST_COINS);

            StopVideoButtonAnim(videoButton);

            CloseAndContinue(true);
        }
        else
        {
            isCountDownPaused = true;
            DialogUtil.ShowDialog("ShopDialog");
        }
    }

    /// <summary>
    /// Resumes the countdown and tops the remaining time back up to the full 8 seconds if any of it
    /// had elapsed.
    /// </summary>
    public void OnShopDialogClosed(AppEvent eve)
    {
        isCountDownPaused = false;
        if (countDownTime < MaxCountDownTime)
        {
            countDownTime = MaxCountDownTime;
        }
    }

    private void StopVideoButtonAnim(Button buttonObject)
    {
        if (sequence != null)
        {
            sequence.Kill();
        }
    }

    private void UpdateVideoState(bool isLoaded)
    {
        videoButton.interactable = isLoaded;
        videoLoadingImage.gameObject.SetActive(!isLoaded);
        videoReadyImage.gameObject.SetActive(isLoaded);
    }

    private void OnHintVideoReward(AppEvent<string> evt)
    {
        isRewarded = true;
    }

    private void OnHintVideoLoaded(AppEvent evt)
    {
        UpdateVideoState(true);
    }

    /// <summary>
    /// The reward flag decides the result; whichever branch runs, CloseAndContinue sets isCountDownPaused
    /// again before the next Update.
    /// </summary>
    private void OnHintVideoClosed(AppEvent evt)
    {
        bool showGameCenter = false;
        if (isRewarded)
        {
            isRewarded = false;
            showGameCenter = true;
            this.videoButton.gameObject.SetActive(false);
        }
        else
        {
            isCountDownPaused = false;
            this.videoButton.interactable = false;
        }

        CloseAndContinue(showGameCenter);
    }
}
