/*
 * Pause menu for both normal and challenge play, where PauseDialogContext tells which mode is
 * active. Show sets the sound and music icons from GameOptions, picks which shortcut button to
 * show, scales the panel in on unscaled time, freezes gameplay with timeScale 0 and starts the ad
 * pause timer. Each button handler closes the dialog before navigating or dispatching an event,
 * and most of them record a tracking event under pageName. OnDestroy sets timeScale back to 1
 * whichever way the dialog ends.
 */
using System;
using Boo.Lang;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class PauseDialogContext : DialogContext
{
    /// <summary>
    /// from is passed straight to the base context; only the challenge flag is stored here.
    /// </summary>
    public PauseDialogContext(bool isChallenge, string from = null) : base(from)
    {
        IsChallenge = isChallenge;
    }

    /// <summary>
    /// The setter is protected, so outside code can read the mode but cannot change it after
    /// construction.
    /// </summary>
    public bool IsChallenge { get; protected set; }
}

public class PauseDialog : Dialog<PauseDialogContext>
{
    [SerializeField] protected Image maskImage;
    [SerializeField]
    protected RectTransform panelTransform;
    [SerializeField]
    protected GameObject levelsButton;
    [SerializeField]
    protected GameObject retryButton;
    [SerializeField]
    protected GameObject resumeButton;
    [SerializeField]
    protected Image soundIcon;
    [SerializeField]
    protected Sprite soundOn;
    [SerializeField]
    protected Sprite soundOff;
    [SerializeField]
    protected Image musicIcon;
    [SerializeField]
    protected Sprite musicOn;
    [SerializeField]
    protected Sprite musicOff;

    [Header("go normal btn")]
    [SerializeField] protected GameObject goNormalLevelBtn;
    [SerializeField] private Text levelText;

    [Header("go challenge btn")]
    [SerializeField]
    protected GameObject goChallengeBtn;
    [SerializeField]
    private Image challengeIcon;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text progressText;
    [SerializeField]
    private Image line;
    [SerializeField]
    private Image itemBg;
    [SerializeField]
    private Image playBg;
    /// <summary>
    /// Tracking page key chosen in Show: "cl_pause" in challenge mode, otherwise "pause"; every
    /// tracking call below reads it.
    /// </summary>
    string pageName;
    public override void Show()
    {
        base.Show();
        soundIcon.sprite = GameOptions.Instance.IsSoundOn ? soundOn : soundOff;
        musicIcon.sprite = GameOptions.Instance.IsMusicOn ? musicOn : musicOff;

        // In challenge mode the dialog offers a way back to the normal level and hides the
        // challenge shortcut.
        if (dialogContext.IsChallenge)
        {
            goNormalLevelBtn.SetActive(true);
            goChallengeBtn.SetActive(false);

            //  普通关卡中的当前关卡序号
            SceneNavigator.mIsChallenge = false;
            // SceneNavigator.mIsChallenge is cleared just for this call and set back to true
            // afterwards, so the label is built in normal-level mode while the session stays
            // flagged as a challenge.
            levelText.text = LocalizedText.Format("go_to_level_0", GameRecord.GetDisplayLevel(GameRecord.CurrentLevel));
            SceneNavigator.mIsChallenge = true;
        }
        else //在普通关卡中、当挑战关卡解锁了
        {
            // When the challenge is not unlocked, neither button is touched, so both keep the
            // active state they had in the prefab.
            if (UserStrategy.IsChallengeUnlocked())
            {
                goNormalLevelBtn.SetActive(false);
                goChallengeBtn.SetActive(false);
            }
        }

        pageName = dialogContext.IsChallenge ? "cl_pause" : "pause";
        // Same scale-in as the other dialogs; SetUpdate(true) keeps the tween running after
        // timeScale drops to 0.
        panelTransform.localScale = Vector3.forward;
        panelTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetUpdate(true);
        Time.timeScale = 0f;
        // Paired with stopPauseTimer in the resume, level-list, home, sound and music handlers.
        AdVedioCallBack.Instance.startPauseTimer();
    }

    // 更新挑战界面显示的内容
    private void SetChallengeGuideUI()
    {
        // With no current challenge the first configured challenge is shown, so Challenges must
        // hold at least one entry.
        ChallengeConfig config = ChallengeInfos.Instance.GetCurrentChallengeConfig();
        if (config == null)
        {
            config = ChallengeInfos.Instance.Challenges[0];
        }
        string name = config.DisplayName;
        // Only a non-empty name is upper-cased; null or empty is passed through as is.
        nameText.text = !string.IsNullOrEmpty(name) ? name.ToUpper() : name;

        // 玩到第几章
        int playingChapter = ChallengeInfos.Instance.GetPlayingChapter(config.id);
        // For example, chapter 3 gives the localized "challenge" text, a space, then "3".
        progressText.text = LocalizedText.Text("challenge") + " " + playingChapter;


        // 更新外观
        Sprite sp = ChallengeInfos.GetChallengeSprite(name);
        // Sprite lookups use the name before upper-casing; each image is replaced only when a
        // sprite is found, otherwise the prefab sprite stays.
        if (sp != null)
        {
            challengeIcon.sprite = sp;
        }
        Sprite itemBgSp = ChallengeInfos.GetChallengeItemBgSprite(name);
        if (itemBgSp != null)
        {
            itemBg.sprite = itemBgSp;
        }
        Sprite itemLineSp = ChallengeInfos.GetChallengeItemLineSprite(name);
        if (itemLineSp != null)
        {
            line.sprite = itemLineSp;
        }
        Sprite itemPlayBgSp = ChallengeInfos.GetChallengeItemPlayBgSprite(name);
        if (itemPlayBgSp != null)
        {
            playBg.sprite = itemPlayBgSp;
        }
    }


    private void OnDestroy()
    {
        // Restores normal time even if the dialog is destroyed without any button being pressed.
        Time.timeScale = 1f;
    }

    public void OnLevelListClicked()
    {
        Debug.Log("+++PauseDialog_OnLevelListClicked");
        AdVedioCallBack.Instance.stopPauseTimer();
        // The context is kept in a local before Close, so the branch below uses the context held
        // at click time.
        PauseDialogContext context = dialogContext;
        Close();
        if (context.IsChallenge)
        {
            SceneNavigator.GotoChallengeList(false, true);
        }
        else
        {
            // Before leaving the level, these five UserBehaviour flags are turned off; the home
            // and challenge handlers clear the same set.
            UserBehaviour.Instance.RecordFloatHintShow(false);
            UserBehaviour.Instance.SetFreeHintEnable(false);
            UserBehaviour.Instance.RecordAdLoaded(false);
            UserBehaviour.Instance.SetSkipLevelEnable(false);
            UserBehaviour.Instance.RecordSpinButtonShow(false);
            SceneNavigator.GotoLevelList(false, GameRecord.CurrentLevel);
        }

        UserBehaviorUtil.TrackUserBehavior(pageName, "level", true);
    }

    public void OnRetryClicked()
    {

        Close();
        // The dialog closes first, then the "restart_game" event is raised for listeners to
        // restart the level.
        Reg.EventDispatcher.DispatchEvent("restart_game");
        UserBehaviorUtil.TrackUserBehavior(pageName, "retry", true);
    }

    public void OnResumeClicked()
    {
        Debug.Log("+++ PauseDialog_OnResumeClicked");
        AdVedioCallBack.Instance.stopPauseTimer();
        Close();
        UserBehaviorUtil.TrackUserBehavior(pageName, "pause_play", true);
    }

    public void OnHomeClicked()
    {
        Debug.Log("+++ PauseDialog_OnHomeClicked");
        AdVedioCallBack.Instance.stopPauseTimer();
        Close();

        UserBehaviour.Instance.RecordFloatHintShow(false);
        UserBehaviour.Instance.SetFreeHintEnable(false);
        UserBehaviour.Instance.RecordAdLoaded(false);
        UserBehaviour.Instance.SetSkipLevelEnable(false);
        UserBehaviour.Instance.RecordSpinButtonShow(false);
        SceneNavigator.GoHome();

        UserBehaviorUtil.TrackUserBehavior(pageName, "back_home", true);
    }

    public void OnSoundClicked()
    {
        // Icon and tracking label are read after the toggle, so both reflect the new state
        // ("ring_on" when sound is now on).
        AdVedioCallBack.Instance.stopPauseTimer();
        GameOptions.Instance.ToggleSound();
        soundIcon.sprite = GameOptions.Instance.IsSoundOn ? soundOn : soundOff;
        UserBehaviorUtil.TrackUserBehavior(pageName, GameOptions.Instance.IsSoundOn ? "ring_on" : "ring_off", true);
    }

    public void OnMusicClicked()
    {
        AdVedioCallBack.Instance.stopPauseTimer();
        GameOptions.Instance.ToggleMusic();
        musicIcon.sprite = GameOptions.Instance.IsMusicOn ? musicOn : musicOff;
    }

    #region ----- 普通关卡暂停 -----
    // 返回普通关卡
    public void OnNormalLevelClicked()
    {
        Debug.Log("+++ PauseDialog_OnLevelListClicked");
        Close();
        // The challenge flag is cleared before GotoLevel so the current normal level is opened
        // instead of a challenge.
        SceneNavigator.mIsChallenge = false;
        SceneNavigator.GotoLevel(GameRecord.CurrentLevel, true);

        UserBehaviorUtil.TrackUserBehavior(pageName, "back_normal", true);
    }

    public void OnChallengeClicked()
    {
        Debug.Log("+++ PauseDialog_OnChallengeClicked");
        Close();

        // The level name is read before navigating and sent as the extra value of the "ch_entry"
        // report.
        string lvName = GameRecord.GetLevelName(GameRecord.CurrentLevel);

        UserBehaviour.Instance.RecordFloatHintShow(false);
        UserBehaviour.Instance.SetFreeHintEnable(false);
        UserBehaviour.Instance.RecordAdLoaded(false);
        UserBehaviour.Instance.SetSkipLevelEnable(false);
        UserBehaviour.Instance.RecordSpinButtonShow(false);
        SceneNavigator.GotoChallengeList(false, true);
        PlatformUtils.ReportEvent("ch_entry", "pause_dialog", lvName);

        UserBehaviorUtil.TrackUserBehavior(pageName, "back_challenge", true);
    }
    #endregion
}
