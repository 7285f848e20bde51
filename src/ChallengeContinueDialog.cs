/*
 * Runs the countdown dialog that offers a continue before the clear dialog: within 8 seconds the
 * player can pay 200 coins or watch a rewarded video, and when time runs out it hands the same
 * context to ChallengeClearDialog. Update drains countDownTime into countDownImage's fill, and
 * isCountDownPaused stops it while the shop or an ad is open and once the dialog closes. Listeners
 * are added in Start and removed in OnDestroy. The ad handlers share isRewarded: the reward event
 * marks success and the close event restarts the game from it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ChallengeContinueDialog : Dialog<ChallengeClearDialogContext> 
{
    private const int COST_COINS = 200;

    // area in the container
    [SerializeField]
    RectTransform panelArea;
    [SerializeField]
    protected RectTransform normalContainer;
    [SerializeField]
    protected RectTransform buttonAreaContainer;
    [SerializeField]
    public Text leftChanceText;
    [SerializeField]
    public Button watchVideoBtn;
    [SerializeField]
    public Image videoImage;
    [SerializeField]
    public Image watchVideoLoading;
    [SerializeField]
    public Button useCoinBtn;
    [SerializeField]
    public Image countDownImage;


    private Sequence tweener;

    private const float MaxCountDownTime = 8.0f;
    /// <summary>
    /// Starts full; it only decreases in Update and is set back to full by OnShopDialogClosed.
    /// </summary>
    private float countDownTime = MaxCountDownTime;
    /// <summary>
    /// Defaults to false, so the countdown runs as soon as Update is called.
    /// </summary>
    private bool isCountDownPaused;

    private bool isClickVideoBtn;
    private bool shownWatchADLoading;
    private bool isRewarded;
    private Sequence videoBtnAnim;
    private string Tag = "continue";

    void Start() {
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("challengeContinueVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("challengeContinueVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("challengeContinueVideoClosed", OnVideoClosed);
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("challengeContinue2VideoRewarded", OnVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("challengeContinue2VideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("challengeContinue2VideoClosed", OnVideoClosed);

        Reg.EventDispatcher.AddEventListener<AppEvent>("shop_dialog_closed", OnShopDialogClosed);
    }

    void Update() {
        if (isCountDownPaused) {
            return;
        }

        // Example: after 4 s, progress is 4/8 = 0.5 and the ring is half filled; at zero or below
        // the fill is cleared and the cancel path runs.
        countDownTime -= Time.deltaTime;
        float progress = countDownTime / MaxCountDownTime;
        if (progress > 0) {
            countDownImage.fillAmount = progress;
        }else {
            countDownImage.fillAmount = 0;
            // Cancel calls Close, which pauses the countdown, so this branch fires once.
            OnCancelButtonClicked();
        }
    }

    public override void Show() 
    {
        base.Show();

        leftChanceText.text = ChallengeInfos.Instance.GetLeftContinueCount().ToString();

		{
            // Chapter ids below 2 use the ChallengeContinue slot, others ChallengeContinue2;
            // OnVideonButtonClick makes the same choice, so the slot checked here is the one
            // played.
            bool isLoaded = ChallengeInfos.Instance.GetCurrentChapterId() < 2 ? AppHintRewardAd.ChallengeContinue.IsLoadedWhenShow() : AppHintRewardAd.ChallengeContinue2.IsLoadedWhenShow();
            UpdateVideoStat(isLoaded);

            PlayShowAnimation();

            isCountDownPaused = false;
        }
    }

    private void PlayShowAnimation() 
    {
        // panelArea must carry an Image; its alpha starts at 0 and fades to 0.8 over 0.3 s.
        Image mask = panelArea.GetComponent<Image>();
        UnityUtil.SetAlpha(mask, 0.0f);
        mask.DOFade(0.8f, 0.3f);

        Vector2 originNormalPos = normalContainer.anchoredPosition;
        Vector2 originButtonPos = buttonAreaContainer.anchoredPosition;

        // Zero-duration moves jump the content 800 units up and the buttons 800 down before the
        // eased return; the button area returns without OutBack.
        normalContainer.DOAnchorPosY(originNormalPos.y + 800.0f, 0.0f);
        buttonAreaContainer.DOAnchorPosY(originButtonPos.y - 800.0f, 0.0f);

        // The countdown ring grows after a 0.25 s delay, the video button grows over 0.3 s and
        // starts its pulse on completion, and the coin button appears after 1 s.
        countDownImage.transform.localScale = Vector3.zero;
        watchVideoBtn.transform.localScale = Vector3.zero;
        useCoinBtn.transform.localScale = Vector3.zero;

        normalContainer.DOAnchorPosY(originNormalPos.y, 0.4f).SetEase(Ease.OutBack);
        buttonAreaContainer.DOAnchorPosY(originButtonPos.y, 0.4f);
        countDownImage.transform.DOScale(1.0f, 0.35f).SetEase(Ease.OutBack).SetDelay(0.25f);
        watchVideoBtn.transform.DOScale(Vector3.one, 0.3f).OnComplete(delegate() {
            PlayVideoButtonAnim(watchVideoBtn);}
        );
        useCoinBtn.transform.DOScale(Vector3.one, 0.3f).SetDelay(1.0f);
    }

    void OnDestroy() {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("challengeContinueVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinueVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinueVideoClosed", OnVideoClosed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("challengeContinue2VideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinue2VideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinue2VideoClosed", OnVideoClosed);

        Reg.EventDispatcher.RemoveEventListener<AppEvent>("shop_dialog_closed", OnShopDialogClosed);
    }

    public override bool Closable() {
        return false;
    }

    public void OnUseCoinButtonClicked() {
        if (GameRecord.CoinsVolume >= COST_COINS) {
            ChallengeInfos.Instance.RecordContinueCount();

            GameRecord.CostCoins(COST_COINS);
            StopVideoButtonAnim(watchVideoBtn);
            // The same clamp as OnVideoReward: the counter is kept two below the interstitial
            // threshold.
            if (GameRecord.ChallengeRetryCount >= ConfigController.GetChallengeInterstialLevelTimes() - 1)
            {
                GameRecord.ChallengeRetryCount = ConfigController.GetChallengeInterstialLevelTimes() - 2;    
            }
            Close();
            Reg.EventDispatcher.DispatchEvent("restart_game"); 
            PlatformUtils.ReportEvent(Tag, "use_coin", GameRecord.GetLevelName(ChallengeInfos.Instance.currentLevelOrder));
        }else {
            // Without enough coins the countdown pauses and the shop opens; OnShopDialogClosed
            // resumes it.
            isCountDownPaused = true;
            DialogUtil.ShowDialog("ShopDialog");
        }
    }

    public void OnShopDialogClosed(AppEvent eve) {
        isCountDownPaused = false;
        // Resets the timer to the full 8 s whenever any time has passed, giving a fresh countdown
        // after the shop.
        if (countDownTime < MaxCountDownTime) {
            countDownTime = MaxCountDownTime;
        }
    }

    public void OnCancelButtonClicked() {
        // The context is read before Close so it can be passed on to ChallengeClearDialog.
        ChallengeClearDialogContext context = dialogContext;
        Close();
        DialogUtil.ShowDialogWithContext<ChallengeClearDialogContext>("ChallengeClearDialog", context);
    }

    public void OnVideonButtonClick() {
        if (isClickVideoBtn)
        {
            return;
        }
        isClickVideoBtn = true;
        SoundHelper.Button();
        VideoController.Instance.TryLookVideo(ChallengeInfos.Instance.GetCurrentChapterId() < 2 ? AppHintRewardAd.ChallengeContinue : AppHintRewardAd.ChallengeContinue2);
        // The countdown stays paused while the ad is up; OnVideoClosed resumes it when no reward
        // came.
        isCountDownPaused = true;

        PlatformUtils.ReportRealTimeEvent(Tag, "click_video_btn", string.Empty);
		PlatformUtils.ReportEvent(Tag, "ad_click", "1");
    }

    public override void Close() {
        tweener.Kill();
        tweener = null;
        StopVideoButtonAnim(watchVideoBtn);
        // Pausing here stops Update from calling the cancel path again after closing.
        isCountDownPaused = true;
        base.Close();
    }

    void OnVideoClosed(AppEvent evt) {
        if (isRewarded) {
            isRewarded = false;
            // The video path records the continue only after a reward, while the coin path records
            // it when the coins are paid.
            ChallengeInfos.Instance.RecordContinueCount();
            watchVideoBtn.gameObject.SetActive(false);
            Close();
            Reg.EventDispatcher.DispatchEvent("restart_game"); 
        } else {
            isCountDownPaused = false;
            // Without a reward the countdown resumes and the video button is disabled.
            watchVideoBtn.interactable = false;
        }
        PlatformUtils.ReportEvent(Tag, "use_video", GameRecord.GetLevelName(ChallengeInfos.Instance.currentLevelOrder));

        StopVideoButtonAnim (watchVideoBtn);
    }

    void OnVideoReward(AppEvent<string> evt) {
        isRewarded = true;
        if (GameRecord.ChallengeRetryCount >= ConfigController.GetChallengeInterstialLevelTimes() - 1)
        {
            GameRecord.ChallengeRetryCount = ConfigController.GetChallengeInterstialLevelTimes() - 2;    
        }
    }

    void OnVideoLoaded(AppEvent evt) {
        // A late load event refreshes the button only if the player has neither clicked nor been
        // rewarded.
        if (!isClickVideoBtn && !isRewarded) {
            UpdateVideoStat(true);
        }
    }

    void UpdateVideoStat(bool isLoaded) {
        shownWatchADLoading = !isLoaded;
        watchVideoBtn.gameObject.SetActive(true);
        watchVideoBtn.interactable = !shownWatchADLoading;
        watchVideoLoading.gameObject.SetActive(shownWatchADLoading);
        videoImage.gameObject.SetActive(!shownWatchADLoading);
        // Reports fill whenever the ad is loaded.
        if (isLoaded) 
            PlatformUtils.ReportEvent(Tag, "ad_fill", "1");
        
    }

    void PlayVideoButtonAnim(Button buttonObject) {
        StopVideoButtonAnim (buttonObject);
        buttonObject.gameObject.transform.localScale = Vector3.one;

        videoBtnAnim = DOTween.Sequence();
        // One cycle is a 1.8 s wait, two 0.4 s pulses to 1.1 scale, each followed by 0.1 s;
        // SetLoops(-1) repeats it until killed.
        videoBtnAnim.AppendInterval(1.8f);
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1.1f, 0.2f));
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1.0f, 0.2f));
        videoBtnAnim.AppendInterval(0.1f);
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1.1f, 0.2f));
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1.0f, 0.2f));
        videoBtnAnim.AppendInterval(0.1f);
        videoBtnAnim.SetLoops(-1);
    }

    void StopVideoButtonAnim(Button buttonObject) {
        // Kills the stored pulse sequence if one exists.
        if (videoBtnAnim != null) {
            videoBtnAnim.Kill();
        }
    }
}
