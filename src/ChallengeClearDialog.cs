/*
 * Runs the revive dialog shown when a challenge run ends. It offers a one-time free revive on its
 * first showing, a rewarded video, or a "no" path that resets the run and restarts the challenge.
 * Show reads the remaining continue count, decides the free-revive case from a stored flag, sets
 * up the video button, plays the entry animation, hooks the buttons and the ad events for both
 * continue slots, and reports analytics. The ad handlers share isRewarded and isClickVideoBtn: the
 * reward event only sets a flag, and the later close event acts on it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Carries the challenge id into the clear and continue dialogs; the base context is built with
/// null.
/// </summary>
public class ChallengeClearDialogContext : DialogContext {
    public int ChallengeId { get; private set; }

    public ChallengeClearDialogContext(int challengeId) : base(null) {
        ChallengeId = challengeId;
    }
}

public class ChallengeClearDialog : Dialog<ChallengeClearDialogContext> {
    
    // area in the container
    [SerializeField]
    RectTransform panelArea;
    [SerializeField]
    RectTransform navBarTransform;
    [SerializeField]
    protected RectTransform topAreaContainer;
    [SerializeField]
    protected RectTransform middleAreaContainer;
    [SerializeField]
    protected RectTransform buttonAreaContainer;
    [SerializeField]
    public Button backBtn;
    [SerializeField]
    public Button watchVideoBtn;
    [SerializeField]
    public Image videoImage;
    [SerializeField]
    public Image watchVideoLoading;
    [SerializeField]
    public Text watchVideoTxt;
    [SerializeField]
    public Button noBtn;
    [SerializeField]
    public Text leftChanceText;

    private Sequence tweener;
    /// <summary>
    /// Holds the looping pulse on the video button; PlayVideoButtonAnim kills any stored one before
    /// building a new one, so only one pulse is referenced at a time.
    /// </summary>
    private Sequence videoBtnAnim;
    /// <summary>
    /// Set by the first video click and not cleared in this class, so later clicks and later load
    /// events are ignored for the rest of the dialog's life.
    /// </summary>
    private bool isClickVideoBtn;
    private bool shownWatchADLoading;
    private bool isRewarded;
    private string Tag = "continue";

    [Header ("Guide")]
    [SerializeField]
    public Image reviveGuideMask;
    /// <summary>
    /// True while the free revive is offered; it blocks the No button and hides the ad icons on the
    /// video button.
    /// </summary>
    private bool isShowReviveFirstTime;

    public override void Show() {
        base.Show();

        leftChanceText.text = ChallengeInfos.Instance.GetLeftContinueCount().ToString();

        // Must run before UpdateVideoStat, which reads isShowReviveFirstTime to hide the video
        // icon, spinner and text.
        isShowReviveFirstTime = ShowFreeReviveAtFirstTime ();

        // Only the ChallengeContinue2 slot is checked here; in the free-revive case the button is
        // treated as loaded anyway, e.g. first showing with no ad ready still gives
        // UpdateVideoStat(true) and an interactable button.
        bool isLoaded = AppHintRewardAd.ChallengeContinue2.IsLoadedWhenShow();
        UpdateVideoStat(isShowReviveFirstTime ? true : isLoaded);
        
        // Runs after UpdateVideoStat because PlayShowAnimation only starts the pulse when the
        // video button is active, which UpdateVideoStat guarantees.
        PlayShowAnimation();

        backBtn.onClick.AddListener (OnBackClicked);
        watchVideoBtn.onClick.AddListener (OnVideoButtonClick);
        noBtn.onClick.AddListener (OnNoButtonClicked);
        // Both slot names route to the same handlers, so the reward and close flow is identical
        // whichever slot played.
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("challengeContinueVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("challengeContinueVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("challengeContinueVideoClosed", OnVideoClosed);
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("challengeContinue2VideoRewarded", OnVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("challengeContinue2VideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("challengeContinue2VideoClosed", OnVideoClosed);

        PlatformUtils.ReportEvent(Tag, "show_dialog", string.Empty);

        int chapter = ChallengeInfos.Instance.GetCurrentChapter();
        // The event key joins challenge and chapter, e.g. challenge 5 in chapter 2 gives "5_2",
        // with the chapter's fail count as value.
        PlatformUtils.ReportEvent ("ch_fail_count", dialogContext.ChallengeId.ToString()+"_"+chapter.ToString(), UserBehaviour.Instance.GetChallengeFailCountInCurrentChapter(dialogContext.ChallengeId, chapter).ToString());
    }

    private void PlayShowAnimation() {
        // Originals are captured first; zero-duration moves then jump the nav bar and top area 5
        // world units up and the buttons 5 down, and the eased moves bring them back.
        Vector3 originNavPos = navBarTransform.position;
        Vector3 originTopPos = topAreaContainer.position;
        Vector3 originButtonPos = buttonAreaContainer.position;

        navBarTransform.DOMoveY(originNavPos.y + 5.0f, 0.0f);
        topAreaContainer.DOMoveY(originTopPos.y + 5.0f, 0.0f);
        buttonAreaContainer.DOMoveY(originButtonPos.y - 5.0f, 0.0f);

        navBarTransform.DOMoveY(originNavPos.y, 0.4f).SetEase(Ease.OutBack);
        topAreaContainer.DOMoveY(originTopPos.y, 0.5f).SetEase(Ease.OutBack);
        buttonAreaContainer.DOMoveY(originButtonPos.y, 0.4f).SetEase(Ease.OutBack);

        if (watchVideoBtn.gameObject.activeSelf)
        {
            PlayVideoButtonAnim(watchVideoBtn);
        }
    }

    void OnDestroy() {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("challengeContinueVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinueVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinueVideoClosed", OnVideoClosed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("challengeContinue2VideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinue2VideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinue2VideoClosed", OnVideoClosed);
    }

    /// <summary>
    /// Returns false for every call, so this dialog leaves only through its own button handlers.
    /// </summary>
    public override bool Closable() 
    {
        return false;
    }

    private void OnBackClicked() 
    {
        Close();
        SceneNavigator.GotoChallengeList(false, true);
    }

	private void OnNoButtonClicked() 
    {
        Debug.Log ("+++ ChallengeClearDialog.OnNoButtonClicked");
        // During the free revive the No button does nothing, leaving the free revive or Back as
        // the only ways out.
        if (isShowReviveFirstTime)
        {
            return;
        }

        StopVideoButtonAnim (watchVideoBtn);
        
        // Max score is updated from the current score before ResetScore clears it; swapping these
        // would record the cleared score.
        GameRecord.ResetRemainingCount (dialogContext.ChallengeId);
        GameRecord.UpdateMaxScore (dialogContext.ChallengeId, GameRecord.GetCurScore ());
        GameRecord.ResetScore ();

        Close();
        SceneNavigator.ReStartChallenge(true);   

        UserStrategy.RecordChallengeRetryTimes ();

        PlatformUtils.ReportEvent (Tag, "no", string.Empty);

        UserBehaviorUtil.TrackUserBehavior ("cl_continue", "no", true);
    }

    public void OnVideoButtonClick() 
    {
        Debug.Log ("+++ ChallengeClearDialog.OnVideoButtonClick");
        if (isClickVideoBtn)
        {
            return;
        }
        isClickVideoBtn = true;
        // The continue count is recorded on click, for both the free and the video path.
        ChallengeInfos.Instance.RecordContinueCount();

        SoundHelper.Button();

        // Captured before the flag is cleared so the "yes" report below sends "1" for a free
        // revive and "0" for a video.
        bool isFreeRevive = isShowReviveFirstTime;
        if (isShowReviveFirstTime)
        {
            isShowReviveFirstTime = false;
            reviveGuideMask.gameObject.SetActive (false);
            // The free revive grants 2 through ChangeRemainingCount, the same amount a rewarded
            // video grants in OnVideoClosed.
            GameRecord.ChangeRemainingCount (dialogContext.ChallengeId, 2);
            Close();
            Reg.EventDispatcher.DispatchEvent("restart_game"); 
        }else 
        {
            // The video path shows the ad directly and registers a callback that adds 3 to
            // Reg.HitHeadOffsetForTimeCalc and refreshes the current level; this path does not
            // close the dialog itself.
            Evledex4Unity.Instance.ShowVideoAd ("21");
            AdVedioCallBack.Instance.SetCallback (() => 
            {
                Reg.HitHeadOffsetForTimeCalc += 3;
                SceneNavigator.RefreshChallenge (ChallengeInfos.Instance.currentLevelId, -1, true);

                UserStrategy.RecordChallengeRetryTimes();
            });
        }

        PlatformUtils.ReportRealTimeEvent(Tag, "click_video_btn", string.Empty);
		PlatformUtils.ReportEvent(Tag, "ad_click", "1");
        PlatformUtils.ReportEvent(Tag, "yes", !isFreeRevive ? "0" : "1");

        UserBehaviorUtil.TrackUserBehavior ("cl_continue", "yes", true);
    }
    
    /// <summary>
    /// Stops the pulse before the base close so no looping sequence keeps scaling the button
    /// afterwards.
    /// </summary>
    public override void Close() {
        tweener.Kill();
        tweener = null;
        StopVideoButtonAnim(watchVideoBtn);
        base.Close();
    }

    /// <summary>
    /// Acts only if a reward event arrived first; otherwise the button is disabled so the same
    /// unrewarded flow cannot be started again here.
    /// </summary>
    void OnVideoClosed(AppEvent evt) {
        StopVideoButtonAnim (watchVideoBtn);

        if (isRewarded)
        {
            isRewarded = false;
            watchVideoBtn.gameObject.SetActive(false);
            GameRecord.ChangeRemainingCount(dialogContext.ChallengeId, 2);
            Close();
            Reg.EventDispatcher.DispatchEvent("restart_game");
            Reg.EventDispatcher.DispatchEvent("challenge_revive");
        } else {
            watchVideoBtn.interactable = false;
        }
        PlatformUtils.ReportRealTimeEvent(Tag, "use_video", GameRecord.GetLevelName(ChallengeInfos.Instance.currentLevelOrder));
    }

    void OnVideoReward(AppEvent<string> evt) {
        isRewarded = true;
        // Clamps the retry counter two below the configured interstitial threshold; with a
        // threshold of 5, any count of 4 or more becomes 3.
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

    void UpdateVideoStat(bool isLoaded) 
    {
        // Loaded shows the video icon and enables the button; not loaded shows the spinner and
        // disables it.
        shownWatchADLoading = !isLoaded;
        watchVideoBtn.gameObject.SetActive(true);
        watchVideoBtn.interactable = !shownWatchADLoading;
        watchVideoLoading.gameObject.SetActive(shownWatchADLoading);
        videoImage.gameObject.SetActive(!shownWatchADLoading);

        // The free revive hides all ad visuals whatever the load state.
        if (isShowReviveFirstTime)
        {
            videoImage.gameObject.SetActive(false);
            watchVideoLoading.gameObject.SetActive(false);
            watchVideoTxt.gameObject.SetActive(false);
        }

        // The single & evaluates both sides; the fill event is sent only for a loaded ad outside
        // the free revive.
        if (! isShowReviveFirstTime & isLoaded)
            PlatformUtils.ReportEvent(Tag, "ad_fill", "1");
        
    }

    void PlayVideoButtonAnim(Button buttonObject) 
    {
        StopVideoButtonAnim (buttonObject);
        buttonObject.gameObject.transform.localScale = Vector3.one;

        videoBtnAnim = DOTween.Sequence ();
        // One cycle is a 1.8 s wait, two 0.4 s pulses to 1.1 scale, each followed by 0.1 s, 2.8 s
        // in all; SetLoops(-1) repeats it until killed.
        videoBtnAnim.AppendInterval (1.8f);
        videoBtnAnim.Append (buttonObject.gameObject.transform.DOScale (1.1f, 0.2f));
        videoBtnAnim.Append (buttonObject.gameObject.transform.DOScale (1.0f, 0.2f));
        videoBtnAnim.AppendInterval (0.1f);
        videoBtnAnim.Append (buttonObject.gameObject.transform.DOScale (1.1f, 0.2f));
        videoBtnAnim.Append (buttonObject.gameObject.transform.DOScale (1.0f, 0.2f));
        videoBtnAnim.AppendInterval (0.1f);
        videoBtnAnim.SetLoops (-1);
    }

    /// <summary>
    /// Kills whatever sequence is stored in videoBtnAnim and clears the field, whichever button is
    /// passed.
    /// </summary>
    void StopVideoButtonAnim(Button buttonObject) 
    {
        if (videoBtnAnim != null)
        {
            videoBtnAnim.Kill ();
            videoBtnAnim = null;
        }
    }

    // show free revive botton at first time  
    private bool ShowFreeReviveAtFirstTime()
    {
        // The flag defaults to true when absent, so the first showing offers the free revive; the
        // guide mask appears and the flag is stored false one second later.
        bool freeRevive = CPlayerPrefs.GetBool ("guide_challenge_revive_first_time", true);
        if (freeRevive)
        {
            Timer.Schedule (1.0f, () => {
                reviveGuideMask.gameObject.SetActive (true);
                CPlayerPrefs.SetBool ("guide_challenge_revive_first_time", false);
            }, this);
        }
        return freeRevive;
    }
}
