/*
 * Drives the home screen: on Start it hides feature buttons based on first-launch state and
 * progress, fills the level label, and chooses which reward, guide or welcome dialog to show. It
 * also subscribes to app events, and OnDestroy removes each of those subscriptions. A float-pig
 * flag makes Update call ShowFloatPig every frame until that method's checks pass. Then, after
 * three seconds, the flappy surprise is spawned under panel and a 23-second coroutine shrinks and
 * removes it. Hiding it, whether by timeout or by tap, sets the flag again, so the cycle repeats
 * while the checks allow it. The button handlers navigate, open dialogs and send analytics.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using SimpleJSON;

public class HomeControllerNew : HomeController
{
    [SerializeField]
    private Button stickmanEntryButton;
    [SerializeField]
    private Button removeAdButton;
    [SerializeField]
    private Text playLevel;
    [SerializeField]
    protected GameObject panel;
    [SerializeField]
    private StageUpgradeButton itemUpgradeButton;
    [SerializeField]
    private StageUpgradeButton stickmanUpgradeButton;
    [SerializeField]
    private BoosterButton boosterButton;
    [SerializeField]
    private GameObject stageUpgradeMsgPrefab;
    [SerializeField]
    private StageController stageController;
    [SerializeField]
    private GameObject challengeButton;

    [Header("Flappy Surprise")]
    [SerializeField]
    private GameObject flappySurprisePrefab;

    /// <summary>
    /// Static, so its value is shared by every instance of this controller for the life of the
    /// process; the first Start clears it.
    /// </summary>
    private static bool launchingGame = true;

    /// <summary>
    /// Polled by Update each frame. Start's last dialog branch sets it, and so does the completion
    /// of the hide animation.
    /// </summary>
    private bool isEnableShowFloatPig = false;
    private bool isFirstLaunch = false;
    /// <summary>
    /// Set by OnHandleNotification when it shows a reward or VIP dialog, so that Start skips
    /// WelcomeBackStageDialog for this visit.
    /// </summary>
    private bool isHideWelcomeDialog = false;

    /// <summary>
    /// Handle of the running 23-second auto-hide coroutine, or null, so that a tap or OnDestroy can
    /// stop it.
    /// </summary>
    private Coroutine hideFloatPigCoroutine;

    /// <summary>
    /// The live surprise instance; ShowFlappySurprise destroys any previous one before replacing
    /// it.
    /// </summary>
    private GameObject flappySurpriseObj;

    private void Start()
    {
        Debug.Log("+++ Home");
        SceneNavigator.mIsChallenge = false;
        if (launchingGame)
        {
            launchingGame = false;
        }
        // On a first launch, five buttons are hidden and isFirstLaunch is set, which later stops
        // Start from enabling the float pig.
        if (CPlayerPrefs.IsFirstTimePlay() && UserStrategy.IsFirstLaunch())
        {
            stickmanEntryButton.gameObject.SetActive(false);
            removeAdButton.gameObject.SetActive(false);
            itemUpgradeButton.gameObject.SetActive(false);
            stickmanUpgradeButton.gameObject.SetActive(false);
            boosterButton.gameObject.SetActive(false);
            isFirstLaunch = true;
        }

        // Thresholds compare display levels. Example: with maxPassedLevel 5, the item upgrade
        // button stays visible, but the stickman entry, stickman upgrade and booster buttons are
        // hidden.
        int level = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        int maxPassedLevel = GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel);

        if (maxPassedLevel < 1)
        {
            itemUpgradeButton.gameObject.SetActive(false);
        }

        if (maxPassedLevel < 6)
        {
            stickmanEntryButton.gameObject.SetActive(false);
            stickmanUpgradeButton.gameObject.SetActive(false);
        }

        if (maxPassedLevel < 11)
        {
            boosterButton.gameObject.SetActive(false);
        }

        // The button is only ever activated here, never deactivated, so below level 60 its state
        // in the scene decides.
        if (level >= 60)
            challengeButton.SetActive(true);

        // Preloads the boost reward ad when the free float pig is not offered or no free boosts
        // remain.
        if (!UserStrategy.IsShowFreeFloatPig() || CPlayerPrefs.GetFreeBoostTimes() <= 0)
        {
            // if not done, prepare reward ad in advance
            if (!AppHintRewardAd.Boost.IsLoaded())
            {
                AppHintRewardAd.Boost.LoadAd();
            }
        }

        playLevel.text = string.Format("{0}", level);
        CoinSetter.isPositionRight = true;

        // Must run before the dialog chain below, because that chain reads the isHideWelcomeDialog
        // value set here.
        OnHandleNotification();

        // OnDestroy removes these listeners using the same method groups.
        Reg.EventDispatcher.AddEventListener<AppEvent>("start_game", OnStartGame);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_upgrade_dlg_closed", OnUpgradeClosed);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_level_up_stage_msg", OnStageLevelUpMsg);

        Reg.OnRefreshUpgradeButton.AddListener(UpdateUpgradeButtons);

        Reg.OnShowFloatPig.AddListener(ShowFloatPig);

        // Only the first matching branch shows a dialog. Because of short-circuiting,
        // WelcomeBackStageDialog.ShowDialog is only called when no earlier branch matched and
        // isHideWelcomeDialog is false. The float pig is enabled only if that call also returns
        // false and this is not the first launch.
        if (maxPassedLevel == 1 && !CPlayerPrefs.IsShowStageUpgradeGuide())
        {
            DialogUtil.ShowDialogWithContext("StageGuideDialog", new StageGuideDialogContext(StageGuideType.ItemUpgrade, stageController));
            CPlayerPrefs.SetStageGuideShow(true);
        }
        else if (Reg.isShowBoostGuide)
        {
            
            DialogUtil.ShowDialogWithContext("StageGuideDialog", new StageGuideDialogContext(StageGuideType.Boost, stageController));
            // These one-shot flags are cleared after showing, so a later return to home does not
            // repeat the dialog.
            Reg.isShowBoostGuide = false;
        } else if (Reg.isShowStickmanShowcaseDialog && Reg.rareStickmanItem != null)
        {

            DialogUtil.ShowDialogWithContext("StickmanShowcaseDialog", new StickmanShowcaseDialogContext(Reg.rareStickmanItem));
            Reg.isShowStickmanShowcaseDialog = false;
            Reg.rareStickmanItem = null;
        }
        else if (!isHideWelcomeDialog && !WelcomeBackStageDialog.ShowDialog(this) && !isFirstLaunch)
        {
            isEnableShowFloatPig = true;
        }

        SoundHelper.StopBackground();

        // Fills the buttons once here; later refreshes come through Reg.OnRefreshUpgradeButton.
        UpdateUpgradeButtons();

        if (PlatformUtils.IsWeeklySubscribeUnlocked())
        {
            StickUpgradeManager.Instance.UnlockVIPStickman();
        }

        if (!Reg.isLaunchHomePage)
        {
            Reg.isLaunchHomePage = true;
        }
    }

    private void Update()
    {
        // Runs the base controller's per-frame logic before the float-pig poll.
        base.Update();

        if (isEnableShowFloatPig)
        {
            ShowFloatPig();
        }
    }

    private void ShowFloatPig()
    {
        // If the checks fail, the flag stays set and Update retries on the next frame. Clearing it
        // before scheduling keeps consecutive frames from queuing several timers.
        if (!PlatformUtils.IsHideFlyPigFuncOn() && CPlayerPrefs.IsShowFloatPig())
        {
            isEnableShowFloatPig = false;
            Timer.Schedule(3f, () =>
            {
                CPlayerPrefs.RecordFloatPigShowTime();
                ShowFlappySurprise();
                StartHideFloatPigTask();
            }, this);
        }
    }

    private void HideFloatPig()
    {
        HideFlappySurprise(null);
    }

    private void StartHideFloatPigTask()
    {
        // The handle is stored so that DestroyHideFloatPigTask can cancel the auto-hide.
        hideFloatPigCoroutine = StartCoroutine(HideFloatPigTask());
    }

    IEnumerator HideFloatPigTask()
    {
        // Twenty-three seconds after showing, the surprise hides through the same shrink animation
        // used on tap.
        yield return new WaitForSeconds(23);
        HideFloatPig();
    }

    /// <summary>
    /// Does nothing when no auto-hide coroutine is running.
    /// </summary>
    public void DestroyHideFloatPigTask()
    {
        if (null != hideFloatPigCoroutine)
        {
            StopCoroutine(hideFloatPigCoroutine);
            hideFloatPigCoroutine = null;
        }
    }

    private void UpdateUpgradeButtons()
    {
        // update item upgrade button
        var itemUpgradeItem = StickUpgradeManager.Instance.GetCurrentUpgradeItem();
        itemUpgradeButton.SetContent(itemUpgradeItem, StageUpgradeButtonType.ItemUpgrade);

        // update stickman upgrade button
        var stickmanUpgradeItem = StickUpgradeManager.Instance.GetCurrentStickmanUpgradeItem();
        stickmanUpgradeButton.SetContent(stickmanUpgradeItem, StageUpgradeButtonType.StickmanUpgrade);
    }

    private void OnHandleNotification()
    {
        // Once Reg.isFromRewardNotify is set, later visits skip this branch. An unrecognised tag
        // shows no dialog but still sets the flag.
        if (!Reg.isFromRewardNotify && PlatformUtils.IsFromRewardNotify())
        {
            string tag = PlatformUtils.GetRewardNotifyTag();
            if (tag.Equals("coin"))
            {
                DialogUtil.ShowDialogWithContext("GiftRemindDialog", new GiftRemindDialogContext(GiftType.Coin_200, 200, false, true));
            }
            else if (tag.Equals("ball"))
            {
                DialogUtil.ShowDialogWithContext("GiftRemindDialog", new GiftRemindDialogContext(GiftType.Ball, BallManager.Instance.GetRandomBallType(), true));
            }
            else if (tag.Equals("scratcherCard"))
            {
                DialogUtil.ShowDialogWithContext("ScratcherCardDialog", new ScratcherDialogContext(false, false, null));
            }
            else if (tag.Equals("spin") || tag.Equals("chest"))
            {
                DialogUtil.ShowDialogWithContext("SpinRewardDialog", new SpinRewardDialogContext(true));
            }
            Reg.isFromRewardNotify = true;
        } else if (UserStrategy.IsSuperiorBundleCoinEnabel())
        {
            DialogUtil.ShowDialogWithContext("DailyRewardCoinsDialog", new DailyRewardCoinsDialogContext(500));
            CPlayerPrefs.RecordRewardCoinGotTime();
            isHideWelcomeDialog = true;
        } else if (UserStrategy.IsSubscriptionRewardCoinsEnabel())
        {
            DialogUtil.ShowDialogWithContext("VIPDailyRewardDialog", new VIPDailyRewardDialogContext(false, 500));
            isHideWelcomeDialog = true;
        } else if (!Reg.isLaunchHomePage && UserStrategy.ShouldShowVIPGuideInMainPage())
        {
            DialogUtil.ShowDialogWithContext("VipDialog", new VIPDialogContext("home_guide"));
            UserStrategy.RecordLastMainPageVIPGuideShowTime();
            isHideWelcomeDialog = true;
        }
    }

    public void OnStartClick()
    {
        // Clearing the first-time flag means the next Start no longer hides the feature buttons
        // for that reason.
        if (CPlayerPrefs.IsFirstTimePlay())
        {
            CPlayerPrefs.SetFirstTimePlay(false);
            Reg.isRecordUserBehavior = true;
        }
        // Resets the per-level behaviour flags before the level loads.
        SceneNavigator.mIsChallenge = false;
        UserBehaviour.Instance.RecordFloatHintShow(false);
        UserBehaviour.Instance.SetSkipLevelEnable(false);
        UserBehaviour.Instance.SetFreeHintEnable(false);
        UserBehaviour.Instance.RecordAdLoaded(false);
        UserBehaviour.Instance.RecordSpinButtonShow(false);
        SceneNavigator.GotoLevel(GameRecord.CurrentLevel);
        UserBehaviorUtil.TrackUserBehavior("home", "tap_start");

        string eventName = "tap_start";
        JSONObject json = new JSONObject();
        json.Add("level_name", GameRecord.GetLevelName(GameRecord.CurrentLevel));
        json.Add("item_upgrade_level", StickUpgradeManager.Instance.GetTotalItemUpgradeLevel().ToString());
        json.Add("stickman_upgrade_level", StickUpgradeManager.Instance.GetTotalStickmanUpgradeLevel().ToString());
        json.Add("stage_level", StickUpgradeManager.Instance.GetStageLevel().ToString());
        json.Add("coin_volume", GameRecord.CoinsVolume.ToString());
        FirebaseAnalyticsUtil.SendEvent(eventName, json.ToString());

        // The label joins item, stickman and stage levels with underscores; for example, totals 3
        // and 2 at stage 1 give "3_2_1".
        PlatformUtils.ReportEvent("stage", "play", StickUpgradeManager.Instance.GetTotalItemUpgradeLevel() + "_" + StickUpgradeManager.Instance.GetTotalStickmanUpgradeLevel() + "_" + StickUpgradeManager.Instance.GetStageLevel());
    }

    private void OnStartGame(AppEvent evt)
    {
        // The "start_game" event takes the same path as tapping start.
        OnStartClick();
    }

    public void OnSettingsClicked()
    {
        SceneNavigator.GotoSettings();
        UserBehaviorUtil.TrackUserBehavior("home", "setting");
    }
    public void OnBottleShopClicked()
    {
        DialogUtil.ShowDialog("InkBottlesShopDialog");
        UserBehaviorUtil.TrackUserBehavior("home", "shop");
    }

    public void OnInkButtonClicked()
    {
        ShopDialog.ShowDialog();
    }

    public void OnStickmanEntryClicked()
    {
        DialogUtil.ShowDialog("StickmanShowcaseDialog");
    }

    public void OnRemoveAdsClicked()
    {
        DialogUtil.ShowDialog("SuperiorBundleDialog");
        PlatformUtils.ReportRealTimeEvent("home", "vip", "click");
        UserBehaviorUtil.TrackUserBehavior("home", "vip");
    }

    public void OnHiFiLevelUpClicked()
    {

    }

    public void OnStageStatusClicked()
    {
        DialogUtil.ShowDialog("StageShowcaseDialog");

        string eventName = "next_stage";
        JSONObject json = new JSONObject();
        json.Add("level_name", GameRecord.GetLevelName(GameRecord.CurrentLevel));
        json.Add("item_upgrade_level", StickUpgradeManager.Instance.GetTotalItemUpgradeLevel().ToString());
        json.Add("stickman_upgrade_level", StickUpgradeManager.Instance.GetTotalStickmanUpgradeLevel().ToString());
        json.Add("coin_volume", GameRecord.CoinsVolume.ToString());
        json.Add("stage_level", StickUpgradeManager.Instance.GetStageLevel().ToString());
        FirebaseAnalyticsUtil.SendEvent(eventName, json.ToString());

        PlatformUtils.ReportEvent("stage", "next_stage", StickUpgradeManager.Instance.GetTotalItemUpgradeLevel() + "_" + StickUpgradeManager.Instance.GetTotalStickmanUpgradeLevel() + "_" + StickUpgradeManager.Instance.GetStageLevel());
    }

    public void OnChallengeClicked()
    {
        string levelName = GameRecord.GetLevelName(GameRecord.CurrentLevel);
        // Start sets this flag back to false when home loads again.
        SceneNavigator.mIsChallenge = true;
        SceneNavigator.GotoChallengeList(true);
        PlatformUtils.ReportEvent("ch_entry", "home_page", levelName);
        UserBehaviorUtil.TrackUserBehavior("home", "challenge_entry");
    }

    public void OnUpgradeClosed(AppEvent evt)
    {
    }

    public void OnStageLevelUpMsg(AppEvent evt)
    {
        ShowStageUpgradeMsg();
    }

    private void ShowFlappySurprise()
    {
        // With no prefab assigned, nothing is spawned.
        if (flappySurprisePrefab != null)
        {
            if (flappySurpriseObj != null)
            {
                Destroy(flappySurpriseObj);
            }
            flappySurpriseObj = Instantiate(flappySurprisePrefab, panel.transform);
            // A tap opens FloatPigDialog with the current boosting state, cancels the auto-hide,
            // records the show time and shrinks the surprise.
            flappySurpriseObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                DialogUtil.ShowDialogWithContext("FloatPigDialog", new FloatPigDialogContext(boosterButton.IsBoosting()));
                DestroyHideFloatPigTask();
                CPlayerPrefs.RecordFloatPigShowTime();
                HideFlappySurprise(()=> {
                    Destroy(flappySurpriseObj);
                });
            });
        }
    }

    private void HideFlappySurprise(System.Action onComplete)
    {
        // Scales the surprise to zero over 0.2 seconds with an InBack ease. SetUpdate(true) makes
        // DOTween ignore Time.timeScale, so the animation still runs while the game is paused.
        Sequence seq = DOTween.Sequence();
        seq.Append(flappySurpriseObj.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));

        seq.SetUpdate(true);
        seq.OnComplete(() =>
        {
            onComplete?.Invoke();
            if (flappySurpriseObj != null)
            {
                Destroy(flappySurpriseObj);
            }
            // Re-arms the poll, so Update tries ShowFloatPig again; whether another surprise
            // appears depends on its preference checks.
            isEnableShowFloatPig = true;
        });
    }

    private void ShowStageUpgradeMsg()
    {
        if (stageUpgradeMsgPrefab != null)
        {
            // Each message creates a new object under panel; nothing here destroys it.
            var obj = Instantiate(stageUpgradeMsgPrefab, panel.transform);
            var upgradeMsg = obj.GetComponent<StageUpgradeMsg>();
            upgradeMsg.Show();
        }
    }

    private void OnDestroy()
    {
        // Mirrors the subscriptions made in Start, then stops any pending auto-hide coroutine.
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("start_game", OnStartGame);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_upgrade_dlg_closed", OnUpgradeClosed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_level_up_stage_msg", OnStageLevelUpMsg);

        Reg.OnRefreshUpgradeButton.RemoveListener(UpdateUpgradeButtons);

        Reg.OnShowFloatPig.RemoveListener(ShowFloatPig);

        DestroyHideFloatPigTask();
    }
}
