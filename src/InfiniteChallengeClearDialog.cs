/*
 * Ends an endless-challenge run by offering a continue, which is free with a guide mask on the
 * first ever showing and otherwise needs a rewarded video, while a four-second countdown bar
 * drains before the decline button appears. Show decides the free-revive state, sets up the video
 * button and score labels, starts the entry animation (which starts the countdown) and subscribes
 * button and ad-event handlers; OnDestroy removes the ad-event handlers. A paid continue can
 * finish two ways: through the callback handed to AdVedioCallBack, or through the reward/closed
 * event pair, where a reward only sets isRewarded and the revive happens on the closed event that
 * follows. Close stops the animations and the countdown before the base close.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using static Reg;
public class InfiniteChallengeClearDialog : Dialog<InfiniteChallengeClearDialogContext> {



    [SerializeField]
    private RectTransform panelArea;
    [SerializeField]
    private RectTransform navBarTransform;
    [SerializeField]
    private RectTransform topAreaContainer;
    [SerializeField]
    private RectTransform middleAreaContainer;
    [SerializeField]
    private RectTransform buttonAreaContainer;

    [SerializeField]
    private Button backBtn;
    [SerializeField]
    private Button watchVideoBtn;
    [SerializeField]
    private Image videoImage;
    [SerializeField]
    private Image watchVideoLoading;
    [SerializeField]
    private Text watchVideoTxt;
    [SerializeField]
    private Button noBtn;
    [SerializeField]
    private Image coinImage;
    [SerializeField]
    private Text highScoreTxt;
    [SerializeField]
    private LocalizedText highScoreLabel;
    [SerializeField]
    private Text scoreTxt;
    [SerializeField]
    private Image timeImage;
    [Header("Guide")]
    [SerializeField]
    private Image reviveGuideMask;
    private Sequence tweener;
    /// <summary>
    /// Looping pulse on the video button; null while not running, and StopVideoButtonAnim kills and
    /// clears it.
    /// </summary>
    private Sequence videoBtnAnim;
    /// <summary>
    /// Latches on the first Yes tap so repeated taps are ignored and later load events no longer
    /// reset the button; nothing in this class clears it.
    /// </summary>
    private bool isClickVideoBtn = false;
    /// <summary>
    /// True while no video is available; it shows the loading spinner and makes the button
    /// non-interactable.
    /// </summary>
    private bool shownWatchADLoading;
    /// <summary>
    /// Set by a reward event and consumed by the next closed event, which performs the revive.
    /// </summary>
    private bool isRewarded;
    /// <summary>
    /// True while the free first-time revive is offered; Yes then revives without an ad and No does
    /// nothing.
    /// </summary>
    private bool isShowReviveFirstTime = false;
    /// <summary>
    /// Update only ticks the countdown while this is true; it is set at the end of
    /// PlayShowAnimation and cleared on completion or Close.
    /// </summary>
    private bool isCounting = false;
    private const float MaxCountDownTime = 4f;
    /// <summary>
    /// Category string passed to every analytics report in this dialog.
    /// </summary>
    private string Tag = "continue";
    /// <summary>
    /// Starts full and is only decreased in this class, so each instance counts down once.
    /// </summary>
    private float countDownTime = MaxCountDownTime;

    public InfiniteChallengeClearDialog() {

    }
    public override void Show() {
        base.Show();
        // Must run before UpdateVideoStat, which reads isShowReviveFirstTime to hide the video
        // icon, spinner and label.
        isShowReviveFirstTime = ShowFreeReviveAtFirstTime();
        bool isAdLoaded = AppHintRewardAd.ChallengeContinue2.IsLoadedWhenShow();
        // The button is enabled when either a free revive is offered or an ad is already loaded; a
        // first-time player with no ad loaded still gets an interactable button.
        UpdateVideoStat(isShowReviveFirstTime || isAdLoaded);

        highScoreTxt.text = string.Format("{0}",dialogContext.BestScore);
        scoreTxt.text = string.Format("{0}",dialogContext.Score);
        // A new record needs a strictly higher score: best 120 and score 150 shows 150 with the
        // new-record key, while a score equal to the best shows the best label.
        if (dialogContext.BestScore < dialogContext.Score)
        {
            highScoreTxt.text = string.Format("{0}", dialogContext.Score);
            highScoreLabel.SetKey("capital_new_record");
        }
        else
        {
            highScoreTxt.text = string.Format("{0}",dialogContext.BestScore);
            highScoreLabel.SetKey("capital_best");
        }

        // Stays hidden until OnCountDownCompleted pops it in.
        noBtn.gameObject.SetActive(false);
        Debug.Log("+++ Yes  Btn Active:" + watchVideoBtn.IsActive());
        

        timeImage.fillAmount = 1;

        PlayShowAnimation();
        backBtn.onClick.AddListener(OnBackClicked);
        watchVideoBtn.onClick.AddListener(OnVideoButtonClick);
        noBtn.onClick.AddListener(OnNoButtonClicked);

        // Both ad placements send their rewarded, loaded and closed events to the same three
        // handlers.
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("challengeContinueVideoRewarded",
            OnVideoReward);
        Reg.EventDispatcher
            .AddEventListener<AppEvent>("challengeContinueVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("challengeContinueVideoClosed",
            OnVideoClosed);
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("challengeContinue2VideoRewarded",
            OnVideoReward);
        Reg.EventDispatcher
            .AddEventListener<AppEvent>("challengeContinue2VideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("challengeContinue2VideoClosed",
            OnVideoClosed);
        
        PlatformUtils.ReportEvent(Tag, "show_dialog", "");
    }

    private void PlayShowAnimation()
    {
        // Resting positions are captured first so the tweens below return each panel to its
        // laid-out place.
        Vector3 navBarTransformPos = navBarTransform.position;
        Vector3 topAreaContainerPos = topAreaContainer.position;
        Vector3 buttonAreaContainerPos = buttonAreaContainer.position;
        // Zero-duration tweens jump the nav bar and top area 5 world units up and the buttons 5
        // down, and the tweens below then slide them back with an OutBack overshoot.
        navBarTransform.DOMoveY(navBarTransformPos.y + 5f, 0f);
        topAreaContainer.DOMoveY(topAreaContainerPos.y + 5f, 0f);
        buttonAreaContainer.DOMoveY(buttonAreaContainerPos.y - 5.0f, 0f);
        
        navBarTransform.DOMoveY(navBarTransformPos.y, 0.4f).SetEase(Ease.OutBack);
        topAreaContainer.DOMoveY(topAreaContainerPos.y, 0.5f).SetEase(Ease.OutBack);
        buttonAreaContainer.DOMoveY(buttonAreaContainerPos.y, 0.4f).SetEase(Ease.OutBack);
        
        // UpdateVideoStat in Show always activates the button, so after Show the pulse normally
        // starts here.
        if (watchVideoBtn.gameObject.activeSelf)
        {
            PlayVideoButtonAnim(watchVideoBtn);
        }

        isCounting = true;
    }

    /// <summary>
    /// Removes the six ad-event listeners added in Show so the dispatcher no longer calls into this
    /// destroyed dialog.
    /// </summary>
    void OnDestroy() {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("challengeContinueVideoRewarded",
            OnVideoReward);
        Reg.EventDispatcher
            .RemoveEventListener<AppEvent>("challengeContinueVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinueVideoClosed",
            OnVideoClosed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("challengeContinue2VideoRewarded",
            OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinue2VideoLoaded",
            OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinue2VideoClosed",
            OnVideoClosed);
    }

    /// <summary>
    /// Always false; this class leaves only through Back, No or a continue.
    /// </summary>
    public override bool Closable() {
        return false;
    }

    void OnBackClicked() {
        // Ends the run: the current score is read for the max-score update before ResetScore
        // clears it, then the dialog closes and the challenge list opens.
        GameRecord.ResetRemainingCount(dialogContext.ChallengeId);
        GameRecord.UpdateMaxScore(dialogContext.ChallengeId,
            GameRecord.GetCurScore());
        GameRecord.ResetScore();
        Close();
        SceneNavigator.GotoChallengeList(false, true);
    }

    void OnNoButtonClicked() {
        Debug.Log("+++ Click No =================");
        // During the free first-time revive the decline button does nothing, which leaves the
        // guided revive as the way forward.
        if (isShowReviveFirstTime)
        {
            return;
        }
        StopVideoButtonAnim(watchVideoBtn);
        // Same run bookkeeping as Back, but the challenge restarts and a retry is recorded.
        GameRecord.ResetRemainingCount(dialogContext.ChallengeId);
        GameRecord.UpdateMaxScore(dialogContext.ChallengeId,
            GameRecord.GetCurScore());
        GameRecord.ResetScore();
        Close();
        SceneNavigator.ReStartChallenge(true);
        UserStrategy.RecordChallengeRetryTimes();
        PlatformUtils.ReportEvent(Tag, "no", "");
        UserBehaviorUtil.TrackUserBehavior("cl_continue",
            "no", true);
    }
    


    public void OnVideoButtonClick() {
        Debug.Log("+++ Click Yes =================");
        // Ignores repeated taps for the life of this dialog.
        if (isClickVideoBtn)
            return;
        isClickVideoBtn = true;
        ChallengeInfos.Instance.RecordContinueCount();
        SoundHelper.Button();
        // Captured before the flag is cleared so the yes event below reports "1" for a free revive
        // and "0" for a video one.
        bool isFreeRevive = isShowReviveFirstTime;
        if (isShowReviveFirstTime)
        {
            isShowReviveFirstTime = false;
            reviveGuideMask.gameObject.SetActive(false);
            // A free revive grants one remaining count, closes, and broadcasts challenge_revive
            // without showing an ad.
            GameRecord.ChangeRemainingCount(dialogContext.ChallengeId, 1);
            Close();
            Reg.EventDispatcher.DispatchEvent("challenge_revive");
        }
        else
        {
            Evledex4Unity.Instance.ShowVideoAd("21");
            // When this callback runs, it adds 3 to Reg.HitHeadOffsetForTimeCalc, refreshes the
            // challenge at the current level and records a retry.
            AdVedioCallBack.Instance.SetCallback(() =>
            {
                Reg.HitHeadOffsetForTimeCalc += 3;
                SceneNavigator.RefreshChallenge(ChallengeInfos.
                Instance.currentLevelId, -1, true);
                UserStrategy.RecordChallengeRetryTimes();
            });
        }

        
        // These reports are sent on both the free and the video path.
        PlatformUtils.ReportRealTimeEvent(Tag, "click_video_btn", "");
        PlatformUtils.ReportEvent(Tag, "ad_click", "1");
        PlatformUtils.ReportEvent(Tag, "yes", !isFreeRevive ? "0" : "1");
        UserBehaviorUtil.TrackUserBehavior("cl_continue",
            "yes", true);
    }
    /// <summary>
    /// Stops the pulse and the countdown so Update no longer drives the bar or the decline button
    /// once the dialog closes.
    /// </summary>
    public override void Close() {
        tweener?.Kill();
        tweener = null;
        StopVideoButtonAnim(watchVideoBtn);
        isCounting = false;
        base.Close();
    }

    private void OnVideoClosed(AppEvent evt) {
        StopVideoButtonAnim(watchVideoBtn);
        // The flag is cleared first so a second closed event cannot revive twice; the revive
        // grants one remaining count, as the free path does.
        if (this.isRewarded) {
            this.isRewarded = false;
            watchVideoBtn.gameObject.SetActive(false);
            GameRecord.ChangeRemainingCount(dialogContext.ChallengeId, 1);
            Close();
            Reg.EventDispatcher.DispatchEvent("challenge_revive");
        } else {
            // Closed without a reward: the button is disabled, leaving Back or, after the
            // countdown, No.
            watchVideoBtn.interactable = false;
        }

        PlatformUtils.ReportRealTimeEvent(Tag, "use_video",
            GameRecord.GetLevelName(ChallengeInfos.Instance.currentLevelOrder));
    }

    void OnVideoReward(AppEvent<string> evt) {
        this.isRewarded = true;
        // Clamps the retry count below the interstitial threshold N: with N = 5, a count of 4 or
        // more becomes 3, and a count of 2 is kept.
        if (GameRecord.ChallengeRetryCount >= ConfigController.GetChallengeInterstialLevelTimes() - 1)
            GameRecord.ChallengeRetryCount = ConfigController.GetChallengeInterstialLevelTimes() - 2;
    }

    void OnVideoLoaded(AppEvent evt) {
        // A late load only enables the button if the player hasn't tapped Yes yet and no reward is
        // pending.
        if (!this.isClickVideoBtn && !this.isRewarded)
            UpdateVideoStat(true);
    }

    private void UpdateVideoStat(bool isLoaded) {
        Debug.Log("+++ Update Video bool:" + isLoaded);
        // isLoaded false shows the spinner and disables the button; true shows the video icon and
        // enables it.
        this.shownWatchADLoading = !isLoaded;
        watchVideoBtn.gameObject.SetActive(true);
        watchVideoBtn.interactable = !shownWatchADLoading;
        watchVideoLoading.gameObject.SetActive(shownWatchADLoading);
        videoImage.gameObject.SetActive(!shownWatchADLoading);
        // The free revive hides the icon, spinner and label whatever isLoaded is.
        if (isShowReviveFirstTime)
        {
            Debug.Log("+++ Update Video -----");
            videoImage.gameObject.SetActive(false);
            watchVideoLoading.gameObject.SetActive(false);
            watchVideoTxt.gameObject.SetActive(false);
        }
        // Ad fill is reported only for a paid offer with a video available; both operands are
        // plain bools, so the non-short-circuit & gives the same result as &&.
        if (!isShowReviveFirstTime & isLoaded)
            PlatformUtils.ReportEvent(Tag, "ad_fill", "1");
    }

    void PlayVideoButtonAnim(Button buttonObject) {
        // Any running pulse is killed and the scale reset to 1, so only one sequence drives the
        // button and it starts from neutral.
        StopVideoButtonAnim(buttonObject);
        buttonObject.gameObject.transform.localScale = Vector3.one;
        videoBtnAnim = DOTween.Sequence();
        // One cycle waits 1.8s, then pulses twice to 1.1 and back (0.2s each way) with a 0.1s
        // pause after each pulse: 2.8s per loop, repeated forever by SetLoops(-1).
        videoBtnAnim.AppendInterval(1.8f);
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1.1f, 0.2f));
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1f, 0.2f));
        videoBtnAnim.AppendInterval(0.1f);
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1.1f, 0.2f));
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1f, 0.2f));
        videoBtnAnim.AppendInterval(0.1f);
        videoBtnAnim.SetLoops(-1);
    }

    void StopVideoButtonAnim(Button buttonObject) {
        // Acts on the stored sequence rather than buttonObject, and nulling the field lets it be
        // called repeatedly.
        if (videoBtnAnim != null) {
            videoBtnAnim.Kill();
            videoBtnAnim = null;
        }
    }

    bool ShowFreeReviveAtFirstTime() {
        // The preference defaults to true, so the free revive is offered until the timer below
        // clears it; the returned value is read before that happens.
        bool isFirstTime = CPlayerPrefs.GetBool("guide_challenge_revive_first_time", true);
        if (isFirstTime)
        {
            // One second later the guide mask appears and the preference is cleared, so later
            // showings fall back to the video offer.
            Timer.Schedule(1f, () =>
            {
                reviveGuideMask.gameObject.SetActive(true);
                CPlayerPrefs.SetBool("guide_challenge_revive_first_time", false);
            }, this);
        }
        return isFirstTime;
    }
    
    private void AddCoinsWithScore(int score, Vector3 position) {
    }

    private void OnCountDownCompleted()
    {
        // Pops the decline button in from zero scale over 0.3s.
        noBtn.transform.localScale = Vector3.zero;
        noBtn.gameObject.SetActive(true);
        noBtn.transform.DOScale(Vector3.one, 0.3f);
    }
    
    private void Update()
    {
        if (isCounting)
        {
            // Unscaled time keeps the countdown running even when Time.timeScale is 0; after 1s
            // the bar fills 3/4 = 0.75.
            countDownTime -= Time.unscaledDeltaTime;
            if (countDownTime <= 0)
            {
                // On reaching zero the time and fill are clamped to 0 and counting stops, so the
                // decline button appears only once.
                isCounting = false;
                countDownTime = 0;
                timeImage.fillAmount = 0;
                OnCountDownCompleted();
            }
            else
            {
                timeImage.fillAmount = countDownTime / MaxCountDownTime;    
            }
        }
    }
    void AddRemainingCount() {
        GameRecord.ChangeRemainingCount(dialogContext.ChallengeId, 1);
    }
}
