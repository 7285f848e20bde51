/*
 * Builds a stage scene from the levels that StickUpgradeManager reports, then keeps it updated as
 * upgrades, taps and boosts arrive. Each level picks a prefab from an array, and the prefab is
 * instanced under a fixed position anchor, replacing whatever was there before. Start registers
 * dispatcher and Reg listeners, and OnDestroy removes the same set. Touch and boost handlers add
 * hearts to GameRecord and play cheer effects. Many effects store a realtime stamp and schedule a
 * later check against it, so a repeat trigger extends the effect instead of ending it early.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

#pragma warning disable 0692

public class StageController : MonoBehaviour
{

    /// <summary>
    /// Multiplier applied to each crowd Animator's speed while the crowd is cheering; for example,
    /// a base speed of 0.8 becomes 1.48.
    /// </summary>
    public const float CROWDS_SPEED_SCALE = 1.85f;
    public const float CROWDS_MOVE_UP = 0.12f;

    #region Fields
    

    /// <summary>
    /// Level arrays are read as level 1 to element 0. GetItemPrefab clamps the index into range,
    /// but SetHiFi reads hifiArray directly, so it needs itemLevel to be no greater than
    /// hifiArray.Length.
    /// </summary>
    [Header("Items Levels")]
    
    [SerializeField]
    public GameObject[] stickmanArray;
    [SerializeField]
    public GameObject[] backgroundArray;
    [SerializeField]
    public GameObject[] mainStageArray;
    [SerializeField]
    public GameObject[] lightsFrameArray;
    [SerializeField]
    public GameObject[] floorLightsArray;
    [SerializeField]
    public GameObject[] hifiArray;
    [SerializeField]
    private GameObject leftDancerPrefab;
    [SerializeField]
    private GameObject rightDancerPrefab;
    [SerializeField]
    private GameObject crowdsPrefab;
    
    /// <summary>
    /// Current instances under their anchors. stickman and lightsFrame are replaced by UpgradeItem,
    /// and the two speakers are swapped by RemoveHiFi and SetHiFi.
    /// </summary>
    GameObject stickman;
    GameObject lightsFrame;
    GameObject currentHifi1;
    GameObject currentHifi2;

    /// <summary>
    /// Created at most once each; the null checks in SetDancerLevel and SetMainStage stop
    /// duplicates when those methods run again.
    /// </summary>
    GameObject leftDancer;
    GameObject rightDancer;
    GameObject crowd1;
    GameObject crowd2;

    [Header("Items Positions")]
    [SerializeField]
    public GameObject positionBackground;
    [SerializeField]
    public GameObject positionMainStage;
    [SerializeField]
    public GameObject positionLightsFrame;
    [SerializeField]
    public GameObject positionStickman;
    [SerializeField]
    public GameObject positionHiFi1;
    [SerializeField]
    public GameObject positionHiFi2;
    [SerializeField]
    public GameObject positionDancer1;
    [SerializeField]
    public GameObject positionDancer2;
    [SerializeField]
    public GameObject positionCrowds;

    /// <summary>
    /// Baselines for the crowds, captured lazily in CrowdsCheers; zero means not yet captured, so a
    /// real value of zero is read again on every call.
    /// </summary>
    float crowd1InitSpeed;
    float crowd2InitSpeed;
    float crowd1InitTransformY;
    float crowd2InitTransformY;
    /// <summary>
    /// shouldShake asks the shake loop to keep going; isShaking is true while one move-and-return
    /// step is running.
    /// </summary>
    bool shouldShake;
    bool isShaking;
    bool isUpgradeUserShowGuide;
    bool isSongHigh;
    bool isPlayingConfetti;
    /// <summary>
    /// Realtime stamps of the latest trigger, which the delayed checks compare against.
    /// </summary>
    float touchLastTime;
    float touchCountReachLastTime;
    float cheersUpLastTime;
    float showMusicNotesLastTime;

    [Header("Effects")]
    [SerializeField]
    protected ParticleSystem confetti;
    [SerializeField]
    protected Animator fireLeft;
    [SerializeField]
    protected Animator fireRight;
    [SerializeField]
    protected ParticleSystem musicNotes1;
    [SerializeField]
    protected ParticleSystem musicNotes2;
    [SerializeField]
    protected ParticleSystem leftConfetti;
    [SerializeField]
    protected ParticleSystem rightConfetti;
    [SerializeField]
    protected ParticleSystem leftConfetti2;
    [SerializeField]
    protected ParticleSystem rightConfetti2;
    [SerializeField]
    protected GameObject upgradeItemEffectPrefab;
    [SerializeField]
    protected StageUpgradeAnim stageUpgradeAnim;

    [Header("Hearts")]
    [SerializeField]
    private RectTransform panelTransform;
    [SerializeField]
    private RectTransform heartPrefab;

    [Header("Compliment")]
    [SerializeField]
    private SpriteRenderer complimentPrefab;
    [SerializeField]
    private Sprite[] complimentSprites;

    [Header("Guides")]
    [SerializeField]
    private GameObject startGuide1Prefab;
    [SerializeField]
    private GameObject startGuide2Prefab;
    [SerializeField]
    private GameObject stageUpgradeGuidePrefab;

    #endregion

    #region Main

    /// <summary>
    /// Listeners go first, then the scene is built from saved levels: background, stage, lights
    /// frame, stickman, both speakers at the same level, and the dancers and crowds.
    /// </summary>
    void Start()
    {
        RegisterAppEvents();

        SetBackground();
        SetMainStage();
        SetLightsFrame(false);
        SetStickman(StickUpgradeManager.Instance.GetCurrentStickmanLevel());
        int hifiLevel = StickUpgradeManager.Instance.GetItemUpgradeLevel(StickUpgradeType.Stereo);
        SetHiFi(positionHiFi1.transform, hifiLevel, 1, false);
        SetHiFi(positionHiFi2.transform, hifiLevel, 2, false);
        SetDancerLevel(false);

        // On a first launch and first play the guide runs and the stage song is held back;
        // OnGuide1Finished starts it later.
        if (UserStrategy.IsFirstLaunch() && CPlayerPrefs.IsFirstTimePlay())
        {
            isUpgradeUserShowGuide = true;
        }
        if (!isUpgradeUserShowGuide)
        {
            SoundHelper.StartStageSong();
        }

        // Starts a passive income of one heart every 2 seconds for as long as this object lives.
        AddHeartsPerSecond();

        ShowGuide();
    }

    void OnDestroy()
    {
        UnregisterAppEvents();

        SoundHelper.StopStageSong();
    }

    void RegisterAppEvents()
    {
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_level_up_stickman", OnStickmanLevelUp);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_level_up_hifi", OnHiFiLevelUp);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_level_up_light", OnLightsLevelUp);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_level_up_dancer", OnDancerLevelUp);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_level_up_stage", OnStageLevelUp);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_touch_count_reach_1", OnTouchCountReach);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_touch_count_up", OnTouchCheersUp);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_touch_per", OnPerTouch);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_guide_1_finished", OnGuide1Finished);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_guide_2_finished", OnGuide2Finished);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_guide_item_upgrade_finished", OnGuideItemUpgradeFinished);
        Reg.EventDispatcher.AddEventListener<AppEvent>("stage_guide_stickman_upgrade_finished", OnGuideStickmanUpgradeFinished);

        Reg.OnHeartCountChanged.AddListener(OnHeartCountChanged);
        Reg.OnBoostTrigger.AddListener(OnBoostTrigger);
        Reg.OnStageStickmanChanged.AddListener(OnStickmanChanged);
    }

    void UnregisterAppEvents()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_level_up_stickman", OnStickmanLevelUp);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_level_up_hifi", OnHiFiLevelUp);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_level_up_light", OnLightsLevelUp);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_level_up_dancer", OnDancerLevelUp);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_level_up_stage", OnStageLevelUp);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_touch_count_reach_1", OnTouchCountReach);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_touch_count_up", OnTouchCheersUp);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_touch_per", OnPerTouch);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_guide_1_finished", OnGuide1Finished);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_guide_2_finished", OnGuide2Finished);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_guide_item_upgrade_finished", OnGuideItemUpgradeFinished);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("stage_guide_stickman_upgrade_finished", OnGuideStickmanUpgradeFinished);

        Reg.OnHeartCountChanged.RemoveListener(OnHeartCountChanged);
        Reg.OnBoostTrigger.RemoveListener(OnBoostTrigger);
        Reg.OnStageStickmanChanged.RemoveListener(OnStickmanChanged);
    }

    /// <summary>
    /// 移除 Hifi
    /// </summary>
    public void RemoveHiFi(Transform parentTransform, GameObject currentHifi, Action completeAction)
    {
        // Shrinks the old speaker over 0.2s, destroys it, and only then runs completeAction, so
        // the replacement appears after the old one is gone. With no current speaker,
        // completeAction runs at once.
        if (currentHifi != null)
        {
            currentHifi.transform.DOScale(0.01f, 0.2f).SetEase(Ease.InBounce).OnComplete(() =>
            {
                Destroy(currentHifi);
                if (completeAction != null)
                {
                    completeAction();
                }
            });
        }
        else
        {
            if (completeAction != null)
            {
                completeAction();
            }
        }
    }

    /// <summary>
    /// HIFI
    /// </summary>
    public void SetHiFi(Transform parentTransform, int itemLevel, int position, bool withAnim)
    {
        // Level 0 means no speaker: nothing is created and the stored reference stays as it was.
        if (itemLevel <= 0)
        {
            return;
        }

        GameObject prefab = hifiArray[itemLevel - 1];
        GameObject hifi = null;
        // Position 1 fills the first slot; any other value fills the second.
        if (position == 1)
        {
            currentHifi1 = Instantiate(prefab, parentTransform);
            hifi = currentHifi1;
        }
        else
        {
            currentHifi2 = Instantiate(prefab, parentTransform);
            hifi = currentHifi2;
        }

        if (withAnim)
        {
            // Grows from zero to full size over 0.2s for the upgrade animation.
            hifi.transform.localScale = Vector3.zero;
            hifi.transform.DOScale(1, 0.2f).SetEase(Ease.InBounce);
        }
    }

    /// <summary>
    /// Dancer level 1 adds the left dancer and level 2 or more adds the right one; existing dancers
    /// are kept. The upgrade effect plays only for dancers created in this call with isUpgrade set.
    /// </summary>
    void SetDancerLevel(bool isUpgrade)
    {
        int dancerLevel = StickUpgradeManager.Instance.GetItemUpgradeLevel(StickUpgradeType.Dancer);
        if (dancerLevel >= 1 && leftDancer == null)
        {
            leftDancer = Instantiate(leftDancerPrefab, positionDancer1.transform);
            if (isUpgrade)
            {
                ItemUpgradeEffect(leftDancer.transform);
            }
        }
        if (dancerLevel >= 2 && rightDancer == null)
        {
            rightDancer = Instantiate(rightDancerPrefab, positionDancer2.transform);
            if (isUpgrade)
            {
                ItemUpgradeEffect(rightDancer.transform);
            }
        }
        // The second crowd is created whatever the dancer level. Its negative x scale mirrors it,
        // and it is raised 2.5 units, made 75% opaque and slowed to 0.8 speed. Its sorting order
        // of 6 is one below crowd1's 7.
        if (crowd2 == null)
        {
            crowd2 = Instantiate(crowdsPrefab, positionCrowds.transform);
            UnityUtil.SetAlpha(crowd2.GetComponent<SpriteRenderer>(), 0.75f);
            crowd2.transform.localScale = new Vector3(-0.8f, 0.8f);
            crowd2.transform.localPosition += new Vector3(0, 2.5f, 0);
            crowd2.GetComponent<Animator>().speed = 0.8f;
            crowd2.GetComponent<SpriteRenderer>().sortingOrder = 6;
        }
    }

    #endregion
    
    #region Touch

    void Cheer()
    {
        SoundHelper.Clapping();
        SongGoHigh();
        ShowCompliment();
    }

    /// <summary>
    /// If the song is already high, only the 20-second revert timer restarts, so each cheer pushes
    /// the return to normal 20 seconds past the latest cheer. The string form of StartCoroutine is
    /// what lets StopCoroutine find it by name.
    /// </summary>
    void SongGoHigh()
    {
        if (isSongHigh)
        {
            StopCoroutine("SongAutoGoNormal");
            StartCoroutine("SongAutoGoNormal");
            return;
        }

        isSongHigh = true;
        StartCoroutine("SongAutoGoNormal");
        SoundHelper.StageSongGoHigh();
    }

    /// <summary>
    /// 20秒钟后回复
    /// </summary>
    IEnumerator SongAutoGoNormal()
    {
        yield return new WaitForSeconds(20);
        SongGoNormal();
    }

    void SongGoNormal()
    {
        isSongHigh = false;
        SoundHelper.StageSongGoNormal();
    }

    /// <summary>
    /// A 3-second lock drops repeat calls. Random.Range(0, 3) returns 0, 1 or 2, so the bursts are
    /// spaced 0, 0.1 or 0.2 seconds apart. With 2: left at 0, right at 0.2, and when isMax, left2
    /// at 0.4 and right2 at 0.6.
    /// </summary>
    void PlayConfetti(bool isMax)
    {
        if (isPlayingConfetti)
        {
            return;
        }
        isPlayingConfetti = true;
        Timer.Schedule(3, () => 
        {
            isPlayingConfetti = false;
        }, this);

        int random = UnityEngine.Random.Range(0, 3);
        float timeInterval = random * 0.1f;
        leftConfetti.Play();
        SoundHelper.Firework();
        Timer.Schedule(timeInterval, () => 
        {
            rightConfetti.Play();
            SoundHelper.Firework();
        }, this);
        if (isMax)
        {
            Timer.Schedule(timeInterval * 2, () =>
            {
                leftConfetti2.Play();
                SoundHelper.Firework();
            }, this);
            Timer.Schedule(timeInterval * 3, () =>
            {
                rightConfetti2.Play();

                SoundHelper.Firework();
            }, this);
        }
    }

    /// <summary>
    /// Upgrades the stage once hearts reach the cost of the next level; for example, at level 2 the
    /// cost is GetStageUpgradeHearts(3). Nothing happens at the last level, and level 0 is never
    /// upgraded here.
    /// </summary>
    void OnHeartCountChanged()
    {
        int currentLevel = StickUpgradeManager.Instance.GetStageLevel();
        if (currentLevel >= StickUpgradeManager.Instance.GetStageLevels().Length)
        {
            return;
        }
        long targetHearts = StickUpgradeManager.Instance.GetStageUpgradeHearts(currentLevel + 1);
        if (currentLevel > 0 && GameRecord.HeartCount >= targetHearts)
        {
            StickUpgradeManager.Instance.UpgradeStage();
            Reg.EventDispatcher.DispatchEvent("stage_level_up_stage_msg");
        }
    }

    /// <summary>
    /// Every heart spawned in one call sits at the same anchored spot. For a 900x1600 panel that is
    /// (450 - 100, 333.3 - 1600), or about (350, -1266.7). The credit is one per-tap amount however
    /// large num is.
    /// </summary>
    void AddHearts(int num)
    {
        Vector2 panelSize = panelTransform.rect.size;
        for (int i = 0; i < num; i++)
        {
            float tsfX = panelSize.x / 2 - panelSize.x / 9;
            float tsfY = panelSize.y / 4.8f - panelSize.y;
            RectTransform heart = Instantiate<RectTransform>(heartPrefab, panelTransform);
            heart.anchoredPosition = new Vector2(tsfX, tsfY);
        }

        {
            float heartNumAdded = StickUpgradeManager.Instance.GetHeartCountPerTap();
            GameRecord.AddHearts(heartNumAdded);
        }
    }

    /// <summary>
    /// Repeats through the timer callback rather than a loop, so each run schedules the next one 2
    /// seconds later.
    /// </summary>
    void AddHeartsPerSecond()
    {
        Timer.Schedule(2, () => { 
            AddHearts(1);
            AddHeartsPerSecond();
        }, this);
    }

    /// <summary>
    /// A positive count pays out boosted hearts; zero or a negative count plays the full cheer and
    /// touch-reached effects instead.
    /// </summary>
    void OnBoostTrigger(int count)
    {
        if (count > 0)
        {
            AddBoostHeart(count);
        }
        else
        {
            Cheer();
            ShowTouchReachedEffects();
        }
    }

    /// <summary>
    /// x is random within 30 units of either panel edge; a width of 900 gives -420 to 420. The
    /// credit is the per-tap amount times count.
    /// </summary>
    void AddBoostHeart(int count)
    {
        Vector2 panelSize;
        {
            Rect rect = panelTransform.rect;
            panelSize = rect.size;
        }
        float tsfX = UnityEngine.Random.Range(-panelSize.x / 2 + 30, panelSize.x / 2 - 30);
        float tsfY = panelSize.y / 4.8f - panelSize.y;
        RectTransform heart = Instantiate<RectTransform>(heartPrefab, panelTransform);
        heart.anchoredPosition = new Vector2(tsfX, tsfY);

        float heartNumAdded = StickUpgradeManager.Instance.GetHeartCountPerTap() * count;
        GameRecord.AddHearts(heartNumAdded);
    }
    
    #endregion

    #region Guide

    /// <summary>
    /// Only first-launch users get the guide video; everyone else sees nothing here.
    /// </summary>
    void ShowGuide()
    {
        if (isUpgradeUserShowGuide)
        {
            DialogUtil.ShowDialog("GuideVideoDialog");
            return;
        }
    }

    void OnGuide1Finished(AppEvent appEvent)
    {
        DialogUtil.ShowDialogWithContext("StageGuideDialog", new StageGuideDialogContext(StageGuideType.Play, this, null));
        SoundHelper.StartStageSong();
    }

    void OnGuide2Finished(AppEvent appEvent)
    {
        DialogUtil.ShowDialogWithContext("StageGuideDialog", new StageGuideDialogContext(StageGuideType.Play, this, null));
    }

    /// <summary>
    /// The next guide dialog appears 10 seconds after the upgrade guide ends, which leaves time to
    /// watch the upgrade.
    /// </summary>
    void OnGuideItemUpgradeFinished(AppEvent appEvent)
    {
        Timer.Schedule(10, () =>
        {
            DialogUtil.ShowDialogWithContext("StageGuideDialog", new StageGuideDialogContext(StageGuideType.SecondPlay, this, null));
        }, this);
    }

    void OnGuideStickmanUpgradeFinished(AppEvent appEvent)
    {
        Timer.Schedule(10, () =>
        {
            DialogUtil.ShowDialogWithContext("StageGuideDialog", new StageGuideDialogContext(StageGuideType.ThirdPlay, this, null));
        }, this);
    }

    #endregion

    #region Actions

    /// <summary>
    /// If a step is already running, its completion sees shouldShake and calls this method again.
    /// Only an idle shaker starts a new step, with a random offset of up to ±0.1 world units on
    /// each axis.
    /// </summary>
    void StartShaking()
    {
        if (!shouldShake)
        {
            shouldShake = true;
        }
        if (isShaking)
        {
        }
        else
        {
            MoveByAndBack(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f));
        }
    }

    void StopShaking()
    {
        shouldShake = false;
    }

    /// <summary>
    /// The move is relative and then reversed, 0.05s each way, so the object returns to where it
    /// started. Between steps, StartShaking picks a new random offset.
    /// </summary>
    void MoveByAndBack(float x, float y)
    {
        isShaking = true;

        Vector3 offset = new Vector3(x / 100, y / 100);
        float duration = 0.05f;
        gameObject.transform.DOMove(offset, duration).SetRelative().OnComplete(() =>
        {
            gameObject.transform.DOMove(-offset, duration).SetRelative().OnComplete(() =>
            {
                isShaking = false;
                if (shouldShake)
                {
                    StartShaking();
                }
            });
        });
    }

    /// <summary>
    /// Random.Range(0, 2) yields 0 or 1, so the boy and girl sounds are equally likely; the
    /// compliment sprite is destroyed after 2 seconds.
    /// </summary>
    void ShowCompliment()
    {
        SpriteRenderer compliment = Instantiate<SpriteRenderer>(complimentPrefab, transform);
        compliment.sprite = CollectionHelper.GetRandomItem(complimentSprites);
        Timer.Schedule(2, () => 
        {
            Destroy(compliment.gameObject);
        }, this);
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            SoundHelper.BoyWow();
        }
        else
        {
            SoundHelper.GirlWow();
        }
    }

    void OnStickmanChanged(int level)
    {
        SetStickman(level);
    }

    /// <summary>
    /// Level 0 means the saved stickman level is used. Level 2 also turns the figure right through
    /// the Animator bool.
    /// </summary>
    void SetStickman(int level = 0)
    {
        if (level == 0)
        {
            level = StickUpgradeManager.Instance.GetItemUpgradeLevel(StickUpgradeType.Stickman);
        }
        stickman = UpgradeItem(stickmanArray, positionStickman.transform, level);
        if (level == 2)
        {
            stickman.GetComponent<Animator>().SetBool("turnsRight", true);
        }
    }
    
    
    #endregion

    #region Event

    public void OnStickmanLevelUp(AppEvent appEvent)
    {
        SetStickman();
        ItemUpgradeEffect(positionStickman.transform);
        Cheer();
    }

    /// <summary>
    /// Both speakers are rebuilt at the new level. The upgrade effects play at once on the anchors
    /// and do not wait for the swap animation.
    /// </summary>
    public void OnHiFiLevelUp(AppEvent appEvent)
    {
        int itemLevel = StickUpgradeManager.Instance.GetItemUpgradeLevel(StickUpgradeType.Stereo);
        if (itemLevel <= 0)
        {
            return;
        }
        RemoveHiFi(positionHiFi1.transform, currentHifi1, () => SetHiFi(positionHiFi1.transform, itemLevel, 1, true));
        RemoveHiFi(positionHiFi2.transform, currentHifi2, () => SetHiFi(positionHiFi2.transform, itemLevel, 2, true));
        ItemUpgradeEffect(positionHiFi1.transform);
        ItemUpgradeEffect(positionHiFi2.transform);
        Cheer();
    }

    void OnLightsLevelUp(AppEvent appEvent)
    {
        int itemLevel = StickUpgradeManager.Instance.GetItemUpgradeLevel(StickUpgradeType.Light);
        if (itemLevel <= 0)
        {
            return;
        }
        // SetLights on the existing frame returns the floor lights it enabled, and each one gets
        // the upgrade effect. lightsFrame must already exist, which Start guarantees.
        GameObject[] floorLights = lightsFrame.GetComponent<StageLightsFrameController2>().SetLights(this, itemLevel);
        foreach (GameObject light in floorLights)
        {
            ItemUpgradeEffect(light.transform);
        }
        Cheer();
    }
    
    void OnDancerLevelUp(AppEvent appEvent)
    {
        SetDancerLevel(true);
        Cheer();
    }

    void OnTouchCountReach(AppEvent appEvent)
    {
        Cheer();
        ShowTouchReachedEffects();
    }

    /// <summary>
    /// Throttles taps to at most one heart per 0.1 real seconds; faster taps are dropped.
    /// </summary>
    void OnPerTouch(AppEvent appEvent)
    {
        if (Time.realtimeSinceStartup - touchLastTime >= 0.1f)
        {
            AddHearts(1);
            touchLastTime = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// The fire turns off only if no newer trigger came within the last 2.2s. If triggered at 0 and
    /// again at 1, the first check at 2.3 sees 1.3s and leaves the fire on, and the second check at
    /// 3.3 turns it off.
    /// </summary>
    void ShowTouchReachedEffects()
    {
        touchCountReachLastTime = Time.realtimeSinceStartup;
        confetti.Play();
        Timer.Schedule(3, () => confetti.Stop(), this);

        fireLeft.gameObject.SetActive(true);
        fireRight.gameObject.SetActive(true);
        Timer.ScheduleRealtime(2.3f, () =>
        {
            if (Time.realtimeSinceStartup - touchCountReachLastTime >= 2.2f)
            {
                fireLeft.gameObject.SetActive(false);
                fireRight.gameObject.SetActive(false);
            }
        }, this);
        // Music notes are hidden while the touch-reached effects play.
        musicNotes1.gameObject.SetActive(false);
        musicNotes2.gameObject.SetActive(false);
        Handheld.Vibrate();
    }

    /// <summary>
    /// Uses the same stamp pattern as ShowTouchReachedEffects. The crowds calm down 3.5s after the
    /// last cheer-up (threshold 3.15s), and shaking stops 0.5s after it (threshold 0.45s).
    /// </summary>
    void OnTouchCheersUp(AppEvent appEvent)
    {
        cheersUpLastTime = Time.realtimeSinceStartup;
        PlayConfetti(true);
        CrowdsCheers(true);
        float timeToDown = 3.5f;
        Timer.ScheduleRealtime(timeToDown, () =>
        {
            if (Time.realtimeSinceStartup - cheersUpLastTime >= timeToDown * 0.9)
            {
                CrowdsCheers(false);
            }
        }, this);
        StartShaking();
        float shakeTime = 0.5f;
        Timer.ScheduleRealtime(shakeTime, () =>
        {
            if (Time.realtimeSinceStartup - cheersUpLastTime >= shakeTime * 0.9)
            {
                StopShaking();
            }
        }, this);
        ShowMusicNotes();
    }

    /// <summary>
    /// 移到人物场景中心
    /// </summary>
    public void MoveUp()
    {
        // Sets absolute world Y from the aspect ratio; a 1080x1920 screen gives 6 × 0.5625 =
        // 3.375.
        float distance = 6f * Screen.width / Screen.height;
        gameObject.transform.DOMoveY(distance, 0.25f);
    }

    /// <summary>
    /// 还原
    /// </summary>
    public void MoveBack()
    {
        gameObject.transform.DOMoveY(0, 0.25f);
    }

    #endregion

    #region Replace Item

    /// <summary>
    /// 消除前置物体，替换为新物体
    /// </summary>
    GameObject ReplaceItem(GameObject newItemPrefab, Transform parent, int itemLevel)
    {
        // Destroy takes effect at the end of the frame, so the old children still exist alongside
        // the new one until then.
        foreach (Transform child in parent)
        {
            Destroy(child.gameObject);
        }
        return Instantiate<GameObject>(newItemPrefab, parent);
    }

    /// <summary>
    /// Clamps the level into the array. Level 0 or below uses the first prefab, and any level past
    /// the end uses the last one; for example, level 9 with 4 prefabs gives element 3.
    /// </summary>
    public GameObject GetItemPrefab(GameObject[] prefabsArray, int itemLevel)
    {
        int index = itemLevel - 1;
        if (index >= prefabsArray.Length)
        {
            index = prefabsArray.Length - 1;
        }
        else if (index < 0)
        {
            index = 0;
        }
        return prefabsArray[index];
    }

    /// <summary>
    /// For dancers, level 1 maps to the left prefab and level 2 or more to the right one. Types not
    /// listed fall back to the speaker array.
    /// </summary>
    public GameObject GetItemPrefabByType(StickUpgradeType type, int itemLevel)
    {
        switch (type)
        {
            case StickUpgradeType.Stereo:
            {
                return GetItemPrefab(hifiArray, itemLevel);
            }
            case StickUpgradeType.Light:
            {
                return GetItemPrefab(floorLightsArray, itemLevel);
            }
            case StickUpgradeType.Dancer:
            {
                GameObject[] leftAndRightDancer = { leftDancerPrefab, rightDancerPrefab };
                return GetItemPrefab(leftAndRightDancer, itemLevel);
            }
            case StickUpgradeType.Stickman:
            {
                return GetItemPrefab(stickmanArray, itemLevel);
            }
            default:
            {
                return GetItemPrefab(hifiArray, itemLevel);
            }
        }
    }

    /// <summary>
    /// A null prefab returns null and leaves the existing children in place.
    /// </summary>
    GameObject UpgradeItem(GameObject[] prefabsArray, Transform parent, int itemLevel)
    {
        GameObject newItemPref = GetItemPrefab(prefabsArray, itemLevel);
        if (newItemPref != null)
        {
            return ReplaceItem(newItemPref, parent, itemLevel);
        }
        else
        {
            return null;
        }
    }

    void SetBackground()
    {
        int level = StickUpgradeManager.Instance.GetStageLevel();
        UpgradeItem(backgroundArray, positionBackground.transform, level);
    }

    /// <summary>
    /// The front crowd appears only from stage level 2, with sorting order 7 to place it over
    /// crowd2.
    /// </summary>
    void SetMainStage()
    {
        int level = StickUpgradeManager.Instance.GetStageLevel();
        UpgradeItem(mainStageArray, positionMainStage.transform, level);

        if (level >= 2 && crowd1 == null)
        {
            crowd1 = Instantiate(crowdsPrefab, positionCrowds.transform);
            crowd1.GetComponent<SpriteRenderer>().sortingOrder = 7;
        }
    }

    void SetLightsFrame(bool isUpgrade)
    {
        int itemLevel = StickUpgradeManager.Instance.GetItemUpgradeLevel(StickUpgradeType.Light);
        lightsFrame = UpgradeItem(lightsFrameArray, positionLightsFrame.transform, itemLevel);
        // SetLights runs even at level 0, since GetItemPrefab clamps the index so a frame always
        // exists.
        lightsFrame.GetComponent<StageLightsFrameController2>().SetLights(this, itemLevel);
    }

    #endregion

    #region Effect

    /// <summary>
    /// The effect is parented to the target and destroyed after 2 seconds.
    /// </summary>
    public void ItemUpgradeEffect(Transform parent)
    {
        GameObject effectObj = Instantiate(upgradeItemEffectPrefab, parent);
        effectObj.GetComponent<ParticleSystem>().Play();
        Timer.Schedule(2, () => Destroy(effectObj), this);
    }

    /// <summary>
    /// Baselines are captured on first use, so every later calm-down returns the crowds to their
    /// original speed and height rather than a cheering value.
    /// </summary>
    void CrowdsCheers(bool isCheers)
    {
        if (crowd1 != null)
        {
            if (crowd1InitSpeed == 0)
            {
                crowd1InitSpeed = crowd1.GetComponent<Animator>().speed;
            }
            if (crowd1InitTransformY == 0)
            {
                crowd1InitTransformY = crowd1.transform.localPosition.y;
            }
            SetCrowdsCheers(isCheers, crowd1, crowd1InitSpeed, crowd1InitTransformY);
        }
        if (crowd2 != null)
        {
            if (crowd2InitSpeed == 0)
            {
                crowd2InitSpeed = crowd2.GetComponent<Animator>().speed;
            }
            if (crowd2InitTransformY == 0)
            {
                crowd2InitTransformY = crowd2.transform.localPosition.y;
            }
            SetCrowdsCheers(isCheers, crowd2, crowd2InitSpeed, crowd2InitTransformY);
        }
        
    }

    /// <summary>
    /// Cheering moves the crowd to 88% of its base local Y over 0.8s; a base of 2.5 goes to 2.2.
    /// Calming restores both the speed and the Y.
    /// </summary>
    void SetCrowdsCheers(bool isCheers, GameObject crowds, float initSpeed, float initTsfY)
    {
        if (isCheers)
        {
            crowds.GetComponent<Animator>().speed = initSpeed * CROWDS_SPEED_SCALE;
            crowds.transform.DOLocalMoveY(initTsfY * 0.88f, 0.8f);
        }
        else
        {
            crowds.GetComponent<Animator>().speed = initSpeed;
            crowds.transform.DOLocalMoveY(initTsfY, 0.8f);
        }
    }
    
    /// <summary>
    /// Notes play only when dancers exist: the first set at dancer level 1, both sets at 2. Both
    /// stop 4s after the latest call (threshold 3.6s).
    /// </summary>
    void ShowMusicNotes()
    {
        int dancerLevel = StickUpgradeManager.Instance.GetItemUpgradeLevel(StickUpgradeType.Dancer);
        if (dancerLevel >= 1)
        {
            musicNotes1.gameObject.SetActive(true);
            musicNotes1.Play();
            if (dancerLevel >= 2)
            {
                musicNotes2.gameObject.SetActive(true);
                musicNotes2.Play();
            }
            showMusicNotesLastTime = Time.realtimeSinceStartup;
            float duration = 4;
            Timer.ScheduleRealtime(duration, () =>
            {
                if (Time.realtimeSinceStartup - showMusicNotesLastTime >= duration * 0.9)
                {
                    HideMusicNotes();
                }
            }, this);
        }
    }

    void HideMusicNotes()
    {
        musicNotes1.Stop();
        musicNotes2.Stop();
    }

    #endregion

    void OnStageLevelUp(AppEvent appEvent)
    {
        // The stage is rebuilt once the upgrade animation finishes, and then both cheer handlers
        // run with a null event, which they do not read.
        stageUpgradeAnim.Play(() =>
        {
            UpgradeStage();
            OnTouchCheersUp(null);
            OnTouchCountReach(null);
        });
    }

    /// <summary>
    /// Only the background, main stage and lights frame are rebuilt; the stickman, speakers and
    /// dancers stay as they were.
    /// </summary>
    void UpgradeStage()
    {
        SetBackground();
        SetMainStage();
        SetLightsFrame(true);
    }
}
