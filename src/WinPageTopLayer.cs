/*
 * Slides an end-of-level reward panel onto the screen and offers the chosen ball for free in
 * exchange for a rewarded video. Awake first puts every element in its hidden state. Show then
 * stores the gift and ball type, fills in the texts and ball sprite, reads whether the ad is
 * loaded, subscribes to the ad events and starts the entry animation. StopAnim reverses the
 * animation and runs the action it is given once the panel is off screen, which is how the video
 * and guide buttons hand control on. All tweens use unscaled time, so they keep running while the
 * game is paused.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WinPageTopLayer : MonoBehaviour
{
    #region Inspector

    [SerializeField] protected GameObject background;
    [SerializeField] protected GameObject shining;
    [SerializeField] protected GameObject contentPanel;

    [SerializeField, Header("Content")] protected Image coinImageInVideoBtn;
    [SerializeField] protected Text titleText;
    [SerializeField] protected Text coinText;
    [SerializeField] protected Image limitMark;
    [SerializeField] protected Image discountImage;
    [SerializeField] protected Button closeButton;

    [SerializeField, Header("Video ad")] public Button watchVideoBtn;
    [SerializeField] protected Image videoImage;
    [SerializeField] protected Image watchVideoLoading;
    [SerializeField] protected Text reminderTextInVideoBtn;
    [Header("Ball effect")] [SerializeField] protected GameObject ballEffectContainer;

    #endregion Inspector

    private RectTransform panelRectTransform;
    /// <summary>
    /// Off-screen anchored Y computed in Init; both slide tweens move the panel between this value
    /// and 0.
    /// </summary>
    private float panelMoveY;
    private BallType mSelectBallType;
    private InkColorType mSelectInkColorType;

    private string Tag = "winpage";
    /// <summary>
    /// True while the rewarded video is not ready; the button is then disabled and shows the
    /// loading icon.
    /// </summary>
    private bool shownWatchADLoading;
    private bool isRewarded;
    private bool isClickVideoBtn;
    private bool isFreeSpin;
    /// <summary>
    /// Z tilt in degrees of the hidden panel; the panel rotates to 0 while sliding in and back to
    /// this value while sliding out.
    /// </summary>
    private float panelRotation = 18;
    private GiftType mCurGiftType = GiftType.EffectBall;
    private bool isAddBallEffect = true;
    private UpgradeItem _upgradeItem;

    void Awake() { Init(); }

    void Start() {}

    void OnDestroy()
    {
        UnRegisterAdsCallbackEvents();
    }


    public void Show(UpgradeItem upgradeItem, GiftType giftType, BallType selectBallType)
    {
        mCurGiftType = giftType;
        mSelectBallType = selectBallType;
        _upgradeItem = upgradeItem;
        isClickVideoBtn = false;

        // If this is the object's first activation, activating it runs Awake and Init before
        // returning, so the hidden start state is in place before content and animation are set
        // up.
        gameObject.SetActive(true);

        SetupContent();
        SetupAds();
        RegisterAdsCallbackEvents();

        // The entry animation starts 0.1 s after setup, scheduled through Timer.Schedule.
        Timer.Schedule(0.1f, () => { PlayAnim(); }, this);
    }

    private void Init()
    {
        panelRectTransform = contentPanel.GetComponent<RectTransform>();
        float panelHeight = panelRectTransform.rect.height;
        // Example: Screen.height 1920 and a panel 800 high give (1920 - 800) / 2 + 800 + 120 =
        // 1480.
        panelMoveY = (Screen.height - panelHeight) / 2 + panelHeight + 120; // Position where panel is not visible
        Color color = background.GetComponent<Image>().color;
        color.a = 0;
        background.GetComponent<Image>().color = color;
        Color shiningColor = shining.GetComponent<SpriteRenderer>().color;
        shiningColor.a = 0;
        shining.GetComponent<SpriteRenderer>().color = shiningColor;
        shining.transform.localScale = Vector3.zero;
        Vector3 v = panelRectTransform.anchoredPosition;
        v.y = panelMoveY;
        panelRectTransform.anchoredPosition = v;
        // Zero-duration tweens put the tilt and the panel image alpha straight into their hidden
        // values.
        contentPanel.transform.DORotate(new Vector3(0, 0, panelRotation), 0);
        contentPanel.GetComponent<Image>().DOFade(0, 0);
        // The video button starts at scale 0 and only grows in after the panel finishes sliding
        // in.
        watchVideoBtn.transform.localScale = Vector3.zero;
    }

    private void PlayAnim()
    {
        FadeInBackground();
        PanelSlideIn();
        ShowCloseButton();
    }

    /// <summary>
    /// Runs the panel, background and close-button exits together. The callback fires when the
    /// panel slide ends at 0.3 s, while the background keeps fading until 0.9 s, when the whole
    /// object is deactivated.
    /// </summary>
    public void StopAnim(Action onCompleteAction = null)
    {
        PanelSlideOut(onCompleteAction);
        FadeOutBackground();
        HideCloseButton();
    }

    private void FadeInBackground()
    {
        float duration = 0.45f;
        Sequence seq = DOTween.Sequence();
        seq.Append(background.GetComponent<Image>().DOFade(0.85f, duration));
        seq.Join(shining.GetComponent<SpriteRenderer>().DOFade(1, duration));
        // The shining grows from scale 0 to 200 while fading in, over the same 0.45 s as the
        // background darkening to 85% alpha.
        seq.Join(shining.transform.DOScale(200, duration));
        seq.SetUpdate(true);
    }

    private void FadeOutBackground()
    {
        float duration = 0.65f;
        Sequence seq = DOTween.Sequence();
        // The background starts fading at 0.25 s, just before the 0.3 s panel slide ends.
        // Deactivating in OnComplete hides the layer and the ball effect only after every tween
        // has finished.
        seq.AppendInterval(0.25f);
        seq.Append(background.GetComponent<Image>().DOFade(0, duration));
        seq.Join(shining.GetComponent<SpriteRenderer>().DOFade(0, duration));
        seq.Join(shining.transform.DOScale(0, duration));
        seq.SetUpdate(true);
        seq.OnComplete(delegate ()
        {
            gameObject.SetActive(false);
            if (ballEffectContainer != null)
            {
                ballEffectContainer.SetActive(false);
            }
        });
    }

    private void PanelSlideIn()
    {
        float duration = 0.3f;
        Ease easeType = Ease.OutBack;
        RectTransform rectTransform = contentPanel.GetComponent<RectTransform>();
        Sequence seq = DOTween.Sequence();
        seq.Append(rectTransform.DOAnchorPosY(0, duration).SetEase(easeType));
        seq.Join(contentPanel.transform.DORotate(new Vector3(0, 0, 0), duration).SetEase(easeType));
        seq.Join(contentPanel.GetComponent<Image>().DOFade(1, duration).SetEase(easeType));
        seq.SetUpdate(true);
        // The video button is revealed only after the panel has landed: 0.3 s slide, 0.2 s wait
        // and a 0.2 s grow, about 0.7 s after PlayAnim.
        seq.OnComplete(delegate ()
       {
           ShowWatchVideoButton();
       });
        // The card sound is timed separately at 0.12 s, part way through the slide.
        Timer.Schedule(0.12f, () =>
        {
            SoundHelper.CardComeIn();
        }, this);
    }

    private void PanelSlideOut(Action onCompleteAction = null)
    {
        float duration = 0.3f;
        Ease easeType = Ease.InBack;
        RectTransform rectTransform = contentPanel.GetComponent<RectTransform>();
        Sequence seq = DOTween.Sequence();
        seq.Append(rectTransform.DOAnchorPosY(panelMoveY, duration).SetEase(easeType));
        seq.Join(contentPanel.transform.DORotate(new Vector3(0, 0, panelRotation), duration).SetEase(easeType));
        seq.Join(contentPanel.GetComponent<Image>().DOFade(0, duration).SetEase(easeType));
        seq.SetUpdate(true);
        seq.OnComplete(delegate ()
        {
            if (onCompleteAction != null)
            {
                onCompleteAction();
            }
        });
    }

    private void ShowWatchVideoButton()
    {
        float duration = 0.2f;
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.2f);
        seq.Append(watchVideoBtn.transform.DOScale(1, duration).SetEase(Ease.OutBack));
        seq.SetUpdate(true);
    }

    private void ShowCloseButton()
    {
        closeButton.transform.localScale = Vector3.zero;
        closeButton.gameObject.SetActive(true);
        float duration = 0.3f;
        Sequence seq = DOTween.Sequence();
        // The one-second wait makes the close button appear last, after the panel (0.3 s) and the
        // video button (about 0.7 s).
        seq.AppendInterval(1);
        seq.Append(closeButton.transform.DOScale(1, duration).SetEase(Ease.OutBack));
        seq.Join(closeButton.GetComponent<Image>().DOFade(1, duration).SetEase(Ease.OutBack));
        seq.SetUpdate(true);
    }

    private void HideCloseButton()
    {
        closeButton.GetComponent<Image>().DOFade(0, 0.3f);
    }

    /// <summary>
    /// Only Ball and EffectBall fill in content; any other gift type leaves the panel texts and
    /// images as they already are.
    /// </summary>
    private void SetupContent()
    {
        switch (mCurGiftType)
        {
            case GiftType.Ball:
            case GiftType.EffectBall:
                coinImageInVideoBtn.gameObject.SetActive(true);
                limitMark.gameObject.SetActive(true);
                coinText.gameObject.SetActive(true);
                titleText.text = LocalizedText.Text("capital_rare_balls");
                discountImage.gameObject.SetActive(true);
                reminderTextInVideoBtn.text = LocalizedText.Text("free").ToUpper();
                coinImageInVideoBtn.sprite = BallManager.Instance.GetBallSprite(mSelectBallType);
                // Price shown when BallManager has no info for the ball.
                int ballCoin = 2000;
                var ballInfo = BallManager.Instance.GetBallInfo(mSelectBallType);
                if (ballInfo != null)
                {
                    ballCoin = ballInfo.CostCoin;
                }
                coinText.text = string.Format("{0}", ballCoin);
                if (isAddBallEffect)
                {
                    // With isAddBallEffect on, the two fire balls get a zero-size sprite in the
                    // button, and their effect is added to the effect container instead.
                    if (mSelectBallType == BallType.Ball_Fire || mSelectBallType == BallType.Ball_Fire_Purple)
                    {
                        coinImageInVideoBtn.sprite = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 0, 0), Vector2.zero);
                        AddBallEffect(mSelectBallType);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Adds the click listener and sets the button from the current load state of
    /// AppHintRewardAd.Double.
    /// </summary>
    private void SetupAds()
    {
        watchVideoBtn.onClick.AddListener(OnVideoClicked);
        UpdateVideoStat(AppHintRewardAd.Double.IsLoadedWhenShow());
    }

    private void UpdateVideoStat(bool isLoaded)
    {
        shownWatchADLoading = !isLoaded;
        watchVideoBtn.interactable = !shownWatchADLoading;
        watchVideoLoading.gameObject.SetActive(shownWatchADLoading); // Show loading icon instead
        videoImage.gameObject.SetActive(!shownWatchADLoading);
        // ad_fill is reported each time the button turns ready, except for scratch-card gifts.
        if (isLoaded && mCurGiftType != GiftType.ScratchCard)
        {
            PlatformUtils.ReportRealTimeEvent("winpage_reward", "ad_fill", WinPageDialog.GetLogTag(mCurGiftType));
        }
    }

    public void OnCloseClick()
    {
        StopAnim();
    }

    private void AddBallEffect(BallType ballType)
    {
        ballEffectContainer.GetComponent<BallEffectContainer>().AddEffect(ballType);
        // After 0.15 s the level objects are cleared, and the effect container's rigidbody is
        // woken and given gravity 3.7 and a push of 300 to the right, so it falls away across the
        // screen; FadeOutBackground hides it at the end.
        Timer.Schedule(0.15f, () =>
        {
            GameController.Instance.ClearLevelObjects();
            Rigidbody2D rb = ballEffectContainer.GetComponent<Rigidbody2D>();
            rb.WakeUp();
            rb.gravityScale = 3.7f;
            rb.AddForce(new Vector2(300, 0));
        }, this);
    }

    #region Ads

    private void RegisterAdsCallbackEvents()
    {
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("doubleVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("doubleVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("doubleVideoClosed", OnVideoClosed);
    }

    private void UnRegisterAdsCallbackEvents()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("doubleVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("doubleVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("doubleVideoClosed", OnVideoClosed);
    }

    private void OnVideoClosed(AppEvent evt)
    {
    }

    private void OnVideoReward(AppEvent<string> evt)
    {
    }

    /// <summary>
    /// Enables the button when an ad finishes loading after Show, unless GiftManager hides the
    /// win-page video button.
    /// </summary>
    private void OnVideoLoaded(AppEvent evt)
    {
        if (GiftManager.Instance.IsShowWinpageVideoButton() == false)
        {
            return;
        }
        // A late load does not re-enable the button once it was clicked, once a reward was given,
        // or when the gift is a scratch card.
        if (!isClickVideoBtn && !isRewarded && mCurGiftType != GiftType.ScratchCard)
        {
            UpdateVideoStat(true);
        }
    }

    #endregion Ads

    public void OnVideoClicked()
    {
        // The flag drops repeated clicks while the panel is leaving.
        if (isClickVideoBtn)
        {
            return;
        }
        isClickVideoBtn = true;
        SoundHelper.Button();
        CPlayerPrefs.RecordRewardedAdViewCount();
        LogReward();
        PlatformUtils.ReportEvent(Tag, "ad_click", "1");

        // The video is requested only after the panel has slid out, inside the StopAnim callback.
        StopAnim(delegate()
        {
            VideoController.Instance.TryLookVideo(AppHintRewardAd.Double);
        });
    }

    /// <summary>
    /// Slides the panel out, then goes to the home scene and advances GameRecord.CurrentLevel by
    /// one.
    /// </summary>
    public void OnGuideClicked()
    {
        SoundHelper.Button();
        StopAnim(delegate ()
        {
            SceneNavigator.GoHome();
            GameRecord.CurrentLevel++;
        });
    }

    private void LogReward()
    {
        PlatformUtils.ReportRealTimeEvent("winpage_reward", "click", WinPageDialog.GetLogTag(mCurGiftType));
    }

    private void LogGuideReward()
    {
        // Reports the guide_spin click only when the current level displays as level 5.
        if (GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) == 5)
        {
            PlatformUtils.ReportRealTimeEvent("winpage_reward", "click", "guide_spin");
        }
    }
}
