using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The controller of a normal level: its HUD (level, ink left, pause and hint buttons), the ink the
/// lines use, the hint, and the end of the level (game_over from the ball or a portal): the result
/// goes into GameRecord and the win page (WinPageDialog) is opened, or the continue page before it.
/// The phone records the play for the win page's share part; a level not passed yet shows its guide.
/// </summary>
public class GameController : BasePageController
{
    public static GameController Instance { get; private set; }

    [SerializeField]
    private GameObject level;
    [SerializeField]
    private RectTransform navBar;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text inkText;
    [SerializeField]
    private Button pauseButton;
    [SerializeField]
    private Button hintButton;

    private int currentLevel;
    private LevelInfo levelInfo;
    private int inkVolume;
    private int inkUsed;
    private bool isOver;
    private bool isHintShown;
    private float navBarHeight = -1;
    private Dialog inkLimitDialog;
    private bool isRecording;
    private GameObject guide;
    private GameObject hintHand;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("game_over", OnGameOver);
        Reg.EventDispatcher.AddEventListener<AppEvent>("restart_game", OnRestartGame);
        Reg.EventDispatcher.AddEventListener<AppEvent>("use_hint", OnFreeHint);
        Reg.EventDispatcher.AddEventListener<AppEvent>("get_free_hint", OnFreeHint);
        Reg.OnHintCost.AddListener(OnHintCost);
        Reg.OnDrawWhenNoMoreInk.AddListener(OnNoMoreInk);
        Reg.OnBallSpriteChanged.AddListener(OnUpdateBall);
        Reg.EventDispatcher.AddEventListener<AppEvent>("start_record", OnStartRecord);
        Reg.OnLevelStartPainting.AddListener(OnLevelStartPainting);
        Reg.OnStickGuideStop.AddListener(OnStickGuideStop);
    }

    void OnDestroy()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("game_over", OnGameOver);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("restart_game", OnRestartGame);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("use_hint", OnFreeHint);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("get_free_hint", OnFreeHint);
        Reg.OnHintCost.RemoveListener(OnHintCost);
        Reg.OnDrawWhenNoMoreInk.RemoveListener(OnNoMoreInk);
        Reg.OnBallSpriteChanged.RemoveListener(OnUpdateBall);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("start_record", OnStartRecord);
        Reg.OnLevelStartPainting.RemoveListener(OnLevelStartPainting);
        Reg.OnStickGuideStop.RemoveListener(OnStickGuideStop);
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Start()
    {
        // the scene is Level<real id>; its order is the level played
        currentLevel = GameRecord.CurrentLevel;
        string sceneName = SceneManager.GetActiveScene().name;
        int levelId;
        if (sceneName.StartsWith("Level") && int.TryParse(sceneName.Substring("Level".Length), out levelId))
        {
            currentLevel = GameRecord.GetOrderById(levelId);
            GameRecord.CurrentLevel = currentLevel;
        }
        levelInfo = GameRecord.GetLevelInfo(currentLevel);

        inkVolume = GameRecord.InkVolume;
        PhysicsLinePainter.Instance.LimitedInk = inkVolume;
        Ball.Instance.MyRigidBody.Sleep();
        OnUpdateBall();

        levelText.text = string.Format("LEVEL {0}", GameRecord.GetDisplayLevel(currentLevel));
        UpdateInkText();
        pauseButton.onClick.AddListener(OnPauseClicked);
        hintButton.onClick.AddListener(OnHintClicked);
        hintButton.gameObject.SetActive(UserStrategy.ShouldShowLevelHintBtn());

        // a level not passed yet shows its guide and the spotlight on its target; the hand points at the hint
        var guidePrefab = LevelGuideManager.Instance.GetLevelPrefab(currentLevel);
        if (guidePrefab != null)
        {
            guide = Instantiate(guidePrefab, level.transform);
            LevelSceneMaskAnim.SetupMask(level.transform, level, navBar.parent.gameObject);
        }
        if (hintButton.gameObject.activeSelf && UserStrategy.ShouldShowHintHand(currentLevel))
        {
            hintHand = Instantiate(Resources.Load<GameObject>("Prefabs/Guides/HintGuideHand"), hintButton.transform);
            UserStrategy.SetHintHandShown();
        }

        UserStrategy.RecordRetryTimes();
        UserBehaviour.Instance.RecordLevelStartTime();
        PlatformUtils.RequestNotificationOnLevelStart(currentLevel);
        Debug.Log("+++ GameController level " + currentLevel + " (" + GameRecord.GetLevelName(currentLevel) + "), ink " + inkVolume);

        // a replay after a hint keeps the hint
        if (SceneNavigator.mShowHint)
        {
            SceneNavigator.mShowHint = false;
            ShowHint();
        }
    }

    public bool hasShownHint()
    {
        return isHintShown;
    }

    /// <summary>
    /// Whether a world point lies under the navigation bar at the top of the screen.
    /// </summary>
    public bool IsPointInsideNavbar(Vector3 point)
    {
        if (navBarHeight < 0)
        {
            var scaler = navBar.GetComponentInParent<CanvasScaler>();
            float referenceHeight = scaler != null ? scaler.referenceResolution.y : Screen.height;
            navBarHeight = navBar.rect.size.y * Screen.height / referenceHeight;
        }

        var screenPoint = Camera.main.WorldToScreenPoint(point);
        return Screen.height - screenPoint.y < navBarHeight;
    }

    public void OnInkConsumed(int ink)
    {
        inkUsed += ink;
        UpdateInkText();
    }

    public void WakeUpBall()
    {
        Debug.Log("+++ GameController_WakeUpBall");
        Ball.Instance.MyRigidBody.WakeUp();
    }

    /// <summary>
    /// Takes the level's objects and lines off the screen (the win page's ball animation plays
    /// over it).
    /// </summary>
    public void ClearLevelObjects()
    {
        if (level != null)
        {
            level.SetActive(false);
        }
        foreach (var line in GameObject.FindGameObjectsWithTag("Line"))
        {
            Destroy(line);
        }
    }

    private void UpdateInkText()
    {
        inkText.text = string.Format("{0}ml", Mathf.Max(inkVolume - inkUsed, 0));
    }

    private void OnUpdateBall()
    {
        if (Ball.Instance != null)
        {
            BallManager.Instance.SetupBallEffect(Ball.Instance.gameObject);
        }
    }

    protected override bool HandleBackEvent()
    {
        OnPauseClicked();
        return true;
    }

    private void OnPauseClicked()
    {
        if (isOver)
        {
            return;
        }
        DialogUtil.ShowDialogWithContext("PauseDialog", new PauseDialogContext(false));
    }

    private void OnRestartGame(AppEvent evt)
    {
        Debug.Log("+++ GameController_OnRestartGame");
        UserBehaviour.Instance.RecordUnfinishedLevel(currentLevel, inkUsed);
        UserStrategy.RecordCurLevelFailureTimes(true);
        SceneNavigator.RefreshLevel(currentLevel, isHintShown);
    }

    private void OnNoMoreInk()
    {
        // one reminder at a time: the touch that asked for it may still be held
        if (inkLimitDialog == null)
        {
            inkLimitDialog = DialogUtil.ShowDialogWithContext("InkLimitRemindDialog", new InkLimitRemindDialogContext(PhysicsLinePainter.Instance.LimitedInk));
        }
    }

    #region ----- recording and guides -----
    // the phone records the play from its first line to the level's end
    private void OnStartRecord(AppEvent evt)
    {
        if (!isRecording)
        {
            isRecording = true;
            PlatformUtils.StartRecordVideo(Utils.ImageUtil.GetVideoFilePath(), currentLevel);
        }
    }

    // drawing ends the hint hand; the first line that drops ends the level's guide
    private void OnLevelStartPainting()
    {
        if (hintHand != null)
        {
            Destroy(hintHand);
        }
    }

    private void OnStickGuideStop()
    {
        if (guide != null)
        {
            Destroy(guide);
        }
    }
    #endregion

    #region ----- hint -----
    // The hint costs GameRecord.HINT_COST coins: HintRemindDialog asks first unless the player
    // chose not to be asked again; without the coins the shop opens.
    private void OnHintClicked()
    {
        if (isOver || isHintShown)
        {
            return;
        }
        SoundHelper.Button();
        if (GameRecord.CoinsVolume < GameRecord.HINT_COST)
        {
            ShopDialog.ShowDialog(true);
        }
        else if (CPlayerPrefs.GetBool("shown_cost_coins_for_hint"))
        {
            GameRecord.CostCoins(GameRecord.HINT_COST);
            CPlayerPrefs.SetUsedHint(true);
            Reg.OnHintCost.Invoke();
        }
        else
        {
            DialogUtil.ShowDialog("HintRemindDialog");
        }
    }

    private void OnHintCost()
    {
        UserBehaviour.Instance.RecordUseHint(currentLevel);
        ShowHint();
    }

    private void OnFreeHint(AppEvent evt)
    {
        UserBehaviour.Instance.RecordUseHint(currentLevel);
        ShowHint();
    }

    // Each hint path of the level becomes a SensitiveZone; the first shows itself and then the next.
    private void ShowHint()
    {
        if (isHintShown || isOver)
        {
            return;
        }
        isHintShown = true;
        Debug.Log("+++ GameController_ShowHint");

        SensitiveZone first = null, last = null;
        foreach (var path in FindObjectsOfType<PathCreator>())
        {
            var obj = new GameObject("SensitiveZone");
            obj.tag = "SensitiveZone";
            obj.layer = LayerMask.NameToLayer("SensitiveZone");
            obj.AddComponent<PolygonCollider2D>().isTrigger = true;
            var zone = obj.AddComponent<SensitiveZone>();
            zone.SetPath(path, path.GetComponent<PathPlacer>());
            if (last != null)
            {
                last.SetNext(zone);
            }
            else
            {
                first = zone;
            }
            last = zone;
        }
        if (first != null)
        {
            first.RenderPath();
        }
    }
    #endregion

    #region ----- end of the level -----
    private void OnGameOver(AppEvent<bool> evt)
    {
        GameOver(evt.data);
    }

    private void GameOver(bool win)
    {
        if (isOver)
        {
            return;
        }
        isOver = true;
        Reg.isWin = win;
        PhysicsLinePainter.Instance.enabled = false;
        Ball.Instance.MyRigidBody.Sleep();
        Reg.videoRecordStatus = isRecording && PlatformUtils.StopRecordVideo();

        int highStar = GameRecord.StarInfo.GetLevelStar(currentLevel);
        int stars = 0;
        bool showContinuePage = false;
        if (win)
        {
            stars = levelInfo != null ? levelInfo.GetStarCount(inkUsed) : 3;
            UserStrategy.RecordNone3StarPassedLevel(false, stars);
            GameRecord.StarInfo.UpdateStarInfo(currentLevel, stars);
            GameRecord.Win(currentLevel);
            UserBehaviour.Instance.RecordWinLevel(currentLevel, inkUsed);
            if (stars < 3)
            {
                UserStrategy.RecordPlayNone3StarTimes();
                // the continue page comes instead of the win page when its rule says so; it counts anew from then
                showContinuePage = UserStrategy.IsShowContinuePage();
                if (showContinuePage)
                {
                    GameRecord.continueRetryCount = 0;
                }
            }
        }
        else
        {
            Reg.EventDispatcher.DispatchEvent(new AppEvent("show_star_fail"));
            UserBehaviour.Instance.RecordFailLevel(currentLevel, inkUsed);
            UserStrategy.RecordCurLevelFailureTimes(false);
        }
        Debug.Log("+++ GameController_GameOver " + (win ? "won" : "lost") + " level " + currentLevel + ", ink " + inkUsed + ", stars " + stars + " (best before " + highStar + ")");

        // the star's win animation plays before the page comes
        Timer.Schedule(win ? 1f : 0.5f, () =>
        {
            // the win page rates and credits the coins of the result (first pass 10/15/24 for 1/2/3 stars)
            var context = new WinPageDialogContext(win, inkUsed, highStar, stars, Reg.videoRecordStatus, false,
                !UserStrategy.ShouldShowSuperBundleEntryInWinpage(), GiftType.None, null);
            // styles 0 and 1 are NewMoreSolutionDialog's own (it tells them apart), style 2 the older MoreSolutionDialog2
            int style = ConfigController.GetContinuePageStyle();
            if (showContinuePage && style == 2)
            {
                DialogUtil.ShowDialogWithContext("MoreSolutionDialog2", new MoreSolutionDialog2Context(currentLevel, stars, context));
            }
            else if (showContinuePage)
            {
                DialogUtil.ShowDialogWithContext("NewMoreSolutionDialog", new NewMoreSolutionDialogContext(currentLevel, stars, style, context));
            }
            else
            {
                DialogUtil.ShowDialogWithContext("WinPageDialog", context);
            }
        }, this);
    }
    #endregion
}
