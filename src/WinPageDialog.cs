/*
 * Builds and runs the end-of-level page. Show reads the dialog context, works out the coin reward,
 * lays out the win panel (stars, coin text, next or replay buttons, a reward button offering a
 * gift, an optional community leaderboard) and starts the entrance tweens. Button handlers close
 * the page and move on through SceneNavigator; most of them return early while isButtonClickLocked
 * is set during the stage-upgrade guide. Video ad results arrive as dispatcher events: the
 * rewarded event only raises isRewarded, and the closed event then grants the gift chosen in
 * SetVideoButtonUI through OnGotGift. isChallenge picks the event names, so registration and
 * removal must see the same value.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Utils;

/// <summary>
/// dialogContext, supplied by the Dialog base, carries IsWin, StarCount, HistoryHighStar, GiftType,
/// EndDuration, IsRecordVideo and the other values read throughout this page.
/// </summary>
public class WinPageDialog : Dialog<WinPageDialogContext>
{
    /// <summary>
    /// Category passed to PlatformUtils.ReportEvent for the show, ad_click, ad_reward and ad_fill
    /// events of this page.
    /// </summary>
    private string Tag = "winpage";

    [SerializeField]
    public Button backBtn;

    [SerializeField]
    public Button retryBtn;

    [SerializeField]
    public GameObject leaderBoaderContainer;

    [SerializeField]
    public Button noAdsBtn;

    [SerializeField]
    public RectTransform titleContainer;

    [SerializeField]
    public RectTransform moreSolutionButton;

    [SerializeField]
    public RectTransform scrollContainer;

    [SerializeField]
    public RectTransform contentContainer;

    [SerializeField]
    public RectTransform shareContainer;

    [SerializeField]
    public RectTransform communityContainer;

    [SerializeField]
    public RectTransform communityBgContainer;

    [SerializeField]
    public Text navbarCoinText;

    [SerializeField]
    public Image noAdsMask;

    [SerializeField]
    private Image whiteGuideImage;

    [SerializeField]
    public Image videoBtnMask;

    [SerializeField]
    public Image navBarMask;

    [SerializeField]
    public Image stickStageGuideMask;

    [SerializeField]
    public Image communityHandGuideImg;

    [SerializeField]
    protected RectTransform panelArea;

    [SerializeField]
    protected RectTransform navBarTransform;

    [SerializeField]
    public ScrollRect scrollView;

    [Header("Win")]
    [SerializeField]
    protected RectTransform winContainer;

    [SerializeField]
    public Text statusText;

    [SerializeField]
    public Text levelText;

    [SerializeField]
    public StarArea starArea;

    [SerializeField]
    public Text coinRewardText;

    [SerializeField]
    public Image doubleCoinMaskImg;

    [SerializeField]
    public Image starProgress;

    [Header("buttonArea")]
    [SerializeField]
    protected RectTransform buttonAreaContainer;

    [SerializeField]
    public Image levelsBtn;

    [SerializeField]
    public Button nextLevelBtn;

    [SerializeField]
    public Button replayBtn;

    [SerializeField]
    public Text replayBtnText;

    [SerializeField]
    public Button rateUsBtn;

    [Header("Guide and next")]
    [SerializeField]
    private Button challengeGuideBtn;

    [SerializeField]
    private Image challengeIcon;

    [SerializeField]
    private Image redDotImage;

    [SerializeField]
    private Button smallNextBtn;

    /// <summary>
    /// Raised only on the video-watching branch of OnVideoClicked; LogAdFirebaseFunnelEvent sends
    /// its click_ad_next event only while this is true.
    /// </summary>
    private bool isClickAd;

    [SerializeField]
    protected Sprite homeStageGuideSprite;

    [SerializeField]
    protected Sprite stickGuideSprite;

    /// <summary>
    /// Set by SetChallengeGuide; OnChallengeGuideClicked uses it to choose between the challenge
    /// list and the home page.
    /// </summary>
    private bool isShowChallengeGuide;

    [Header("Video ad")]
    [SerializeField]
    public Button watchVideoBtn;

    [SerializeField]
    public Image videoImage;

    [SerializeField]
    public Image watchVideoLoading;

    [SerializeField]
    public Image scratchVideoImage;

    [SerializeField]
    public Image scratchVideoLoading;

    [SerializeField]
    public Text coinText;

    [SerializeField]
    public Image coinImageInVideoBtn;

    [SerializeField]
    public Button scratcherEntry;

    [SerializeField]
    public Image scratcherEntryVideoImage;

    [SerializeField]
    public Image limitMark;

    [SerializeField]
    public Image smallImage;

    [SerializeField]
    public Image discountImage;

    [SerializeField]
    private Text themeText;

    [SerializeField]
    private Text reminderTextInVideoBtn;

    [SerializeField]
    private GameObject flashShadow;

    [SerializeField]
    private GameObject luckySpinContainer;

    [SerializeField]
    private LuckySpinButton luckySpin;

    [SerializeField]
    protected ParticleSystem videoImageParticle;

    [Header("Float Video ad")]
    [SerializeField]
    public GameObject[] floatVideoAdPositions;

    [Header("Ball effect")]
    [SerializeField]
    public GameObject ballEffectContainer;

    /// <summary>
    /// Local x of the flash shadow, captured in SetVideoButtonUI before any tween moves it;
    /// PlayVideoButtonAnim sweeps the shadow to the mirrored position -x.
    /// </summary>
    private float startFlashShadowX;

    /// <summary>
    /// Written by UpdateVideoStat: true when the reward button is not free and no video is loaded.
    /// </summary>
    private bool shownWatchADLoading;

    /// <summary>
    /// Set by OnVideoReward and consumed by OnVideoClosed, which grants the gift only when it is
    /// true and then clears it, so a video closed before its reward grants nothing.
    /// </summary>
    private bool isRewarded;

    private bool isHintRewarded;

    /// <summary>
    /// Coins for this win from InitRewardCoinCount; doubled inside the entrance tween's callback
    /// when the double-coins feature is on.
    /// </summary>
    private int rewardCoin;

    /// <summary>
    /// Coins the Coin_240 gift grants; InitRewardCoinCount sets it to 240 for wins with one to
    /// three stars and leaves it 0 otherwise.
    /// </summary>
    private int videoRewardCoin;

    private bool isReplayAddOriginCoin;

    /// <summary>
    /// The gift the reward button offers; Coin_240 until SetVideoButtonUI replaces it, which
    /// happens only on a win.
    /// </summary>
    private GiftType mCurGiftType = GiftType.Coin_240;

    /// <summary>
    /// Copied from SceneNavigator.mIsChallenge in Show before SetNormalLevelUI registers listeners;
    /// the register and unregister methods branch on it, so both must see the same value.
    /// </summary>
    private bool isChallenge;

    [Header("Coin anim")]
    [SerializeField]
    public Transform target;

    [SerializeField]
    private Image coinImage;

    [SerializeField]
    protected Image watchAdCoinsAnimImage;

    [SerializeField]
    protected Text watchAdCoinsAnimText;

    private StarProgressSetter starProgressSetter;

    /// <summary>
    /// Hand prefab spawned under challengeGuideBtn when the guide fade ends; destroyed when the
    /// guide is hidden.
    /// </summary>
    private GameObject guideHand;

    private DG.Tweening.Sequence communityHandGuideSequence;

    /// <summary>
    /// Set when the guide is hidden, so a fade that completes afterwards does not spawn the hand.
    /// </summary>
    private bool isStopStageGuideHandAnim;

    private bool isShowStageUpgradeGuide;

    /// <summary>
    /// Set in Show when the stage-upgrade guide will appear and cleared when its fade completes;
    /// while set, most button handlers return at once.
    /// </summary>
    private bool isButtonClickLocked;

    /// <summary>
    /// Whether the reward button grants its gift without a video; set in SetRewardBtnUI and
    /// OnVideoClicked, cleared once a gift is granted.
    /// </summary>
    private bool isRewardBtnFree;

    [Header("community")]
    [SerializeField]
    public RectTransform headerRectTransform;

    /// <summary>
    /// Looping pulse on the red dot; killed before a new one starts and in OnDestroy.
    /// </summary>
    private DG.Tweening.Sequence redDotAnim;

    [SerializeField]
    public Button superiorBundleEntry;

    [SerializeField]
    public ParticleSystem superiorBundleParticleSystem;

    [SerializeField]
    protected ParticleSystem systemConfetti;

    /// <summary>
    /// Slide-out sequence started by OnVideoUploaded and killed in Close.
    /// </summary>
    private DG.Tweening.Sequence shareContainerTweener;

    /// <summary>
    /// Set once a gift is granted or the free spin opens; it blocks further presses in
    /// OnVideoClicked and stops OnVideoLoaded from re-arming the button.
    /// </summary>
    private bool isClickVideoBtn;

    [Header("Top Layer")]
    [SerializeField]
    protected WinPageTopLayer winPageTopLayer;

    /// <summary>
    /// The last leaderboard cell tapped; PlayVideo reads it either straight away or when
    /// WatchPlayBackDialog reports back through the watch_play_video event.
    /// </summary>
    private LeaderBoardCellInfo mLeaderBoardCellInfo;

    /// <summary>
    /// Leaderboard rows for this level, or null; the row count drives the community layout in
    /// SetCommunityUI and the moves in OnVideoUploaded.
    /// </summary>
    private List<LeaderBoardCellInfo> infos;

    /// <summary>
    /// Ball and ink colour picked in SetVideoButtonUI for the Ball, EffectBall and InkColor gifts
    /// and applied in OnGotGift.
    /// </summary>
    private BallType mSelectBallType;

    private InkColorType mSelectInkColorType;

    private UpgradeItem upgradeItem;

    /// <summary>
    /// Sequences that Close kills and clears.
    /// </summary>
    private List<DG.Tweening.Sequence> addInkAnimList = new List<DG.Tweening.Sequence>();

    /// <summary>
    /// Order matters here: isChallenge and isWin are read from the context before
    /// InitRewardCoinCount and SetNormalLevelUI use them, and SetNormalLevelUI registers the event
    /// listeners that OnDestroy later removes.
    /// </summary>
    public override void Show()
    {
        Debug.Log("+++ WinPageDialog Show");
        Evledex4Unity.Instance.ShowFullScreenAd("12");
        base.Show();
        IncreaseEventSystemDragThreshold();
        // Must precede SetNormalLevelUI, whose RegisterCallbackEvents picks event names by
        // isChallenge.
        isChallenge = SceneNavigator.mIsChallenge;
        isWin = dialogContext.IsWin;
        this.winContainer.gameObject.SetActive(isWin);
        this.backBtn.onClick.AddListener(OnBackClicked);
        this.retryBtn.onClick.AddListener(OnRestartClicked);
        this.noAdsBtn.onClick.AddListener(OnNoAdsClicked);
        // Depends on isWin set just above; on a loss both coin counts stay 0.
        InitRewardCoinCount();
        CoinSetter.isPositionRight = false;
        int displayLevel = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        // The no-ads button needs display level above 20, the stored flag on, and none of the
        // three purchases; at display level 20 it stays hidden whatever else holds.
        bool isShowVip = displayLevel > 20 && CPlayerPrefs.GetBool("no_ads_entery_in_win_page", false) && (!PlatformUtils.IsAdFreeUser()) && (!PlatformUtils.IsSuperiorBundleUnlocked()) && (!PlatformUtils.IsWeeklySubscribeUnlocked());
        noAdsBtn.gameObject.SetActive(isShowVip);
        SetNormalLevelUI(displayLevel);
        // Computed before the guide timer below so both the click lock and the delayed
        // ShowStageUpgradeGuide see the same value.
        isShowStageUpgradeGuide = IsShowStageUpgradeGuide(displayLevel) || ShouldShowStickmanUpgradeGuide(displayLevel);
        // With ShowGameCenter the stars are set without animation and the page goes straight to
        // the game center; PlayAnimOnShow, its coin callback and the click lock are skipped.
        if (dialogContext.ShowGameCenter)
        {
            starArea.SetStarCount(dialogContext.StarCount, ShowParticleAnim, false);
            goToGameCenter();
        }
        else
        {
            if (isShowStageUpgradeGuide)
            {
                // Released by the OnComplete of the guide fade in ShowStageUpgradeGuide.
                isButtonClickLocked = true;
            }

            PlayAnimOnShow();
        }

        // Waits 1 s, or 2 s when all three stars were earned, before the guide masks start fading
        // in.
        Timer.Schedule(dialogContext.StarCount != 3 ? 1f : 2f, delegate { ShowGuide(displayLevel); }, this);

        PlatformUtils.ReportEvent(Tag, "show", string.Empty);

        // The navbar coin text and its CoinSetter are both optional; when present the setter is
        // told the page name "win".
        if (navbarCoinText)
        {
            var coinSetter = navbarCoinText.GetComponent<CoinSetter>();
            if (coinSetter)
            {
                coinSetter.SetPageName("win");
            }
        }
    }

    private void ShowGuide(int displayLevel)
    {
        ShowStageUpgradeGuide(displayLevel);
    }

    /// <summary>
    /// Returns true only if the guide mask was showing, so OnBackClicked can spend one back press
    /// on hiding the guide instead of leaving the page.
    /// </summary>
    private bool HideStageUpgradeGuide()
    {
        if (stickStageGuideMask.gameObject.active)
        {
            stickStageGuideMask.gameObject.SetActive(false);
            if (guideHand)
            {
                Destroy(guideHand);
            }

            isStopStageGuideHandAnim = true;

            return true;
        }

        return false;
    }

    /// <summary>
    /// True only at display level 1 with the stickman stage on and the stored flag still false;
    /// once ShowStageUpgradeGuide sets that flag this returns false.
    /// </summary>
    private bool IsShowStageUpgradeGuide(int displayLevel)
    {
        return UserStrategy.IsShowStickmanStage() && (displayLevel == 1) && (!CPlayerPrefs.GetBool("is_show_stage_enrty_guide", false));
    }

    /// <summary>
    /// Returns false, so isShowStageUpgradeGuide rests on IsShowStageUpgradeGuide alone.
    /// </summary>
    private bool ShouldShowStickmanUpgradeGuide(int displayLevel)
    {
        return false;
    }

    /// <summary>
    /// Fades the guide mask and the navbar mask from alpha 0 to 0.8 over 0.8 s; on completion it
    /// spawns the hand unless the guide was hidden meanwhile, and releases the click lock. The
    /// stored flag is then set so the guide does not come back.
    /// </summary>
    private void ShowStageUpgradeGuide(int displayLevel)
    {
        if (isShowStageUpgradeGuide)
        {
            navBarMask.gameObject.SetActive(true);
            stickStageGuideMask.gameObject.SetActive(true);
            UnityUtil.SetAlpha(stickStageGuideMask, 0f);
            UnityUtil.SetAlpha(navBarMask, 0f);

            DG.Tweening.Sequence sequence = DG.Tweening.DOTween.Sequence();
            sequence
                .Append(stickStageGuideMask.DOFade(0.8f, 0.8f))
                .Join(navBarMask.DOFade(0.8f, 0.8f))
                .Play();

            sequence.OnComplete(delegate
            {
                if (!isStopStageGuideHandAnim)
                {
                    PlayHandGuideAnim();
                }
            
                isButtonClickLocked = false;
            });
            // Runs on unscaled time, so the fade finishes even if Time.timeScale is 0.
            sequence.SetUpdate(true);

            // Still true here because the flag it reads is written only below.
            if (IsShowStageUpgradeGuide(displayLevel))
            {
                CPlayerPrefs.SetBool("is_show_stage_enrty_guide", true);
            }
            else if (ShouldShowStickmanUpgradeGuide(displayLevel))
            {
                CPlayerPrefs.SetBool("is_show_stage_stick_upgrade_enrty_guide", true);
            }

            CPlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The hand becomes a child of challengeGuideBtn and is then moved 0.15 right and 0.6 up in
    /// world units from where the prefab placed it.
    /// </summary>
    private void PlayHandGuideAnim()
    {
        GameObject handPrefab = Resources.Load<GameObject>("Prefabs/Guides/HintGuideHand");
        guideHand = GameObject.Instantiate(handPrefab, challengeGuideBtn.transform);
        if (guideHand)
        {
            guideHand.transform.position = new Vector3(guideHand.transform.position.x + 0.15f, guideHand.transform.position.y + 0.6f, guideHand.transform.position.z);
        }
    }

    /// <summary>
    /// Listener registration happens for wins and losses alike; everything else runs only on a win.
    /// SetRewardBtnUI must run before the rate-us and bundle branches, which hide the video button
    /// it has just shown.
    /// </summary>
    private void SetNormalLevelUI(int displayLevel)
    {
        Debug.Log("+++ WinPageDialog SetNormalLevelUI");

        this.winContainer.gameObject.SetActive(isWin);
        this.buttonAreaContainer.gameObject.SetActive(true);

        RegisterCallbackEvents();

        if (isWin)
        {
            Reg.icClickRetry = false;
            SetStarStatus();
            updateCurrentLevelStar(dialogContext.StarCount);
            this.levelText.text = string.Format("LEVEL {0}", displayLevel);
            this.coinText.text = string.Format("+{0}", videoRewardCoin);
            // The text shows twice rewardCoin while rewardCoin itself is doubled later in
            // PlayAnimOnShow's callback, so shown and granted coins match: a first 3-star clear
            // shows +48 and adds 48.
            if (UserStrategy.IsDoubleCoinsFuncEnable())
            {
                this.coinRewardText.text = string.Format("+{0}", rewardCoin * 2);
                doubleCoinMaskImg.gameObject.SetActive(true);
            }
            else
            {
                this.coinRewardText.text = string.Format("+{0}", rewardCoin);
            }
            // Hidden when there are no coins, such as a replay that earns no new star.
            this.coinRewardText.gameObject.SetActive(rewardCoin > 0);
            this.levelsBtn.gameObject.SetActive(dialogContext.StarCount == 3);

            // Under three stars the replay button retries the level and shows its label; at three
            // stars it opens the level list and the label is hidden.
            if (dialogContext.StarCount < 3)
            {
                this.replayBtn.onClick.AddListener(OnRestartClicked);
                this.replayBtnText.gameObject.SetActive(true);
            }
            else
            {
                this.replayBtn.onClick.AddListener(OnLevelListClicked);
                this.replayBtnText.gameObject.SetActive(false);
            }

            ShowNotificationGuide(displayLevel);

            SetChallengeGuide(displayLevel);

            this.nextLevelBtn.onClick.AddListener(OnNextLevelClicked);
            this.smallNextBtn.onClick.AddListener(OnNextLevelClicked);
            this.challengeGuideBtn.onClick.AddListener(OnChallengeGuideClicked);
            this.watchVideoBtn.onClick.AddListener(OnVideoClicked);

            SetRewardBtnUI();

            // Rate-us takes precedence over the bundle entry; either one replaces the video
            // button.
            if (UserStrategy.IsShowRateGuide())
            {
                this.watchVideoBtn.gameObject.SetActive(false);
                this.rateUsBtn.gameObject.SetActive(true);
                this.rateUsBtn.onClick.AddListener(OnRateUsClicked);
            }
            else if (UserStrategy.IsShowFloatSuperBundle())
            {
                this.watchVideoBtn.gameObject.SetActive(false);
                this.superiorBundleEntry.gameObject.SetActive(true);
                superiorBundleEntry.onClick.AddListener(OnVIPEntryClicked);
                CPlayerPrefs.RecordSuperBundleEntryShowCount();
                PlayVideoButtonAnim(this.superiorBundleEntry);

                if (superiorBundleParticleSystem)
                {
                    superiorBundleParticleSystem.gameObject.SetActive(true);
                    superiorBundleParticleSystem.Play();
                }

                PlatformUtils.ReportRealTimeEvent("super_bundle", "win_button", "show");
            }

            // The bar first shows 0 stars, then after StarCount × 0.2 + 0.1 seconds (0.7 s for
            // three stars) the chapter's real star total, both out of the stars needed to unlock
            // the next chapter.
            starProgressSetter = starProgress.GetComponent<StarProgressSetter>();
            if (starProgressSetter != null)
            {
                starProgressSetter.UpdateProgressInfo(true, 0, GameRecord.CurrentChapter.unlockNextChapterStarNum);
                Timer.Schedule(dialogContext.StarCount * 0.2f + 0.1f, delegate { starProgressSetter.UpdateProgressInfo(true, GameRecord.CurrentChapter.Star, GameRecord.CurrentChapter.unlockNextChapterStarNum); }, this);
            }

            // Height scaled to a 1080-pixel width in integer maths: 1080×1920 gives 1920 and is
            // left alone, 1536×2048 gives 1440 and loses 180 units of content height.
            if ((Screen.height * 1080 / Screen.width) <= 1440)
            {
                contentContainer.sizeDelta = new Vector2(contentContainer.sizeDelta.x, contentContainer.sizeDelta.y - 180f);
            }

            // Without the community the scroll view cannot scroll vertically and the community
            // block is hidden.
            if (UserStrategy.ShouldShowCommunity())
            {
                SetCommunityUI();
            }
            else
            {
                this.scrollView.vertical = false;
                this.communityContainer.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 0 or 1 star reads GOOD, 2 GREAT, 3 PERFECT; a count above 3 leaves the text as it was.
    /// </summary>
    private void SetStarStatus()
    {
        if (dialogContext.StarCount <= 1)
        {
            statusText.text = "GOOD";
        }
        else if (dialogContext.StarCount <= 2)
        {
            statusText.text = "GREAT";
        }
        else if (dialogContext.StarCount <= 3)
        {
            statusText.text = "PERFECT";
        }
    }

    /// <summary>
    /// Removes the dispatcher listeners using the current isChallenge, then kills the red-dot pulse
    /// and the video button pulse and drops the scroll listeners.
    /// </summary>
    private void OnDestroy()
    {
        UnRegisterCallbackEvents();

        if (redDotAnim != null)
        {
            redDotAnim.Kill();
            redDotAnim = null;
        }

        StopVideoButtonAnim();

        scrollView.onValueChanged.RemoveAllListeners();
    }

    /// <summary>
    /// The Escape key takes the same path as the back button, so the click lock and the
    /// guide-hiding rule apply to it too.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            OnBackClicked();
    }

    public override bool Closable()
    {
        return false;
    }

    /// <summary>
    /// Kills the entrance, share and ink sequences and clears the listeners of the seven buttons
    /// below before the base close; the recorded play video is deleted last.
    /// </summary>
    public override void Close()
    {
        
        if (tweener != null)
        {
            tweener.Kill();
            tweener = null;
        }

        if (shareContainerTweener != null)
        {
            shareContainerTweener.Kill();
            shareContainerTweener = null;
        }

        if (addInkAnimList.Count > 0)
        {
            foreach (DG.Tweening.Sequence anim in addInkAnimList)
            {
                anim.Kill();
            }

            addInkAnimList.Clear();
        }

        backBtn.onClick.RemoveAllListeners();
        retryBtn.onClick.RemoveAllListeners();
        nextLevelBtn.onClick.RemoveAllListeners();
        smallNextBtn.onClick.RemoveAllListeners();
        challengeGuideBtn.onClick.RemoveAllListeners();
        replayBtn.onClick.RemoveAllListeners();
        watchVideoBtn.onClick.RemoveAllListeners();

        base.Close();

        // The recording that OnPlaybackClicked, OnUploadVideoClicked and goToGameCenter point at
        // is removed once the page closes.
        PlatformUtils.DeleteSharedVideoFile(ImageUtil.GetVideoFilePath());
    }

    /// <summary>
    /// The community, upload and next-level events are listened to only outside challenge mode; the
    /// challenge-guide close event in both modes. UnRegisterCallbackEvents mirrors this exactly.
    /// </summary>
    private void RegisterCallbackEvents()
    {
        RegisterAdsCallbackEvents();

        if (!isChallenge)
        {
            Reg.EventDispatcher.AddEventListener<AppEvent<WatchCommunityEventType>>("watch_play_video", OnWatchPlayBackVideo);
            Reg.EventDispatcher.AddEventListener<AppEvent> ("video_uploaded", OnVideoUploaded);
            Reg.EventDispatcher.AddEventListener<AppEvent>("go_next_level", GoNextLevel);
        }

        Reg.OnChallengeGuideDialogClose.AddListener(OnChallengeGuideDialogClose);
    }

    /// <summary>
    /// Ad events are keyed by placement: the double placement outside challenge mode and the
    /// challenge placement inside it, matching AppHintRewardAd.Double and
    /// AppHintRewardAd.ChallengeMode chosen in OnVideoClicked.
    /// </summary>
    private void RegisterAdsCallbackEvents()
    {
        if (!isChallenge)
        {
            Reg.EventDispatcher.AddEventListener<AppEvent<string>>("doubleVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.AddEventListener<AppEvent>("doubleVideoLoaded", OnVideoLoaded);
            Reg.EventDispatcher.AddEventListener<AppEvent>("doubleVideoClosed", OnVideoClosed);
        }
        else
        {
            Reg.EventDispatcher.AddEventListener<AppEvent<string>>("challengeVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.AddEventListener<AppEvent>("challengeVideoLoaded", OnVideoLoaded);
            Reg.EventDispatcher.AddEventListener<AppEvent>("challengeVideoClosed", OnVideoClosed);
        }
    }

    /// <summary>
    /// Must run with the same isChallenge as registration, or the listeners added under the other
    /// names stay attached.
    /// </summary>
    private void UnRegisterCallbackEvents()
    {
        UnRegisterAdsCallbackEvents();

        if (!isChallenge)
        {
            Reg.EventDispatcher.RemoveEventListener<AppEvent<WatchCommunityEventType>>("watch_play_video", OnWatchPlayBackVideo);
            Reg.EventDispatcher.RemoveEventListener<AppEvent> ("video_uploaded", OnVideoUploaded);
            Reg.EventDispatcher.RemoveEventListener<AppEvent>("go_next_level", GoNextLevel);
        }

        Reg.OnChallengeGuideDialogClose.RemoveListener(OnChallengeGuideDialogClose);
    }

    private void UnRegisterAdsCallbackEvents()
    {
        if (!isChallenge)
        {
            Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("doubleVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.RemoveEventListener<AppEvent>("doubleVideoLoaded", OnVideoLoaded);
            Reg.EventDispatcher.RemoveEventListener<AppEvent>("doubleVideoClosed", OnVideoClosed);
        }
        else
        {
            Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("challengeVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeVideoLoaded", OnVideoLoaded);
            Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeVideoClosed", OnVideoClosed);
        }
    }

    /// <summary>
    /// Kills any running pulse, resets the scale, then loops forever: 0.8 s wait, 1 to 1.1 and back
    /// (0.2 s each), 0.1 s, the same pulse again, 0.1 s, for 1.8 s per loop. The parameter hides
    /// the field of the same name.
    /// </summary>
    private void PlayRedDotAnim(Image redDotImage)
    {
        if (redDotAnim != null)
        {
            redDotAnim.Kill();
            redDotAnim = null;
        }

        redDotImage.gameObject.transform.localScale = Vector3.one;
        redDotAnim = DG.Tweening.DOTween.Sequence();
        redDotAnim.AppendInterval(0.8f);
        redDotAnim.Append(redDotImage.gameObject.transform.DOScale(1.1f, 0.2f));
        redDotAnim.Append(redDotImage.gameObject.transform.DOScale(1f, 0.2f));
        redDotAnim.AppendInterval(0.1f);
        redDotAnim.Append(redDotImage.gameObject.transform.DOScale(1.1f, 0.2f));
        redDotAnim.Append(redDotImage.gameObject.transform.DOScale(1f, 0.2f));
        redDotAnim.AppendInterval(0.1f);
        redDotAnim.SetLoops(-1);
    }

    private bool isWin;
    /// <summary>
    /// The entrance sequence; MoveUpFromOutScreenAnim and MoveDownHeaderLineFromOutScreenAnim join
    /// onto it, so it must exist before they run.
    /// </summary>
    private DG.Tweening.Sequence tweener;

    /// <summary>
    /// The panel fades in over 0.3 s while the navbar drops from 400 to 0 over 0.4 s. On a win the
    /// content blocks rise 800 units into place in the same group, then the coin callback runs
    /// after that group ends.
    /// </summary>
    private void PlayAnimOnShow()
    {
        Image panelImage = panelArea.GetComponent<Image>();
        UnityUtil.SetAlpha(panelImage, 0f);

        navBarTransform.anchoredPosition = new Vector2(navBarTransform.anchoredPosition.x, 400);

        tweener = DG.Tweening.DOTween.Sequence();
        tweener.Append(panelImage.DOFade(1f, 0.3f)).Join(navBarTransform.DOAnchorPosY(0f, 0.4f));

        if (isWin)
        {
            MoveUpFromOutScreenAnim(shareContainer);
            MoveUpFromOutScreenAnim(titleContainer);
            MoveUpFromOutScreenAnim(moreSolutionButton);
            MoveUpFromOutScreenAnim(communityBgContainer);

            // Same rise as MoveUpFromOutScreenAnim, done inline because the leaderboard is held as
            // a GameObject.
            RectTransform leaderboardContainerRect = leaderBoaderContainer.GetComponent<RectTransform>();
            leaderboardContainerRect.anchoredPosition -= new Vector2(0, 800);
            tweener.Join(leaderboardContainerRect.DOAnchorPosY(leaderboardContainerRect.anchoredPosition.y + 800f, 0.4f).SetEase(Ease.OutBack));

            if (rewardCoin > 0)
            {
                // Appended, so it runs after every joined tween above has finished, about 0.4 s
                // in.
                tweener.AppendCallback(delegate
                {
                    if (UserStrategy.IsDoubleCoinsFuncEnable())
                    {
                        // The single doubling that matches the +rewardCoin×2 text set in
                        // SetNormalLevelUI.
                        rewardCoin = rewardCoin * 2;
                    }

                    AddCoinsAnimation.AddCoins(rewardCoin, coinImage.transform.position, true);
                });
            }

            // The video button pulse starts only outside tutorial levels, when the gift manager
            // allows the button, and when a video is loaded or the gift is a scratch card, which
            // pulses the scratcher entry instead.
            if ((!GameRecord.IsTutorialLevel(GameRecord.CurrentLevel)) && (GiftManager.Instance.IsShowWinpageVideoButton()))
            {
                if (AppHintRewardAd.Double.IsLoadedWhenShow() || (mCurGiftType == GiftType.ScratchCard))
                {
                    PlayVideoButtonAnim((mCurGiftType != GiftType.ScratchCard) ? watchVideoBtn : scratcherEntry);
                    if (nextLevelBtn.gameObject.activeSelf)
                    {
                        PlayButtonFadeAndScaleAnim(nextLevelBtn);
                    }
                }
            }

            starArea.SetStarCount(dialogContext.StarCount, ShowParticleAnim, true);
        }

        // The whole entrance ignores Time.timeScale.
        tweener.SetUpdate(true);
    }

    /// <summary>
    /// The button needs a CanvasGroup. Both tweens are joined onto an empty sequence, so they start
    /// together after the same delay and run 0.5 s from scale 0 and alpha 0.
    /// </summary>
    private void PlayButtonFadeAndScaleAnim(Button button)
    {
        button.transform.localScale = Vector3.zero;
        CanvasGroup canvasGroup = button.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0f;

        DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();
        float delay = 0.2f;
        if ((!GameRecord.IsTutorialLevel(GameRecord.CurrentLevel)) && (GiftManager.Instance.IsShowWinpageVideoButton()))
        {
            // With the video button in play the delay is 1 + 0.2 per star, 1.6 s for three stars;
            // otherwise 0.2 s.
            delay = 1f + dialogContext.StarCount * 0.2f;
        }

        seq
            .Join(canvasGroup.DOFade(1f, 0.5f).SetDelay(delay))
            .Join(button.transform.DOScale(1f, 0.5f).SetDelay(delay));
        seq.SetUpdate(true);
    }

    /// <summary>
    /// Passed to StarArea.SetStarCount as its callback; it has no body.
    /// </summary>
    private void ShowParticleAnim()
    {
    }

    /// <summary>
    /// Starts the header its own height plus 800 above, then tweens it to y 293 inside the entrance
    /// sequence, so tweener must already exist.
    /// </summary>
    private void MoveDownHeaderLineFromOutScreenAnim()
    {
        headerRectTransform.anchoredPosition = new Vector2(headerRectTransform.anchoredPosition.x, headerRectTransform.sizeDelta.y + 800);
        tweener.Join(headerRectTransform.DOAnchorPosY(293f, 0.4f).SetEase(Ease.OutBack));
    }

    /// <summary>
    /// Shifts the block 800 down and tweens it back to where it was: y -100 goes to -900, then
    /// rises to -100 with an OutBack ease.
    /// </summary>
    private void MoveUpFromOutScreenAnim(RectTransform rectTransform)
    {
        rectTransform.anchoredPosition -= new Vector2(0, 800);
        tweener.Join(rectTransform.DOAnchorPosY(rectTransform.anchoredPosition.y + 800f, 0.4f).SetEase(Ease.OutBack));
    }

    /// <summary>
    /// Adds one leaderboard row per info, each tap going to OnItemClicked, then sizes the block at
    /// 200 units per row. With a recorded video and 3 rows: more-solution button at -400 - 600 =
    /// -1000, block height 600 + 600 + 100 = 1300, background 1200.
    /// </summary>
    private void SetCommunityUI()
    {
        communityContainer.gameObject.SetActive(true);
        infos = Community.CommunityDataHelper.GetLeaderBoardCellInfos(GameRecord.GetRealLevelId(GameRecord.CurrentLevel));

        if (infos != null)
        {
            foreach (LeaderBoardCellInfo info in infos)
            {
                LeaderBoardElement item = Resources.Load<LeaderBoardElement>("Prefabs/LeaderBoardItem");
                if (item != null)
                {
                    LeaderBoardElement boardElement = Instantiate(item, leaderBoaderContainer.transform);
                    boardElement.SetElementInfo(info);
                    boardElement.RegisterClickListener(OnItemClicked);
                }
            }
        }

        // Without a recorded video the share block is hidden and both bases shrink by 200 (-200
        // and 400).
        int moreSolutionButtonY = -400;
        int communityContainerHeight = 600;

        if (dialogContext.IsRecordVideo)
        {
            shareContainer.gameObject.SetActive(true);
        }
        else
        {
            moreSolutionButtonY = -200;
            communityContainerHeight = 400;
            shareContainer.gameObject.SetActive(false);
        }

        moreSolutionButton.anchoredPosition = new Vector2(moreSolutionButton.anchoredPosition.x, moreSolutionButtonY - (infos == null ? 0 : 200 * infos.Count));

        RectTransform leaderboardContainerRect = leaderBoaderContainer.GetComponent<RectTransform>();
        leaderboardContainerRect.anchoredPosition = new Vector2(leaderboardContainerRect.anchoredPosition.x, moreSolutionButtonY);

        communityContainer.sizeDelta = new Vector2(communityContainer.sizeDelta.x, communityContainerHeight + (infos == null ? 0 : 200 * infos.Count) + 100);

        // Tall screens gain 180 content units: 1080×2340 gives 2340, above 1920.
        if ((Screen.height * 1080 / Screen.width) > 1920)
        {
            contentContainer.sizeDelta = new Vector2(contentContainer.sizeDelta.x, contentContainer.sizeDelta.y + 180f);
        }

        communityBgContainer.sizeDelta = new Vector2(communityBgContainer.sizeDelta.x, communityContainer.sizeDelta.y - 100);

        // The scroll area spans the content plus the community block, so it is set after both
        // sizes are final.
        scrollContainer.sizeDelta = new Vector2(scrollContainer.sizeDelta.x, contentContainer.sizeDelta.y + communityContainer.sizeDelta.y);
    }

    /// <summary>
    /// The cell is stored first because playback may happen later, when WatchPlayBackDialog reports
    /// through watch_play_video.
    /// </summary>
    private void OnItemClicked(LeaderBoardCellInfo leaderBoardCellInfo)
    {
        mLeaderBoardCellInfo = leaderBoardCellInfo;
        if (IsFreeAccessCommunityResource())
        {
            PlayVideo();
        }
        else
        {
            DialogUtil.ShowDialogWithContext("WatchPlayBackDialog", new WatchPlayBackDialogContext(WatchCommunityEventType.PlayVideo));
        }

        UserBehaviorUtil.TrackUserBehavior("win", "watch_video", true);
    }

    /// <summary>
    /// Free when the display level is at or below the configured free level or the play earned
    /// three stars: with a configured 10, level 12 at two stars is not free.
    /// </summary>
    private bool IsFreeAccessCommunityResource()
    {
        return GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) <= ConfigController.GetFreeWatchCommunityLevel() || dialogContext.StarCount == 3;
    }

    /// <summary>
    /// Answer from WatchPlayBackDialog after the player paid; only heard outside challenge mode.
    /// GoToCommunity goes through OnShareClicked, so the click lock still applies.
    /// </summary>
    private void OnWatchPlayBackVideo(AppEvent<WatchCommunityEventType> evt)
    {
        if (evt == null)
        {
            return;
        }

        if (evt.data == WatchCommunityEventType.PlayVideo)
        {
            PlayVideo();
        }
        else if (evt.data == WatchCommunityEventType.GoToCommunity)
        {
            OnShareClicked();
        }
    }

    /// <summary>
    /// Plays the URL of the cell stored by OnItemClicked.
    /// </summary>
    private void PlayVideo()
    {
        PlatformUtils.PlayVideo(mLeaderBoardCellInfo.VideoUrl);
        // 记录一次点击
        PlatformUtils.RecordVideoViewCount(mLeaderBoardCellInfo.AnswerId);
    }

    /// <summary>
    /// The share block slides right by half the screen plus half its own width over 1.2 s: 1080
    /// wide with a 900-wide block moves 540 + 450 = 990. Then, over 0.5 s, the leaderboard takes
    /// the share block's old y and the more-solution button rises by its height plus 40.
    /// </summary>
    private void OnVideoUploaded(AppEvent evt)
    {
        shareContainerTweener = DG.Tweening.DOTween.Sequence();
        float shareContainerPosY = shareContainer.anchoredPosition.y;
        float moreSolutionButtonPosOffsetY = shareContainer.sizeDelta.y + 40;
        shareContainerTweener.Join(shareContainer.DOAnchorPosX(shareContainer.anchoredPosition.x + (Screen.width / 2) + (shareContainer.sizeDelta.x / 2), 1.2f).SetEase(Ease.OutBack));

        DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();

        // The leaderboard moves only when it has rows; the button moves in every case.
        if (infos != null && infos.Count > 0)
        {
            RectTransform leaderboardContainerRect = leaderBoaderContainer.GetComponent<RectTransform>();
            seq.Append(leaderboardContainerRect.DOAnchorPosY(shareContainerPosY, 0.5f));
        }

        seq.Join(moreSolutionButton.DOAnchorPosY(moreSolutionButton.anchoredPosition.y + moreSolutionButtonPosOffsetY, 0.5f));

        shareContainerTweener.Append(seq);
    }

    public void OnShopClicked()
    {
        if (isButtonClickLocked)
        {
            return;
        }

        DialogUtil.ShowDialog("ShopDialog");
    }

    /// <summary>
    /// The button is disabled so the rating and the 50-coin reward happen once; the coins fly half
    /// a second later.
    /// </summary>
    private void OnRateUsClicked()
    {
        if (isButtonClickLocked)
        {
            return;
        }

        this.rateUsBtn.interactable = false;
        UserStrategy.RecordRateBtnClicked();
        PlatformUtils.RecordGameWinForRating();
        PlatformUtils.ShowRatingIfNecessary();
        Timer.Schedule(0.5f, delegate { PlayRewardCoinsAnim(50); }, this);
        UserBehaviorUtil.TrackUserBehavior("win", "rateus", true);
    }

    /// <summary>
    /// The first back press while the upgrade guide shows only hides it; the next one closes the
    /// page before navigating back.
    /// </summary>
    private void OnBackClicked()
    {
        Debug.Log("+++WinPageDialog_OnBackClicked");
        if (isButtonClickLocked)
        {
            return;
        }

        if (HideStageUpgradeGuide())
        {
            return;
        }

        Close();
        SceneNavigator.GoBack();
        LogAdFirebaseFunnelEvent();
        UserBehaviorUtil.TrackUserBehavior("win", "back", true);
    }

    /// <summary>
    /// Goes through OnReplayClicked, which checks the lock again, then logs the funnel event.
    /// </summary>
    private void OnRestartClicked()
    {
        if (isButtonClickLocked)
        {
            return;
        }
        OnReplayClicked();
        LogAdFirebaseFunnelEvent();
        UserBehaviorUtil.TrackUserBehavior("win", "retry", true);
    }

    private void OnNoAdsClicked()
    {
        if (isButtonClickLocked)
        {
            return;
        }

        DialogUtil.ShowDialog("SuperiorBundleDialog");
        PlatformUtils.ReportRealTimeEvent("vip", "win", "click");
        LogAdFirebaseFunnelEvent();
        UserBehaviorUtil.TrackUserBehavior("win", "vip", true);
    }

    private void OnShareClicked()
    {
        if (isButtonClickLocked)
        {
            return;
        }
        SoundHelper.Button();
        UserStrategy.VisitCommunity();
        goToGameCenter();
    }

    private void OnLevelListClicked()
    {
        if (isButtonClickLocked)
        {
            return;
        }
        SoundHelper.Button();

        SceneNavigator.GotoLevelList(false, GameRecord.CurrentLevel);

        this.Close();
    }

    /// <summary>
    /// Closes the page, reloads the current level passing whether a hint was shown, then records a
    /// failure for the level.
    /// </summary>
    private void OnReplayClicked()
    {
        if (isButtonClickLocked)
        {
            return;
        }
        Close();
        SceneNavigator.RefreshLevel(GameRecord.CurrentLevel, GameController.Instance.hasShownHint());
        UserStrategy.RecordCurLevelFailureTimes(true);
    }

    /// <summary>
    /// The entry is hidden and its pulse and particles stopped once the bundle dialog opens, so it
    /// does not reappear on this page.
    /// </summary>
    private void OnVIPEntryClicked()
    {
        if (isButtonClickLocked)
        {
            return;
        }
        DialogUtil.ShowDialog("SuperiorBundleDialog");
        this.superiorBundleEntry.gameObject.SetActive(false);
        StopVideoButtonAnim();
        PlatformUtils.ReportRealTimeEvent("vip", "win_button", "click");
        UserBehaviorUtil.TrackUserBehavior("win", "win_vip_entry", true);
    }

    /// <summary>
    /// Unlike most handlers it does not check the click lock; it hides the guide first. The level
    /// name is read before the level number changes.
    /// </summary>
    private void OnChallengeGuideClicked()
    {
        HideStageUpgradeGuide();

        if (isShowChallengeGuide)
        {
            string levelName = GameRecord.GetLevelName(GameRecord.CurrentLevel);
            Close();
            SceneNavigator.mIsChallenge = true;
            SceneNavigator.GotoChallengeList(true);
            PlatformUtils.ReportEvent("ch_entry", "win_page_guide", levelName);
            UserBehaviorUtil.TrackUserBehavior("win", "win_challenge", true);
        }
        else
        {
            Close();
            SceneNavigator.GoHome();
        }

        LogAdFirebaseFunnelEvent();
        // Runs after navigation in both branches, advancing the current level by one.
        GameRecord.CurrentLevel += 1;
    }

    /// <summary>
    /// Retry and hint counts are read before navigation and Close, then sent with the next event at
    /// the end.
    /// </summary>
    private void OnNextLevelClicked()
    {
        if (isButtonClickLocked)
        {
            return;
        }

        string levelName = GameRecord.GetLevelName(GameRecord.CurrentLevel);
        int displayLevel = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        int retryCount = UserBehaviour.Instance.GetRetryCount(displayLevel);
        int useHintCount = UserBehaviour.Instance.GetUseHintCount(displayLevel);

        //回到首页
        if (GameRecord.CurrentLevel + 1 > GameRecord.MaxLevelCount)
        {
            // Example: with 100 levels, finishing level 100 gives 101 > 100 and opens the chapter
            // list.
            SceneNavigator.GotoChapterList(true);
        }
            //从最后一关进入下一个chapter
        else if (!GameRecord.IsTutorialLevel(GameRecord.CurrentLevel) && GameRecord.CurrentLevel == GameRecord.CurrentChapter.GetLastLevel())
        {
            ChapterClearDialog.ShowForChapter(GameRecord.CurrentChapter);
            Reg.isShowNewChapterInfo = true;
            GameRecord.retryCount = 0;
        }
        else
        {
            // With an ending, show_ending is dispatched and the next level is loaded after
            // EndDuration seconds of real time.
            if (dialogContext.EndDuration > 0)
            {
                Reg.EventDispatcher.DispatchEvent(new AppEvent("show_ending"));
                // Owned by TransitionHelper.Instance, which lives across scene loads, rather than
                // by this page, which closes just below.
                Timer.ScheduleRealtime(dialogContext.EndDuration, delegate
                {
                    SceneNavigator.GotoLevel(GameRecord.CurrentLevel + 1, true);
                }, TransitionHelper.Instance);
            }
            else
            {
                SceneNavigator.GotoLevel(GameRecord.CurrentLevel + 1, true);
            }
        }

        Close();
        LogAdFirebaseFunnelEvent();
        UserBehaviorUtil.TrackUserBehavior("win", "next", true);

        // The stats read at the top still describe the level just won.
        string eventName = "next";
        JSONObject jsonObject = new JSONObject();
        jsonObject.Add("level_name", levelName);
        jsonObject.Add("retry_times", retryCount);
        jsonObject.Add("use_hint_count", useHintCount);
        jsonObject.Add("coin_volume", GameRecord.CoinsVolume);
        FirebaseAnalyticsUtil.SendEvent(eventName, jsonObject.ToString());
    }

    /// <summary>
    /// Heard in both modes and not blocked by the click lock; loads the next level and closes the
    /// page.
    /// </summary>
    public void OnChallengeGuideDialogClose()
    {
        SceneNavigator.GotoLevel(GameRecord.CurrentLevel + 1, true);
        Close();
    }

    /// <summary>
    /// Marks the current level won before loading the next; past the last level it only opens the
    /// chapter list.
    /// </summary>
    private void OnSkipLevelClicked()
    {
        //回到首页
        if (GameRecord.CurrentLevel + 1 > GameRecord.MaxLevelCount)
        {
            SceneNavigator.GotoChapterList(true);
        }
            //进入下一个level
        else
        {
            GameRecord.Win(GameRecord.CurrentLevel);
            SceneNavigator.GotoLevel(GameRecord.CurrentLevel + 1, true);
        }

        Close();
    }

    /// <summary>
    /// Plays the local recording of this play, the file Close deletes.
    /// </summary>
    public void OnPlaybackClicked()
    {
        PlatformUtils.PlayVideo(ImageUtil.GetVideoFilePath());
        UserBehaviorUtil.TrackUserBehavior("win", "play_back", true);
    }

    public void OnUploadVideoClicked()
    {
        PlatformUtils.UploadVideo(ImageUtil.GetVideoFilePath(), GameRecord.CurrentLevel, Reg.isWin, dialogContext.UsedInkVolume, dialogContext.StarCount);
        UserBehaviorUtil.TrackUserBehavior("win", "upload_video", true);
    }

    /// <summary>
    /// The same free-access rule as leaderboard taps; the paid path comes back through
    /// watch_play_video with GoToCommunity.
    /// </summary>
    public void OnGetMoreSolutionClicked()
    {
        Debug.Log("+++WinPageDialog_OnGetMoreSolutionClicked");

        if (IsFreeAccessCommunityResource())
        {
            OnShareClicked();
        }
        else
        {
            DialogUtil.ShowDialogWithContext("WatchPlayBackDialog", new WatchPlayBackDialogContext(WatchCommunityEventType.GoToCommunity));
        }

        UserBehaviorUtil.TrackUserBehavior("win", "more_solution", true);
    }

    /// <summary>
    /// Sent from back, restart, no-ads, challenge-guide and next only after the video path set
    /// isClickAd; view_id is fixed at 7.
    /// </summary>
    private void LogAdFirebaseFunnelEvent()
    {
        if (isClickAd)
        {
            string levelName = GameRecord.GetLevelName(GameRecord.CurrentLevel);
            int displayLevel = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
            int retryCount = UserBehaviour.Instance.GetRetryCount(displayLevel);
            int useHintCount = UserBehaviour.Instance.GetUseHintCount(displayLevel);

            string eventName = "click_ad_next";
            JSONObject jsonObject = new JSONObject();
            jsonObject.Add("level_name", levelName);
            jsonObject.Add("coin_volume", GameRecord.CoinsVolume);
            jsonObject.Add("use_hint_count", useHintCount);
            jsonObject.Add("retry_times", retryCount);
            jsonObject.Add("view_id", 7);
            FirebaseAnalyticsUtil.SendEvent(eventName, jsonObject.ToString());
        }
    }

    /// <summary>
    /// A press after a gift was granted is ignored. At display level 5 with the box gift the spin
    /// dialog opens at once without a video and the buttons are removed; otherwise a video is
    /// requested and its callback grants the gift through VideoCallback_Spin.
    /// </summary>
    private void OnVideoClicked()
    {
        Debug.Log("+++ WinPageDialog OnVideoClicked");
        isRewardBtnFree = true;
        if (isClickVideoBtn)
        {
            Debug.Log("+++ WinPageDialog OnVideoClicked isClickVideoBtn = true");
            return;
        }

        if (!isRewardBtnFree)
        {
            SoundHelper.Button();

            AppHintRewardAd rewardAd = !isChallenge ? AppHintRewardAd.Double : AppHintRewardAd.ChallengeMode;
            VideoController.Instance.TryLookVideo(rewardAd);

            isClickAd = true;
            CPlayerPrefs.RecordRewardedAdViewCount();
            LogReward();
            PlatformUtils.ReportEvent(Tag, "ad_click", isWin ? "1" : "0");
            return;
        }

        // Example: display level 5 with SpinReward_Box; the same level with Coin_240 goes on to
        // the video.
        if (GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) == 5 && mCurGiftType == GiftType.SpinReward_Box)
        {
            isClickVideoBtn = true;
            DialogUtil.ShowDialogWithContext("SpinRewardDialog", new SpinRewardDialogContext(true, true));
            CPlayerPrefs.SetFreeSpinRewardUsed(true);
            LogGuideReward();
            isRewardBtnFree = false;
            watchVideoBtn.gameObject.SetActive(false);
            scratcherEntry.gameObject.SetActive(false);
            StopVideoButtonAnim();
            CPlayerPrefs.RecordRewardedAdViewCount();
            return;
        }

        Evledex4Unity.Instance.ShowVideoAd("18");
        AdVedioCallBack.Instance.SetCallback(delegate
        {
            VideoCallback_Spin();
        });
    }

    /// <summary>
    /// Reports the click under the gift's tag, then sends reward_btn with the level stats and the
    /// same tag.
    /// </summary>
    private void LogReward()
    {
        PlatformUtils.ReportRealTimeEvent("winpage_reward", "click", GetLogTag(mCurGiftType));
        string levelName = GameRecord.GetLevelName(GameRecord.CurrentLevel);
        int displayLevel = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        int retryCount = UserBehaviour.Instance.GetRetryCount(displayLevel);
        int useHintCount = UserBehaviour.Instance.GetUseHintCount(displayLevel);

        string eventName = "reward_btn";
        JSONObject jsonObject = new JSONObject();
        jsonObject.Add("level_name", levelName);
        jsonObject.Add("retry_times", retryCount);
        jsonObject.Add("use_hint_count", useHintCount);
        jsonObject.Add("coin_volume", GameRecord.CoinsVolume);
        jsonObject.Add("reward_type", GetLogTag(mCurGiftType));
        FirebaseAnalyticsUtil.SendEvent(eventName, jsonObject.ToString());
    }

    private void LogGuideReward()
    {
        if (GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) == 5)
        {
            PlatformUtils.ReportRealTimeEvent("winpage_reward", "click", "guide_spin");
        }
    }

    /// <summary>
    /// Grants by gift type: Coin_240 flies videoRewardCoin coins, Ball or EffectBall and InkColor
    /// select the item and show the reminder, the spin gifts and the scratch card open their
    /// dialogs, Skin opens the preview; any other type grants nothing.
    /// </summary>
    private void OnGotGift()
    {
        if (mCurGiftType == GiftType.Coin_240)
        {
            PlayRewardCoinsAnim(videoRewardCoin);
        }
        else if (mCurGiftType == GiftType.Ball || mCurGiftType == GiftType.EffectBall)
        {
            Reg.isShowShopEntryInGamePage = true;
            BallManager.Instance.SelectBall(mSelectBallType);
            DialogUtil.ShowDialogWithContext("GiftRemindDialog", new GiftRemindDialogContext(mCurGiftType));
        }
        else if (mCurGiftType == GiftType.InkColor)
        {
            Reg.isShowShopEntryInGamePage = true;
            InkColorManager.Instance.SelectGiftColor(mSelectInkColorType);
            DialogUtil.ShowDialogWithContext("GiftRemindDialog", new GiftRemindDialogContext(mCurGiftType));
        }
        else if ((mCurGiftType == GiftType.SpinReward) || (mCurGiftType == GiftType.SpinReward_Box))
        {
            // This page's ad listeners are removed before the spin dialog opens.
            UnRegisterAdsCallbackEvents();
            DialogUtil.ShowDialogWithContext("SpinRewardDialog", new SpinRewardDialogContext(7, "winpage_reward", false, !GiftManager.Instance.EnableSpinToBall(), false, null));
        }
        else if (mCurGiftType == GiftType.ScratchCard)
        {
            // Gets isRewardBtnFree before VideoCallback_Spin clears it.
            DialogUtil.ShowDialogWithContext("ScratcherCardDialog", new ScratcherDialogContext(!GiftManager.Instance.EnableSpinToBall(), isRewardBtnFree));
            UnRegisterAdsCallbackEvents();
        }
        else if (mCurGiftType == GiftType.Skin)
        {
            DialogUtil.ShowDialog("SkinPreviewDialog");
        }
    }

    /// <summary>
    /// After a rewarded video the buttons are hidden and the gift granted; the video button stays
    /// for Coin_240 because PlayRewardCoinsAnim fades it. A video closed without reward disables
    /// the button, which then shows its disabled sprite.
    /// </summary>
    private void OnVideoClosed(AppEvent evt)
    {
        Debug.Log("+++ WinPageDialog OnVideoClosed");
        if (isRewarded)
        {
            isRewarded = false;

            if (mCurGiftType != GiftType.Coin_240)
            {
                watchVideoBtn.gameObject.SetActive(false);
            }
            scratcherEntry.gameObject.SetActive(false);

            OnGotGift();
        }
        else
        {
            watchVideoBtn.interactable = false;
        }

        StopVideoButtonAnim();
    }

    /// <summary>
    /// Only raises the flag; the gift waits for the closed event. The confetti is destroyed on the
    /// first reward.
    /// </summary>
    private void OnVideoReward(AppEvent<string> evt)
    {
        isRewarded = true;

        PlatformUtils.ReportEvent(Tag, "ad_reward", isWin ? "1" : "0");
        UserStrategy.RecordVideoAdWatchTimes();

        if (null != systemConfetti)
        {
            Destroy(systemConfetti.gameObject);
        }
    }

    /// <summary>
    /// Re-arms the button when a video arrives late, unless a gift was already taken or the gift is
    /// a ball, which is offered through the top layer instead.
    /// </summary>
    private void OnVideoLoaded(AppEvent evt)
    {
        if (!GiftManager.Instance.IsShowWinpageVideoButton())
        {
            return;
        }

        if (!isClickVideoBtn && !isRewarded && mCurGiftType != GiftType.Ball && mCurGiftType != GiftType.EffectBall)
        {
            UpdateVideoStat(true);
            // The old pulse is killed first so two loops do not drive the same button.
            if (videoBtnAnim != null)
            {
                videoBtnAnim.Kill();
            }
            PlayVideoButtonAnim(watchVideoBtn);
        }
    }

    /// <summary>
    /// On a win the button is shown and enabled and the video icon replaces the loading icon
    /// whatever isLoaded is; only the limit mark and the fill events depend on it. On a loss the
    /// button is hidden.
    /// </summary>
    private void UpdateVideoStat(bool isLoaded)
    {
        shownWatchADLoading = !isRewardBtnFree && (!isLoaded);

        if (isWin)
        {
            watchVideoBtn.gameObject.SetActive(true);
            watchVideoBtn.interactable = true;

            watchVideoLoading.gameObject.SetActive(false);
            videoImage.gameObject.SetActive(true);

            if (mCurGiftType == GiftType.ScratchCard)
            {
                scratcherEntry.interactable = true;
                scratchVideoLoading.gameObject.SetActive(false);
                scratchVideoImage.gameObject.SetActive(true);
            }

            // For ball gifts the limit mark sits at y 113 with a video loaded and y 101 without.
            if (mCurGiftType == GiftType.Ball)
            {
                RectTransform limitMarkRect = limitMark.GetComponent<RectTransform>();
                if (isLoaded)
                {
                    limitMarkRect.anchoredPosition = new Vector2(-227f, 113f);
                }
                else
                {
                    limitMarkRect.anchoredPosition = new Vector2(-227f, 101f);
                }
            }

            if (isLoaded)
            {
                PlatformUtils.ReportEvent(Tag, "ad_fill", isWin ? "1" : "0");
                PlatformUtils.ReportRealTimeEvent("winpage_reward", "ad_fill", GetLogTag(mCurGiftType));
            }
        }
        else
        {
            watchVideoBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the floating video ad at a random position from floatVideoAdPositions only when the
    /// context has one and no interstitial was flagged.
    /// </summary>
    private void showFloatVideoAd()
    {
        if (!dialogContext.IsShowIntAd && dialogContext.floatVideoAd != null)
        {
            dialogContext.floatVideoAd.ShowAtRandomPosition(floatVideoAdPositions);
        }
    }

    private void ShowNotificationGuide(int displayLevel)
    {
    }

    /// <summary>
    /// The challenge guide or stickman stage swaps the large next button for the small one plus the
    /// guide button. Each 10-level band from 60 counts its challenge-guide showings, and
    /// IsShowChallengeGuide requires a count below 1.
    /// </summary>
    private void SetChallengeGuide(int displayLevel)
    {
        bool isShowStickmanStage = UserStrategy.IsShowStickmanStage();

        isShowChallengeGuide = IsShowChallengeGuide(displayLevel);

        nextLevelBtn.gameObject.SetActive(!isShowStickmanStage && !isShowChallengeGuide);
        smallNextBtn.gameObject.SetActive(isShowStickmanStage || isShowChallengeGuide);
        challengeGuideBtn.gameObject.SetActive(isShowStickmanStage || isShowChallengeGuide);
        UpgradeItem unlockUpgradeGuideItem = StickUpgradeManager.Instance.GetUnlockUpgradeGuideItem(displayLevel);
        if (!isShowChallengeGuide)
        {
            int totalUpgradeLevel = StickUpgradeManager.Instance.GetTotalStickmanUpgradeLevel();
            int stickUpgradeCount = StickUpgradeManager.Instance.GetStickUpgradeCount();
            // Stick guide when upgrades are pending and the level remainder plus pending count
            // reaches 5: total 13 with 2 pending gives 3 + 2 = 5; total 10 with 4 pending gives 4,
            // so the home-stage sprite.
            if (isShowStickmanStage && (stickUpgradeCount > 0) && (totalUpgradeLevel % 5 + stickUpgradeCount) >= 5)
            {
                challengeIcon.sprite = stickGuideSprite;
            }
            else
            {
                challengeIcon.sprite = homeStageGuideSprite;
            }
        }
        else if (isShowChallengeGuide)
        {
            string challengeName = ChallengeInfos.Instance.GetCurrentChallengeName();
            // The challenge name "X" is looked up as "hit_head"; a missing sprite leaves the icon
            // unchanged.
            if (challengeName.Equals("X"))
            {
                challengeName = "hit_head";
            }

            Sprite challengeSprite = ChallengeInfos.GetChallengeSprite(challengeName);
            if (challengeSprite != null)
            {
                challengeIcon.sprite = challengeSprite;
            }

            if (displayLevel >= 60 && displayLevel <= 69)
            {
                int guide1Count = PlayerPrefs.GetInt("show_challenge_guide1_count", 0);
                guide1Count += 1;
                PlayerPrefs.SetInt("show_challenge_guide1_count", guide1Count);
            }
            else if (displayLevel >= 70 && displayLevel <= 79)
            {
                int guide2Count = PlayerPrefs.GetInt("show_challenge_guide2_count", 0);
                guide2Count += 1;
                PlayerPrefs.SetInt("show_challenge_guide2_count", guide2Count);
            }
            else if (displayLevel >= 80 && displayLevel <= 89)
            {
                int guide3Count = PlayerPrefs.GetInt("show_challenge_guide3_count", 0);
                guide3Count += 1;
                PlayerPrefs.SetInt("show_challenge_guide3_count", guide3Count);
            }

            PlayerPrefs.Save();
        }

        if (smallNextBtn.gameObject.activeSelf)
        {
            PlayButtonFadeAndScaleAnim(smallNextBtn);
        }

        if (challengeGuideBtn.gameObject.activeSelf)
        {
            PlayButtonFadeAndScaleAnim(challengeGuideBtn);
        }

        // The red dot pulses for the challenge guide, or for the stickman stage when an
        // upgrade-unlock item exists at this level.
        if (isShowChallengeGuide || (isShowStickmanStage && unlockUpgradeGuideItem != null))
        {
            redDotImage.gameObject.SetActive(true);
            PlayRedDotAnim(redDotImage);
        }
        else
        {
            redDotImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// False once every challenge is passed or below three stars; otherwise true only at display
    /// levels 60-69, 70-79 or 80-89 while that band's counter is still 0.
    /// </summary>
    private bool IsShowChallengeGuide(int displayLevel)
    {
        bool isShow = false;
        if (ChallengeInfos.Instance.IsPassAllChallengeLevel() || (dialogContext.StarCount < 3))
        {
            return isShow;
        }

        int challengeId = PlayerPrefs.GetInt("last_challenge_id", 0);
        if (challengeId <= 0 || ChallengeInfos.Instance.IsEverChallengeFinished(challengeId))
        {
            challengeId += 1;
        }

        if ((displayLevel >= 60 && displayLevel <= 69 && PlayerPrefs.GetInt("show_challenge_guide1_count", 0) < 1)
            || (displayLevel >= 70 && displayLevel <= 79 && PlayerPrefs.GetInt("show_challenge_guide2_count", 0) < 1)
            || (displayLevel >= 80 && displayLevel <= 89 && PlayerPrefs.GetInt("show_challenge_guide3_count", 0) < 1))
        {
            isShow = true;
        }

        return isShow;
    }

    public void OnValueChanged(Vector2 value)
    {
    }

    /// <summary>
    /// SetVideoButtonUI fixes the gift first. Ball gifts hide both buttons and show the top layer
    /// 1.5 s later; other gifts use the video button; the scratch card uses its own entry.
    /// </summary>
    private void SetRewardBtnUI()
    {

        Debug.Log("+++ WinPageDialog SetRewardBtnUI__");

        int displayLevel = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        SetVideoButtonUI();
        if (mCurGiftType == GiftType.Ball || mCurGiftType == GiftType.EffectBall)
        {
            watchVideoBtn.gameObject.SetActive(false);
            scratcherEntry.gameObject.SetActive(false);
            Timer.Schedule(1.5f,delegate
            {
                winPageTopLayer.Show(null, mCurGiftType, mSelectBallType);
            }, this);
        }
        else if (mCurGiftType != GiftType.ScratchCard)
        {
            watchVideoBtn.gameObject.SetActive(true);

            // A free button drops the video and loading icons, lowers the label to y -90 and marks
            // the free spin used.
            if (UserStrategy.IsRewardBtnFree(displayLevel))
            {
                watchVideoBtn.interactable = true;
                videoImage.gameObject.SetActive(false);
                watchVideoLoading.gameObject.SetActive(false);
                reminderTextInVideoBtn.rectTransform.anchoredPosition = new Vector2(0f, -90f);
                CPlayerPrefs.SetFreeSpinRewardUsed(true);
                PlatformUtils.ReportRealTimeEvent("winpage_reward", "show", "guide_spin");
                isRewardBtnFree = true;
            }
            else
            {
                UpdateVideoStat(AppHintRewardAd.Double.IsLoadedWhenShow());
            }
            // Needs a WinPageAnim component on this object.
            gameObject.GetComponent<WinPageAnim>().StartAnim(dialogContext.StarCount);
        }
        else
        {
            int maxPassedLevelDisplay = GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel);
            // Free only on display level 17 the first time: furthest level 17 gives free, 18 gives
            // a video.
            isRewardBtnFree = (displayLevel == 17) && (!(maxPassedLevelDisplay > 17));
            watchVideoBtn.gameObject.SetActive(false);
            scratcherEntry.gameObject.SetActive(true);
            scratcherEntryVideoImage.gameObject.SetActive(!isRewardBtnFree);
            scratcherEntry.onClick.AddListener(OnVideoClicked);
            UpdateVideoStat(AppHintRewardAd.Double.IsLoadedWhenShow());
        }
    }

    /// <summary>
    /// Shared with VideoButtonObserver; None and any unlisted type give an empty string.
    /// </summary>
    public static string GetLogTag(GiftType giftType)
    {
        string logTag = string.Empty;
        switch (giftType)
        {
            case GiftType.Coin_240:
                logTag = "coin240";
                break;
            case GiftType.SpinReward:
                logTag = "spin";
                break;
            case GiftType.SpinReward_Box:
                logTag = "spin_box";
                break;
            case GiftType.Ball:
                logTag = "ball";
                break;
            case GiftType.EffectBall:
                logTag = "effect_ball";
                break;
            case GiftType.Skin:
                logTag = "skin";
                break;
            case GiftType.InkColor:
                logTag = "line";
                break;
            case GiftType.ScratchCard:
                logTag = "scratcher";
                break;
        }

        return logTag;
    }

    private void SetVideoButtonUI()
    {
        // Read before any tween moves the shadow.
        startFlashShadowX = flashShadow.transform.localPosition.x;


        // The context's gift wins over the gift manager's, but the random draw below then replaces
        // either.
        if (dialogContext.GiftType != GiftType.None)
        {
            mCurGiftType = dialogContext.GiftType;
            Debug.Log("+++ SetVideoButtonUI mCurGiftType==" + dialogContext.GiftType);
        }
        else
        {
            mCurGiftType = GiftManager.Instance.GetWinpageGiftType();
            Debug.Log("+++ SetVideoButtonUI None mCurGiftType==" + mCurGiftType);
        }
        // Next(0, 3) yields 0, 1 or 2: 1 gives Coin_240, 2 SpinReward, 0 SpinReward_Box, so the
        // final gift is one of these three.
        System.Random random = new System.Random();
        int index = random.Next(0, 3);
        Debug.Log("+++ SetVideoButtonUI Random ==" + index);
        if (index == 1)
        {
            mCurGiftType = GiftType.Coin_240;
        }
        if (index == 2)
        {
            mCurGiftType = GiftType.SpinReward;
        }
        if (index != 1 && index != 2)
        {
            mCurGiftType = GiftType.SpinReward_Box;
        }

        RectTransform coinImageInVideoBtnRect = coinImageInVideoBtn.GetComponent<RectTransform>();
        RectTransform luckySpinContainerRect = luckySpinContainer.GetComponent<RectTransform>();

        switch (mCurGiftType)
        {
            case GiftType.Coin_240:
                coinImageInVideoBtn.gameObject.SetActive(true);
                coinText.gameObject.SetActive(true);
                luckySpinContainer.SetActive(false);
                smallImage.gameObject.SetActive(false);
                RectTransform coinTextRect = coinText.GetComponent<RectTransform>();
                coinTextRect.anchoredPosition = new Vector2(0f, coinTextRect.anchoredPosition.y);
                discountImage.gameObject.SetActive(false);
                scratcherEntry.gameObject.SetActive(false);
                coinText.text = string.Format("+{0}", 240);
                // The coin gift shows +240, the claim label, and a 130×130 coin icon at y 72.
                reminderTextInVideoBtn.text = LocalizedText.Text("claim").ToUpper();
                coinImageInVideoBtn.sprite = Resources.Load<Sprite>("Images/ic_coins_p4");
                coinImageInVideoBtnRect.sizeDelta = new Vector2(130f, 130f);
                coinImageInVideoBtnRect.anchoredPosition = new Vector2(coinImageInVideoBtnRect.anchoredPosition.x, 72f);
                break;

            case GiftType.SpinReward:
                if (luckySpin)
                {
                    luckySpin.SetLoop(true);
                }

                reminderTextInVideoBtn.text = "SPIN";
                coinImageInVideoBtn.gameObject.SetActive(false);
                scratcherEntry.gameObject.SetActive(false);
                luckySpinContainer.SetActive(true);
                // The spin sits at the coin icon's x and y 64.
                luckySpinContainerRect.anchoredPosition = new Vector2(coinImageInVideoBtnRect.anchoredPosition.x, 64f);
                break;

            case GiftType.SpinReward_Box:
                if (luckySpin)
                {
                    luckySpin.SetLoop(true);
                }

                reminderTextInVideoBtn.text = "OPEN";
                luckySpinContainer.SetActive(false);
                scratcherEntry.gameObject.SetActive(false);
                coinImageInVideoBtn.sprite = Resources.Load<Sprite>("Images/ic_reward_box");
                coinImageInVideoBtnRect.sizeDelta = new Vector2(172f, 171f);
                coinImageInVideoBtnRect.anchoredPosition = new Vector2(coinImageInVideoBtnRect.anchoredPosition.x, 64f);
                break;

            case GiftType.Ball:
            case GiftType.EffectBall:
                // At display level 14, reached for the first time, the ball is drawn from the free
                // balls.
                if ((GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) == 14) && (GameRecord.CurrentLevel >= GameRecord.MaxPassedLevel))
                {
                    mSelectBallType = BallManager.Instance.GetRandomFreeBallType();
                }
                else
                {
                    mSelectBallType = BallManager.Instance.GetRandomBallType();
                }

                break;

            case GiftType.Skin:
                luckySpinContainer.SetActive(false);
                coinImageInVideoBtn.gameObject.SetActive(false);
                scratcherEntry.gameObject.SetActive(false);
                themeText.gameObject.SetActive(true);
                // Tells the observer the gift so its click reports carry the skin tag.
                VideoButtonObserver skinBtnObserver = watchVideoBtn.GetComponent<VideoButtonObserver>();
                if (skinBtnObserver)
                {
                    skinBtnObserver.SetGiftType(GiftType.Skin);
                }

                reminderTextInVideoBtn.text = "TRY";
                themeText.fontSize = 42;
                RectTransform themeTextRect = themeText.GetComponent<RectTransform>();
                themeTextRect.anchoredPosition = new Vector2(-162f, 264f);
                // The ContentSizeFitter is removed so the fixed 164×83 size set below is not
                // resized by it.
                Destroy(reminderTextInVideoBtn.GetComponent<ContentSizeFitter>());
                reminderTextInVideoBtn.fontSize = 42;
                RectTransform reminderTextInVideoBtnRect = reminderTextInVideoBtn.GetComponent<RectTransform>();
                reminderTextInVideoBtnRect.anchoredPosition = new Vector2(277f, -131f);
                reminderTextInVideoBtnRect.sizeDelta = new Vector2(164f, 83f);
                RectTransform videoImageRect = videoImage.GetComponent<RectTransform>();
                videoImageRect.anchoredPosition = new Vector2(-12f, -2f);
                videoImageRect.sizeDelta = new Vector2(63f, 48f);
                RectTransform watchVideoLoadingRect = watchVideoLoading.GetComponent<RectTransform>();
                watchVideoLoadingRect.anchoredPosition = new Vector2(-32f, 0f);
                break;

            case GiftType.InkColor:
                coinImageInVideoBtn.gameObject.SetActive(true);
                scratcherEntry.gameObject.SetActive(false);
                luckySpinContainer.SetActive(false);
                reminderTextInVideoBtn.text = LocalizedText.Text("capital_try").ToUpper();
                mSelectInkColorType = InkColorManager.Instance.GetRandomInkColorType();
                coinImageInVideoBtn.sprite = BottleShopItem.GetBottleSprite(mSelectInkColorType);
                break;

            case GiftType.ScratchCard:
                reminderTextInVideoBtn.text = "PLAY";
                reminderTextInVideoBtn.gameObject.SetActive(false);
                luckySpinContainer.SetActive(false);
                videoImage.gameObject.SetActive(false);
                scratcherEntry.gameObject.SetActive(true);
                RectTransform reminderTextInVideoBtnRect1 = reminderTextInVideoBtn.GetComponent<RectTransform>();
                reminderTextInVideoBtnRect1.anchoredPosition = new Vector2(50f, reminderTextInVideoBtnRect1.anchoredPosition.y);
                break;
        }

        // The skin uses the theme button sprites; other gifts use the video ones, whose disabled
        // sprite is the loading image shown after an unrewarded close.
        SpriteState spriteState = new SpriteState();
        if (mCurGiftType == GiftType.Skin)
        {
            watchVideoBtn.image.sprite = Resources.Load<Sprite>("Images/ic_win_theme_btn");
            spriteState.pressedSprite = Resources.Load<Sprite>("Images/ic_win_theme_btn_pressed");
            spriteState.disabledSprite = Resources.Load<Sprite>("Images/ic_win_theme_btn_pressed");
        }
        else
        {
            watchVideoBtn.image.sprite = Resources.Load<Sprite>("Images/ic_win_video_btn");
            spriteState.pressedSprite = Resources.Load<Sprite>("Images/ic_win_video_btn_pressed");
            spriteState.disabledSprite = Resources.Load<Sprite>("Images/ic_win_video_loading");
        }

        watchVideoBtn.spriteState = spriteState;

        // At display level 5 no show event with the tag is sent from here.
        if (GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) != 5)
        {
            PlatformUtils.ReportRealTimeEvent("winpage_reward", "show", GetLogTag(mCurGiftType));
        }
    }

    /// <summary>
    /// Coins fly from the icon in the video button; a second later the button fades over 0.3 s
    /// through its CanvasGroup.
    /// </summary>
    private void PlayRewardCoinsAnim(int coinsAmount)
    {
        AddCoinsAnimation.AddCoins(coinsAmount, coinImageInVideoBtn.transform.position, true);
        Timer.Schedule(1f, delegate { watchVideoBtn.GetComponent<CanvasGroup>().DOFade(0f, 0.3f); }, this);
    }

    /// <summary>
    /// Looks the EventSystem up by object name; without one nothing changes.
    /// </summary>
    private void IncreaseEventSystemDragThreshold()
    {
        GameObject eventSystem = GameObject.Find("EventSystem");
        if (eventSystem != null)
        {
            eventSystem.AddComponent<DragThresholdUtil>();
        }
    }

    /// <summary>
    /// The go_next_level event follows the same path as the button, click lock included.
    /// </summary>
    private void GoNextLevel(AppEvent evt)
    {
        OnNextLevelClicked();
    }

    /// <summary>
    /// One star sound per star at 0.35, 0.7 and 1.05 s: two stars play at 0.35 and 0.7 s. A win
    /// with no stars is silent; a loss plays the appear sound.
    /// </summary>
    protected override void PlayShowSound()
    {
        if (dialogContext.IsWin)
        {
            float delay = 0.1f;
            int starCount = dialogContext.StarCount;
            if (starCount == 1)
            {
                Timer.Schedule(0.25f + delay, delegate { SoundHelper.Star1(); }, this);
            }
            else if (starCount == 2)
            {
                Timer.Schedule(0.25f + delay, delegate { SoundHelper.Star1(); }, this);
                Timer.Schedule(0.6f + delay, delegate { SoundHelper.Star1(); }, this);
            }
            else if (starCount == 3)
            {
                Timer.Schedule(0.25f + delay, delegate { SoundHelper.Star1(); }, this);
                Timer.Schedule(0.6f + delay, delegate { SoundHelper.Star1(); }, this);
                Timer.Schedule(0.95f + delay, delegate { SoundHelper.Star1(); }, this);
            }
        }
        else
        {
            SoundHelper.DialogAppear();
        }
    }

    /// <summary>
    /// First clears (HistoryHighStar at or below 0) give 10, 15 or 24 coins for 1, 2 or 3 stars;
    /// replays use GetReplayRewardCoin. Other star counts leave both counts at 0.
    /// </summary>
    private void InitRewardCoinCount()
    {
        if (isWin)
        {
            int starCount = dialogContext.StarCount;
            if (starCount != 1)
            {
                if (starCount == 2)
                {
                    if (dialogContext.HistoryHighStar <= 0)
                    {
                        rewardCoin = 15;
                    }
                    else
                    {
                        rewardCoin = GetReplayRewardCoin();
                    }

                    videoRewardCoin = 240;
                }
                else if (starCount == 3)
                {
                    if (dialogContext.HistoryHighStar <= 0)
                    {
                        rewardCoin = 24;
                    }
                    else
                    {
                        rewardCoin = GetReplayRewardCoin();
                    }

                    videoRewardCoin = 240;
                }
            }
            else
            {
                if (dialogContext.HistoryHighStar <= 0)
                {
                    rewardCoin = 10;
                }
                else
                {
                    rewardCoin = GetReplayRewardCoin();
                }

                videoRewardCoin = 240;
            }
        }
    }

    /// <summary>
    /// Five coins per new star: best 1 and now 3 gives 10; no improvement gives 0.
    /// </summary>
    private int GetReplayRewardCoin()
    {
        if (dialogContext.StarCount > dialogContext.HistoryHighStar)
        {
            return 5 * (dialogContext.StarCount - dialogContext.HistoryHighStar);
        }

        return 0;
    }

    private void updateCurrentLevelStar(int curStarLevel)
    {
    }

    /// <summary>
    /// The screenshot path uses the real level id while the level argument passes CurrentLevel.
    /// </summary>
    private void goToGameCenter()
    {
        int realLevel = GameRecord.GetRealLevelId(GameRecord.CurrentLevel);
        string pngPath = ImageUtil.GetPassedScreenshotFilePath(Reg.isWin, realLevel);
        string mp4Path = ImageUtil.GetVideoFilePath();
        PlatformUtils.ShowGameCenter(true, GameRecord.CurrentLevel, Reg.isWin, pngPath, mp4Path, dialogContext.UsedInkVolume);
    }
    
    /// <summary>
    /// The single looping pulse of the reward button; StopVideoButtonAnim kills it and
    /// OnVideoLoaded kills it before restarting.
    /// </summary>
    DG.Tweening.Sequence videoBtnAnim;

    /// <summary>
    /// Each loop waits 2 s, optionally sweeps the flash shadow (0.6 s) and pauses 0.4 s, then
    /// pulses twice: 4.0 s per loop with the sweep, 3.0 s without. It loops forever until killed.
    /// </summary>
    private void PlayVideoButtonAnim(Button buttonObject)
    {
        float waitTimeTobeAnim = 2f;
        buttonObject.gameObject.transform.localScale = Vector3.one;
        videoBtnAnim = DG.Tweening.DOTween.Sequence();
        videoBtnAnim.AppendInterval(waitTimeTobeAnim);
        // The sweep needs a loaded video and a gift other than the scratch card or the skin; the
        // box gift also plays its Animation after the sweep.
        if (AppHintRewardAd.Double.IsLoadedWhenShow() && mCurGiftType != GiftType.ScratchCard && mCurGiftType != GiftType.Skin)
        {
            videoBtnAnim.Append(flashShadow.transform.DOLocalMoveX(-startFlashShadowX, 0.6f));

            if (mCurGiftType == GiftType.SpinReward_Box)
            {
                Animation anim = coinImageInVideoBtn.GetComponent<Animation>();
                videoBtnAnim.AppendCallback(delegate
                {
                    if (null != anim)
                    {
                        anim.Play();
                    }
                });
            }

            videoBtnAnim.AppendInterval(0.4f);
        }

        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1.1f, 0.2f));
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1f, 0.2f));
        videoBtnAnim.AppendInterval(0.1f);
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1.1f, 0.2f));
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1f, 0.2f));
        videoBtnAnim.AppendInterval(0.1f);
        videoBtnAnim.SetLoops(-1);

        // The particles start once, 2 s in, alongside the first loop.
        if (null != videoImageParticle && mCurGiftType != GiftType.ScratchCard && mCurGiftType != GiftType.Skin)
        {
            Timer.Schedule(waitTimeTobeAnim, delegate
            {
                videoImageParticle.gameObject.SetActive(true);
                videoImageParticle.Play();
            }, this);
        }
    }

    /// <summary>
    /// Kills the pulse, hides the shadow and stops the spin; the particle systems are destroyed as
    /// components, leaving their GameObjects.
    /// </summary>
    private void StopVideoButtonAnim()
    {
        if (videoBtnAnim != null )
        {
            videoBtnAnim.Kill();
            
        }
        if (flashShadow != null)
            flashShadow.gameObject.SetActive(false);

        if (luckySpin && luckySpin.gameObject.activeSelf)
        {
            luckySpin.Stop();
        }

        if (videoImageParticle != null && videoImageParticle.gameObject.activeSelf)
        {
            Destroy(videoImageParticle);
        }

        if (superiorBundleParticleSystem != null && superiorBundleParticleSystem.gameObject.activeSelf)
        {
            Destroy(superiorBundleParticleSystem);
        }
    }

    /// <summary>
    /// Needs BallEffectContainer and Rigidbody2D on the container; after 1.15 s the level objects
    /// are cleared and the container falls with gravity 3.7 and a 230 push to the right.
    /// </summary>
    private void AddBallEffect()
    {
        ballEffectContainer.GetComponent<BallEffectContainer>().AddEffect(BallType.Ball_Fire);

        Timer.Schedule(1.15f, delegate
        {
            GameController.Instance.ClearLevelObjects();

            Rigidbody2D rb = ballEffectContainer.GetComponent<Rigidbody2D>();
            rb.WakeUp();
            rb.gravityScale = 3.7f;
            rb.AddForce(new Vector2(230f, 0f));
        }, this);
    }

	/// <summary>
	/// Grants first, while mCurGiftType and isRewardBtnFree still hold their values, then blocks
	/// further presses, hides both buttons, stops the pulse and counts one rewarded view.
	/// </summary>
	public void VideoCallback_Spin()
	{
		OnGotGift();
		isClickVideoBtn = true;
		isRewardBtnFree = false;
		watchVideoBtn.gameObject.SetActive(false);
		scratcherEntry.gameObject.SetActive(false);
		StopVideoButtonAnim();
		CPlayerPrefs.RecordRewardedAdViewCount();
	}
}
