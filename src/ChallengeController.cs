/*
 * Runs one challenge session. Start rebuilds the session from the run state kept in Reg and
 * GameRecord (hit count, stage difficulties, score), sets up the ball, both spawners, the HUD and
 * the obstacle timer, and unfreezes input last. Update records taps, and FixedUpdate turns each
 * tap into a short push on the ball and wraps the ball across the side edges. Dispatcher events
 * drive the rest. A touched obstacle adds score and coins, advances the stage, respawns blocks and
 * restarts the timer. The run ends through GameOver when a timeout meets the ball on a platform,
 * or when a game_over event arrives.
 */
using DG.Tweening;
using UnityEngine;

public class ChallengeController : BasePageController
{
    /// <summary>
    /// Lower bound in seconds for obstacleDuration. It is applied after CalculateObstacleAliveTime,
    /// whose result decays as hits accumulate.
    /// </summary>
    private const float obstacleMinDuration = 3f;
    private static ChallengeController instance;
    /// <summary>
    /// Assigned in Awake and set back to null in OnDestroy, so it is null once this controller is
    /// gone.
    /// </summary>
    public static ChallengeController Instance
    {
        get { return instance; }
        private set
        {
            instance = value;
        }
    }

    /// <summary>
    /// Each listener added here has a matching removal in OnDestroy, with the same event name and
    /// delegate type. A new listener needs both, or the dispatcher keeps calling into a destroyed
    /// controller. hud is read here before Start's FindObjectOfType fallback, so it must already be
    /// assigned in the inspector.
    /// </summary>
    protected override void Awake()
    {
        Instance = this;
        Camera.main.gameObject.AddComponent<ResizeCamera>();
        // Only one pointer is reported, so Input.mousePosition in FixedUpdate follows a single
        // finger.
        Input.multiTouchEnabled = false;
        base.Awake();
        Reg.OnBallSpriteChanged.AddListener(OnUpdateBall);
        Reg.EventDispatcher.AddEventListener("touch_obstacle", (System.Action<AppEvent<ChallengeItem, Obstacle.Part>>)OnObstacleTouched);
        Reg.EventDispatcher.AddEventListener<AppEvent>("challenge_revive", OnChallengeRevived);
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("ball_touch_platformer", OnBallTouchPlatformer);
        Reg.EventDispatcher.AddEventListener<AppEvent>("restart_game", OnRestartGame);
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("game_over", OnGameOver);
        // The timer is optional. Without it, OnTimeChanged never fires and isTimeout stays false,
        // so no run ends by timeout.
        if (null != hud.timerProgress)
        {
            hud.timerProgress.OnTimeChanged += OnTimeChanged;
        }

        blockObjects = new System.Collections.Generic.List<GameObject>();
    }

    /// <summary>
    /// Blocks spawned by TryAddBlock for the current obstacle. All of them are destroyed and the
    /// list is cleared on each obstacle touch.
    /// </summary>
    private System.Collections.Generic.List<GameObject> blockObjects = null;
 
    /// <summary>
    /// Mirrors Awake. Listeners are removed, the timer is stopped and the red-dot tween is killed,
    /// so no callback reaches this object after it is gone.
    /// </summary>
    private void OnDestroy()
    {
        isPlaying = false;
        Reg.OnBallSpriteChanged.RemoveListener(OnUpdateBall);
        Reg.EventDispatcher.RemoveEventListener("touch_obstacle", (System.Action<AppEvent<ChallengeItem, Obstacle.Part>>)OnObstacleTouched);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("challenge_revive", OnChallengeRevived);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("ball_touch_platformer", OnBallTouchPlatformer);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("restart_game", OnRestartGame);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("game_over", OnGameOver);
        if (null != hud.timerProgress)
        {
            hud.timerProgress.OnTimeChanged -= OnTimeChanged;
            hud.timerProgress.Stop();
        }
        shopBtnSeq.Kill();

        Instance = null;
    }

    [SerializeField]
    private GameObject backgroundPrefab;

    [SerializeField]
    private ChallengeHUD hud;

    [SerializeField]
    private Spawner spawner;

    [SerializeField]
    private BlockSpawner blockSpawner;

    /// <summary>
    /// Chapter id from ChallengeInfos. Used for the remaining count, max score, fail record and the
    /// clear dialog.
    /// </summary>
    private int challengeId = 0;


    /// <summary>
    /// Order looked up from the scene name in Start. It stays 0 when the scene name does not start
    /// with "level".
    /// </summary>
    private int currentLevel = 0;

    private bool isWin = false;

    /// <summary>
    /// True during Start's setup and after GameOver. It blocks pause, restart, back and any second
    /// GameOver.
    /// </summary>
    private bool _isFreeze = false;

    /// <summary>
    /// FixedUpdate moves the ball only while this is true.
    /// </summary>
    private bool isPlaying = false;

    private bool isPaused = false;

    /// <summary>
    /// True when Start finds Reg.HitHead above 0, meaning the run continues after a revive.
    /// </summary>
    private bool isRevive = false;

    private Vector3 ballPosition = Vector3.zero;

    private ChallengeBall ball = null;

    /// <summary>
    /// Set by the first valid tap, which also wakes the ball and removes the guide.
    /// </summary>
    private bool isStarted = false;

    /// <summary>
    /// True from a tap until the upward boost window in FixedUpdate ends.
    /// </summary>
    private bool isBallTowardsUp = false;

    private bool isBallMoving = false;

    /// <summary>
    /// Time spent in the current boost. It is reset to 0 when the boost ends.
    /// </summary>
    private float ballMoveTimer = 0;

    /// <summary>
    /// Seconds given to the timer. It is recomputed after every obstacle hit.
    /// </summary>
    private float obstacleDuration = 0;

    /// <summary>
    /// 第几关
    /// </summary>
    private int currentStage = 0;

    /// <summary>
    /// Consecutive hits scoring at least NUM_THREE. It raises the PolePoint score, and reaching
    /// NUM_THREE sets the ball on fire.
    /// </summary>
    private int perfectContinuousCount = 0;

    private void Start()
    {
        // Freezing first keeps taps and events that arrive during setup from triggering GameOver
        // or the buttons; the last lines of Start unfreeze.
        _isFreeze = true;
        isPlaying = false;

        // Reg.HitHead counts obstacle hits across scene loads. A positive value here means a
        // continued run, so the guide is hidden and the score is shown at once.
        isRevive = Reg.HitHead > 0;

        isStarted = false;
        isBallTowardsUp = false;
        isBallMoving = false;
        ballMoveTimer = 0;
        obstacleDuration = Mathf.Max(CalculateObstacleAliveTime(), obstacleMinDuration);

        challengeId = ChallengeInfos.Instance.GetCurrentChapterId();
        currentStage = Reg.CalculateStage(-1);

        // Example: scene "Level12" becomes "level12", the suffix "12" is parsed, and
        // GetOrderById(12) gives currentLevel. int.Parse throws if the suffix is not a number.
        var levelName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower();
        if (levelName.IndexOf("level") == 0)
        {
            var levelIdStr = levelName.Substring("level".Length);
            currentLevel = GameRecord.GetOrderById(int.Parse(levelIdStr));
            GameRecord.CurrentLevel = currentLevel;
        }

        UserStrategy.RecordRetryTimes();
        CoinSetter.isPositionRight = false;

        if (SceneNavigator.mIsRefresh)
        {
            SceneNavigator.mIsRefresh = false;
        }

        if (!PlatformUtils.IsOpenChallenge())
        {
            PlatformUtils.RecordOpenChallenge();
        }

        if (null != backgroundPrefab)
        {
            Instantiate(backgroundPrefab);
        }

        ball = ChallengeBall.Instance;
        if (null == hud)
        {
            hud = FindObjectOfType<ChallengeHUD>();
        }

        hud.titleText.text = string.Format("{0}", ChallengeInfos.Instance.GetCurrentChallengeName());

        if (null == spawner)
        {
            spawner = FindObjectOfType<Spawner>();
        }

        if (null == blockSpawner)
        {
            blockSpawner = FindObjectOfType<BlockSpawner>();
        }

        blockSpawner.Init(ball);
        // On revive, the ball's x is reset to 0 while y and z are kept, and the spawner starts on
        // a random side; a fresh run always starts with false.
        if (isRevive)
        {
            UpdateScore(0, false);
            if (null != hud.guideObject)
            {
                hud.guideObject.SetActive(false);
            }

            ball.transform.position = new Vector3(0, ball.transform.position.y, ball.transform.position.z);
            spawner.StartSpawn(RandomUtil.GetBool(0.5f));
        }
        else
        {
            if (null != hud.guideObject)
            {
                hud.guideObject.SetActive(true);
            }

            spawner.StartSpawn(false);
        }

        // Reads Reg.CurrentStageDifficulties[0], so that list must hold at least one entry here.
        TryAddBlock();

        if (null != hud.heartProgress)
        {
            hud.heartProgress.gameObject.SetActive(false);
        }

        // Reg.isShowShopEntryInGamePage is cleared after the check, so the red-dot animation plays
        // only on the first page where it was set.
        if (UserStrategy.ShouldShowShopSkinBtn())
        {
            if (Reg.isShowShopEntryInGamePage)
            {
                ShowShopSkinAnim(hud.shopButtonRedDot);
            }
            else
            {
                hud.shopButtonRedDot.gameObject.SetActive(false);
            }
            Reg.isShowShopEntryInGamePage = false;
        }

        hud.restartButton.onClick.AddListener(OnRestartClicked);
        hud.pauseButton.onClick.AddListener(OnPauseClicked);
        hud.shopEntryButton.onClick.AddListener(OnSpinButtonClick);
        // The timer gets the full duration twice and a third value of one third of it: 6 s gives
        // 1.98 s.
        if (null != hud.timerProgress)
        {
            var duration = obstacleDuration;
            hud.timerProgress.Init(duration, duration, duration * 0.33f);
        }

        OnUpdateBall();
        isPlaying = true;
        isPaused = false;
        _isFreeze = false;
        // Ads, the level-start notification and the notification check run only on a fresh run,
        // not after a revive.
        if (!isRevive)
        {
            PerformOtherActions();
        }
    }

    private void PerformOtherActions()
    {
        // The interstitial is preloaded if missing. If the strategy allows one and it is loaded,
        // it is shown half a second later, the retry counter is reset and the next one is
        // requested.
        if (!AppInterstialAd.isAdLoaded(AD_POSITION.GAMING_PAGE))
        {
            AppInterstialAd.LoadAd(AD_POSITION.GAMING_PAGE);
        }

        if (UserStrategy.IsShowChallengeInterstialAd() && AppInterstialAd.isAdLoaded(AD_POSITION.GAMING_PAGE))
        {
            Timer.Schedule(0.5f, () =>
            {
                AppInterstialAd.ShowAd(AD_POSITION.GAMING_PAGE);
                GameRecord.ChallengeRetryCount = 0;
                AppInterstialAd.LoadAd(AD_POSITION.GAMING_PAGE);
            }, this);
        }


        // Both reward ads are preloaded here so the continue and reward dialogs after GameOver can
        // use them.
        if (!AppHintRewardAd.ChallengeContinue2.IsLoaded())
        {
            AppHintRewardAd.ChallengeContinue2.LoadAd();
        }

        if (!AppHintRewardAd.ChallengeReward.IsLoaded())
        {
            AppHintRewardAd.ChallengeReward.LoadAd();
        }

        PlatformUtils.RequestNotificationOnLevelStart(currentLevel);

        // 这里检查是否从 Notification 中跳转
        OnHandledFromNotification();
    }

    /// <summary>
    /// NavBar height in screen pixels, computed on first use; -1 means not yet computed.
    /// </summary>
    private int navBarHeight = -1;

    /// <summary>
    /// 屏幕坐标是否位于导航栏内
    /// </summary>
    private bool IsPointInsideNavBar(Vector3 point)
    {
        if (navBarHeight < 0)
        {
            var cs = hud.GetComponent<UnityEngine.UI.CanvasScaler>();
            var navBar = hud.transform.Find("NavBar").GetComponent<RectTransform>();
            // Converts the NavBar height from the canvas reference resolution to pixels. A
            // 120-unit bar with a reference height of 1920 on a 2400 px screen gives 150 px.
            navBarHeight = (int)(navBar.rect.size.y * Screen.height / cs.referenceResolution.y);
        }

        // The world point is projected back to screen space, and its distance from the top edge is
        // compared with the bar height.
        var screenPoint = Camera.main.WorldToScreenPoint(point);
        return Screen.height - screenPoint.y < navBarHeight;
    }

    /// <summary>
    /// Set when the timer reaches zero and cleared by an obstacle touch. While set, taps are
    /// ignored.
    /// </summary>
    private bool isTimeout = false;

    /// <summary>
    /// Last value sent with ball_touch_platformer.
    /// </summary>
    private bool isOnFloor = false;

    /// <summary>
    /// Game over needs both the timeout and the ball on a platform. Whichever of the two comes
    /// second calls GameOver, here or in OnBallTouchPlatformer. The !isTimeout guard lets only the
    /// first zero tick act.
    /// </summary>
    private void OnTimeChanged(float time)
    {
        if (time <= 0 && !isTimeout)
        {
            isTimeout = true;
            if (isOnFloor)
            {
                GameOver(false);
            }
        }
    }

    private DG.Tweening.Sequence shopBtnSeq = null;

    /// <summary>
    /// 显示商店上的红点动画
    /// </summary>
    private void ShowShopSkinAnim(UnityEngine.UI.Image redDot)
    {
        redDot.gameObject.transform.localScale = Vector3.one;
        redDot.gameObject.SetActive(true);

        // One cycle lasts 1.8 s: a 0.8 s wait, then two 0.4 s pulses to 1.2 and back, each
        // followed by 0.1 s. SetLoops(-1) repeats it until StopShopSkinAnim or OnDestroy kills it.
        shopBtnSeq = DG.Tweening.DOTween.Sequence();
        shopBtnSeq.AppendInterval(0.8f);
        shopBtnSeq.Append(redDot.gameObject.transform.DOScale(1.2f, 0.2f));
        shopBtnSeq.Append(redDot.gameObject.transform.DOScale(1f, 0.2f));
        shopBtnSeq.AppendInterval(0.1f);
        shopBtnSeq.Append(redDot.gameObject.transform.DOScale(1.2f, 0.2f));
        shopBtnSeq.Append(redDot.gameObject.transform.DOScale(1f, 0.2f));
        shopBtnSeq.AppendInterval(0.1f);
        shopBtnSeq.SetLoops(-1);
    }

    private void StopShopSkinAnim()
    {
        Debug.Log("+++ChallengeController_StopShopSkinAnim");
        // Kill(false) stops the sequence without jumping to its end, so the dot is hidden wherever
        // its scale is.
        shopBtnSeq.Kill(false);
        shopBtnSeq = null;

        if (null != hud.shopButtonRedDot)
        {
            hud.shopButtonRedDot.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 来自 Notification 才会把 mIsChallenge 置为false
    /// </summary>
    private void OnHandledFromNotification()
    {

        // Reg.isFromStickManNotify keeps this from acting again once it has been handled.
        if (!Reg.isFromStickManNotify && PlatformUtils.IsFromStickManNotify())
        {
            SceneNavigator.mIsChallenge = false;
            Reg.isFromStickManNotify = true;
        }
    }

    private void OnUpdateBall()
    {
        // Listener for OnBallSpriteChanged, also called at the end of Start, so the ball always
        // gets the currently selected effect.
        if (null != ball)
        {
            BallManager.Instance.SetupBallEffect(ball.gameObject);
        }
    }

    private void SetBallOnFire()
    {
        if (null != ball)
        {
            // A purple fire ball keeps its purple fire, and any other ball switches to the plain
            // fire effect.
            BallManager.Instance.SetBallEffect(ball.gameObject, BallManager.Instance.CurrentBallType != BallType.Ball_Fire_Purple ? BallType.Ball_Fire : BallType.Ball_Fire_Purple);
        }
    }

    private void ResetBallEffect()
    {
        if (null != ball)
        {
            BallManager.Instance.SetupBallEffect(ball.gameObject);
        }
    }

    private void UpdateScore(int addedScore, bool updatePerfect = true)
    {
        if (null != hud.scoreText && null != hud.scoreAdditionText && null != hud.scoreStatusText)
        {

            // The callers add the score to GameRecord first, so this reads the new total. A total
            // of 0 only clears the text.
            var score = GameRecord.GetCurScore();
            if (score > 0)
            {
                var scorePos = hud.scoreText.transform.position;
                hud.scoreAdditionText.transform.position = scorePos;
                hud.scoreAdditionText.transform.localScale = Vector3.zero;

                var seq = DG.Tweening.DOTween.Sequence();
                // The text changes at the peak of the 1.4 scale, and the perfect logic runs when
                // the text shrinks back, 0.2 s after the hit.
                seq.Append(hud.scoreText.transform.DOScale(1.4f, 0.1f).OnComplete(() =>
                {
                    hud.scoreText.text = score.ToString();
                    hud.scoreAdditionText.text = "+" + addedScore;
                }));

                seq.Append(hud.scoreText.transform.DOScale(1.0f, 0.1f).OnComplete(() =>
                {

                    if (addedScore > 0 & updatePerfect)
                    {
                        // Streak example: successive PolePoint hits score 3, 6 and 9, because
                        // OnObstacleTouched reads the streak before this callback increments it to
                        // 1, 2 and 3. The third hit shows "Perfect x 3", sets the fire effect and
                        // triggers haptics.
                        if (addedScore >= ConstantKey.NUM_THREE)
                        {
                            perfectContinuousCount++;
                            if (perfectContinuousCount > 1)
                            {
                                hud.scoreStatusText.text = string.Format("Perfect x {0}", perfectContinuousCount);
                            }
                            else
                            {
                                hud.scoreStatusText.text = "Perfect";
                            }

                            if (perfectContinuousCount == ConstantKey.NUM_THREE)
                            {
                                SetBallOnFire();
                            }

                            if (perfectContinuousCount >= ConstantKey.NUM_THREE)
                            {
                                PlatformUtils.performHapticFeedback();
                            }
                        }
                        else
                        {
                            // A lower-scoring hit ends the streak and restores the normal ball
                            // effect.
                            hud.scoreStatusText.text = string.Empty;
                            perfectContinuousCount = 0;
                            ResetBallEffect();
                        }
                    }
                }));

                // The floating "+n" text only animates when something was added, so the revive
                // call with 0 skips it.
                if (addedScore > 0)
                {

                    seq.Join(hud.scoreAdditionText.transform.DOMoveY(scorePos.y + 1.2f, 0.2f));
                    seq.Join(hud.scoreAdditionText.transform.DOScale(1.0f, 0.2f));
                    seq.AppendInterval(0.5f);
                    seq.OnComplete(() =>
                    {
                        hud.scoreAdditionText.text = string.Empty;
                        hud.scoreAdditionText.transform.position = scorePos;
                    });
                }
            }
            else
            {
                hud.scoreText.text = string.Empty;
            }
        }


    }

    // 障碍物被点击时被调用
    private void OnObstacleTouched(AppEvent<ChallengeItem, Obstacle.Part> evt)
    {
        // Body hits score 1, Head 2 and PolePoint 3 plus 3 for each hit in the current streak.
        SoundHelper.HitGuy();
        isTimeout = false;
        var score = 1;
        switch (evt.second)
        {
            case Obstacle.Part.Head:
                score = 2;
                break;
            case Obstacle.Part.PolePoint:
                score = 3 + perfectContinuousCount * 3;
                break;
        }

        GameRecord.AddScore(score);
        UpdateScore(score);

        // 每次接住球 刷新障碍物就会存在的时间
        foreach (var obj in blockObjects)
        {
            Destroy(obj);
        }
        blockObjects.Clear();

        // Computed before Reg.HitHead++ below, so the new duration uses the hit count from before
        // this hit.
        obstacleDuration = Mathf.Max(CalculateObstacleAliveTime(), obstacleMinDuration);
        if (null != hud.timerProgress)
        {
            var duration = obstacleDuration;
            hud.timerProgress.Init(duration, duration, duration * 0.33f);
        }

        var lastStage = currentStage;

        // Stage is recomputed from the new hit count.
        Reg.HitHead++;
        currentStage = Reg.CalculateStage(Reg.HitHead);
        AddCoins(score);

        if (null != spawner)
        {
            spawner.TurnReverseDirection();
        }

        // 进入新的 stage
        if (currentStage != lastStage)
        {
            Reg.CurrentStageDifficulties = BlockSpawner.GetStageDifficulties(currentStage);
        }
        else // 难度值使用完，移除掉
        {
            Reg.CurrentStageDifficulties.RemoveAt(0);
        }

        TryAddBlock();

        // The spawner advances and the timer resumes only after the touched obstacle finishes
        // hiding.
        evt.first.Hide(() =>
        {
            if (null != spawner)
            {
                spawner.Next();
            }

            if (Reg.HitHead > 0 && null != hud.timerProgress)
            {
                hud.timerProgress.Play();
            }
        });
    }

    private void OnChallengeRevived(AppEvent evt)
    {
        Evledex4Unity.Instance.plusLog("ChallengeController.OnChallengeRevived");
        // Subtracting 3 from the hit count in CalculateObstacleAliveTime gives more time after a
        // revive. See the example there.
        Reg.HitHeadOffsetForTimeCalc += 3;
        SceneNavigator.RefreshChallenge(ChallengeInfos.Instance.currentLevelId, -1, true);
        UserStrategy.RecordChallengeRetryTimes();
    }

    private void OnRestartGame(AppEvent evt)
    {
        RestartLevel();
    }

    private void OnGameOver(AppEvent<bool> evt)
    {
        GameOver(evt.data);
    }

    private void OnBallTouchPlatformer(AppEvent<bool> evt)
    {
        // Also covers the case where the timeout came first and the ball lands later.
        isOnFloor = evt.data;
        if (isOnFloor && isTimeout)
        {
            GameOver(false);
        }
    }

    private void GameOver(bool win)
    {
        // Makes GameOver run once per session.
        if (_isFreeze)
        {
            return;
        }

        // isWin is stored, but the steps below are the same for both values.
        isWin = win;
        _isFreeze = true;
        isPlaying = false;
        ball.MyRigidBody.Sleep();

        // Every run that ends here uses one of the challenge's remaining attempts.
        GameRecord.ChangeRemainingCount(challengeId, -1);

        if (null != hud.timerProgress)
        {
            hud.timerProgress.Pause();
        }
        
        UserBehaviour.Instance.RecordChallengeFailInCurrentChapter(challengeId, ChallengeInfos.Instance.GetCurrentChapter());
        // Eight fields joined by '@': score, constants, coin volume. The positions are fixed, so
        // the order must be kept.
        string desc = string.Format("{0}@{1}@{2}@{3}@{4}@{5}@{6}@{7}",
           GameRecord.GetCurScore(), 0, 1, 0, 0, GameRecord.CoinsVolume, 0, 0);
        PlatformUtils.ReportRealTimeEvent("level_finish", GameRecord.GetLevelName(currentLevel), desc);

        var eventParams = new SimpleJSON.JSONObject();
        eventParams.Add("level_name", GameRecord.GetLevelName(currentLevel));
        eventParams.Add("score", GameRecord.GetCurScore());
        eventParams.Add("retry_times", 1);
        eventParams.Add("coin_volume", GameRecord.CoinsVolume);
        FirebaseAnalyticsUtil.SendEvent("lf", eventParams.ToString());
        PlatformUtils.performHapticFeedback();

        // Either the continue dialog takes over, or the max score is saved, the score reset and
        // the list opened.
        if (ChallengeInfos.Instance.IsShowContinue())
        {
            ShowContinueDialog();
        }
        else
        {
            GameRecord.UpdateMaxScore(challengeId, GameRecord.GetCurScore());
            GameRecord.ResetScore();
            SceneNavigator.GotoChallengeList(true, true);
        }
    }

    private void UpdateHearts()
    {
        // Start hides heartProgress, so this does nothing until something shows it.
        if (null != hud.heartProgress && hud.heartProgress.gameObject.activeSelf)
        {
            hud.heartProgress.UpdateCount(GameRecord.GetRemainingCount(challengeId));
        }
    }

    protected override bool HandleBackEvent()
    {
        Debug.Log("+++ChallengeController_HandleBackEvent");
        // Returns true whether or not the pause dialog opens.
        if (_isFreeze)
        {
            return true;
        }

        var ctx = new PauseDialogContext(SceneNavigator.mIsChallenge);
        DialogUtil.ShowDialogWithContext("PauseDialog", ctx);
        return true;
    }

    private void OnPauseClicked()
    {
        if (_isFreeze)
        {
            return;
        }

        var ctx = new PauseDialogContext(SceneNavigator.mIsChallenge);
        DialogUtil.ShowDialogWithContext("PauseDialog", ctx);
    }

    private void OnSpinButtonClick()
    {
        Debug.Log("+++ChallengeController_OnSpinButtonClick");

        DialogUtil.ShowDialog("InkBottlesShopDialog");
        StopShopSkinAnim();
    }

    private void OnRestartClicked()
    {
        if (_isFreeze)
        {
            return;
        }

        // A manual restart is recorded as an unfinished level before restarting; event-driven
        // restarts skip this record.
        UserBehaviour.Instance.RecordUnfinishedLevel(currentLevel, -1);
        RestartLevel();
    }

    private void OnBack()
    {
        Debug.Log("+++ChallengeController_OnBack");
        if (_isFreeze)
        {
            return;
        }

        SceneNavigator.GoBack();
    }

    private void RestartLevel()
    {
        SceneNavigator.ReStartChallenge(true);
        UserStrategy.RecordChallengeRetryTimes();
    }

    private void ShowContinueDialog()
    {
        if (null != hud.scoreText)
        {
            // Score text is cleared because the dialog shows the current and best scores itself.
            hud.scoreText.text = string.Empty;
        }

        var ctx = new InfiniteChallengeClearDialogContext(challengeId, GameRecord.GetCurScore(), GameRecord.GetMaxScore(challengeId));
        DialogUtil.ShowDialogWithContext("InfiniteChallengeClearDialog", ctx);
    }

    private void TryAddBlock()
    {
        // Blocks are spawned on the side given by spawner.InLeft. A null or empty result adds
        // nothing.
        var newBlocks = blockSpawner.Spawn(Reg.CurrentStageDifficulties[0], spawner.InLeft);
        if (!CollectionHelper.IsNullOrEmpty(newBlocks))
        {
            blockObjects.AddRange(newBlocks);
        }
    }

    /// <summary>
    /// Set per frame in Update and consumed in the next FixedUpdate, so a tap is not lost between
    /// physics steps.
    /// </summary>
    private bool isTapped = false;

    protected override void Update()
    {
        base.Update();
        if (Input.GetMouseButtonDown(0))
        {
            // A tap while time stands still (a dialog is open) is not for the ball.
            isTapped = Time.timeScale > 0;
        }
    }

    private void FixedUpdate()
    {

        if (isPlaying && !isPaused)
        {
            // Physics-step handling of the ball. It runs only while the session is playing and
            // unpaused.
            var isNeedSetPosition = false;
            var velocity = ball.MyRigidBody.velocity;
            ballPosition = ball.transform.position;

            if (isTapped)
            {
                isTapped = false;
                // Taps during a timeout are dropped, as are taps on the NavBar, so its buttons do
                // not also move the ball.
                if (!isTimeout)
                {
                    var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    mousePos.z = 0;
                    if (!IsPointInsideNavBar(mousePos))
                    {
                        if (!isStarted)
                        {
                            isStarted = true;
                            if (null != hud.guideObject)
                            {
                                Destroy(hud.guideObject);
                                hud.guideObject = null;
                            }
                            ball.MyRigidBody.WakeUp();
                        }

                        isBallTowardsUp = true;
                        isBallMoving = true;
                    }
                }
            }

            if (isStarted)
            {
                // 这里设置为0.1f为了可以普通点击重做刷新的效果更加及时
                if (ballMoveTimer <= 0.1f && isBallTowardsUp)
                {
                    velocity = new Vector3(spawner.InLeft ? -3.5f : 3.5f, 10, 0f);
                    ball.MyRigidBody.velocity = velocity;
                    ballMoveTimer += Time.deltaTime;
                }
                else
                {
                    if (isBallMoving)
                    {
                        // When the boost ends, only the horizontal speed is kept, and gravity
                        // takes over the vertical one.
                        if (isBallTowardsUp)
                        {
                            isBallTowardsUp = false;
                            velocity.x = spawner.InLeft ? -3.5f : 3.5f;
                            ball.MyRigidBody.velocity = velocity;
                        }

                        ballMoveTimer = 0;
                    }
                }


                // Example: ScreenSize.x 3 and radius 0.25 give 3.25. A ball at x −3.3 moving left
                // jumps to 3.25. Wrapping needs outward motion, so a ball moving back inward is
                // left alone.
                var xMaxValue = Reg.ScreenSize.x + ball.MyCollider.radius;
                if (ballPosition.x < -xMaxValue)
                {
                    if (velocity.x < 0)
                    {
                        ballPosition.x = xMaxValue;
                        isNeedSetPosition = true;
                    }
                }
                else if (ballPosition.x > xMaxValue)
                {
                    if (velocity.x > 0)
                    {
                        ballPosition.x = -xMaxValue;
                        isNeedSetPosition = true;
                    }
                }

                // The trail of the first BallEffect_ child is shortened to zero before the jump,
                // so no streak is drawn across the screen. It is restored 0.1 s later.
                if (isNeedSetPosition)
                {
                    float trailTime = 0;
                    TrailRenderer trailRenderer = null;
                    foreach (Transform current in ball.transform)
                    {
                        if (null != current && current.name.StartsWith("BallEffect_"))
                        {
                            var trail = current.Find("Trail");
                            if (trail == null)
                            {
                                break;
                            }

                            trailRenderer = trail.gameObject.GetComponent<TrailRenderer>();
                            if (trailRenderer == null)
                            {
                                break;
                            }

                            trailTime = trailRenderer.time;
                            trailRenderer.time = 0;
                            break;
                        }
                    }

                    ball.MyRigidBody.MovePosition(ballPosition);

                    if (trailRenderer != null)
                    {
                        Timer.Schedule(0.1f, () =>
                        {
                            if (trailRenderer != null)
                            {
                                trailRenderer.time = trailTime;
                            }
                        }, this);
                    }
                }
            }
        }
    }

    private void AddCoins(int coins)
    {
        if (ball != null)
        {
            // The coin animation starts at the ball, or at the origin when there is no ball.
            AddCoinsAnimation.AddCoins(coins, ball.transform.position);
        }
        else
        {
            AddCoinsAnimation.AddCoins(coins, Vector3.zero);
        }
    }

    /// <summary>
    /// 计算球的最大存活时间
    /// </summary>
    private float CalculateObstacleAliveTime()
    {
        // Time decays from 10 toward initial, by a factor of 1.5 for every two hits. With
        // ScreenSize.x 3, initial is 2: 0 hits gives 10, and 4 hits gives 2 + 8/2.25 ≈ 5.56. With
        // an offset of 3, 8 hits gives 2 + 8/1.5 ≈ 7.33. Large counts approach 2, which
        // obstacleMinDuration raises to 3.
        var initial = Reg.ScreenSize.x * 2 / 3f;
        int count = Mathf.Max(Reg.HitHead / 2 - Reg.HitHeadOffsetForTimeCalc, 0);
        return initial + (10 - initial) / Mathf.Pow(1.5f, count);
    }
}
