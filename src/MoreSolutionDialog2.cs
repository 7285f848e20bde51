/*
 * Offers a continue after a level: the player either watches a rewarded hint video or skips, and
 * in both cases this dialog closes and opens WinPageDialog with the level's WinPageDialogContext.
 * Show fills in the level title and stars, subscribes to the hint-video events on
 * Reg.EventDispatcher and sets the video button from the ad's loaded state. The rewarded event
 * only sets a flag, and the closed event reads that flag to decide whether WinPageDialog gets
 * ShowGameCenter true, so the reward must arrive before the close.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MoreSolutionDialog2Context : DialogContext
{
    /// <summary>
    /// Carries the finished level, its star count and the win-page context; this dialog hands that
    /// context on unchanged apart from ShowGameCenter.
    /// </summary>
    public MoreSolutionDialog2Context(int level, int  starCount, WinPageDialogContext winContext, string from = null) : base(from)
    {
        this.Level = level;
        this.StarCount = starCount;
        this.WinContext = winContext;
    }

    public int Level { get; private set; }

    public int StarCount { get; private set; }

    public WinPageDialogContext WinContext { get; private set; }
}

public class MoreSolutionDialog2 : Dialog<MoreSolutionDialog2Context>
{
    [SerializeField]
    private Text levelText = null;

    [SerializeField]
    private StarArea starArea = null;

    [SerializeField]
    private Button videoButton = null;
    [SerializeField]
    private Image videoReadyImage = null;
    [SerializeField]
    private Image videoLoadingImage = null;

    [SerializeField]
    private RectTransform panelArea = null;
    [SerializeField]
    protected RectTransform normalContainer = null;
    [SerializeField]
    protected RectTransform buttonAreaContainer = null;

    [SerializeField]
    public Button continueBtn = null;

    private bool isRewarded = false;
    private Sequence sequence = null;

    public override void Show()
    {
        base.Show();

        var levelTextContent = string.Format("{0} {1}", LocalizedText.Text("level"), GameRecord.GetDisplayLevel(this.dialogContext.Level));
        this.levelText.text = levelTextContent.ToUpper();

        // With zero stars the star row is hidden, but it is still given its count.
        this.starArea.gameObject.SetActive(this.dialogContext.StarCount > 0);
        this.starArea.SetStarCount(this.dialogContext.StarCount, null, false);

        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("hintVideoRewarded", OnHintVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("hintVideoLoaded", OnHintVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("hintVideoClosed", OnHintVideoClosed);

        // If the ad is not ready yet, the button stays disabled and shows the loading image until
        // hintVideoLoaded fires.
        UpdateVideoState(AppHintRewardAd.Hint.IsLoadedWhenShow());

        PlayShowAnimation();
    }

    /// <summary>
    /// Listeners are removed here rather than in Close, so they stay registered until the object is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        StopVideoButtonAnim();
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("hintVideoRewarded", OnHintVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("hintVideoLoaded", OnHintVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("hintVideoClosed", OnHintVideoClosed);
    }

    public override bool Closable()
    {
        return false;
    }

    public void OnVideoButtonClicked()
    {
        ShowHintAd();
        UserBehaviorUtil.TrackUserBehavior("continue", "continue_video", true);
    }

    public void OnSkipButtonClicked()
    {
        CloseAndContinue(false);
        UserBehaviorUtil.TrackUserBehavior("continue", "continue_no_thxs", true);
    }

    private void PlayShowAnimation()
    {
        Image image = panelArea.GetComponent<Image>();
        UnityUtil.SetAlpha(image, 0f);
        image.DOFade(0.7f, 0.3f);
    }

    /// <summary>
    /// One cycle is a 0.8 s idle, then two 0.2 s pulses up to scale 1.1 and back, each followed by
    /// a 0.1 s gap: 0.8 + 0.4 + 0.1 + 0.4 + 0.1 = 1.8 s. The cycle repeats until
    /// StopVideoButtonAnim kills it.
    /// </summary>
    private void PlayVideoButtonAnim(Button button)
    {
        button.gameObject.transform.localScale = Vector3.one;
        sequence = DOTween.Sequence();
        sequence.AppendInterval(0.8f);
        sequence.Append(button.gameObject.transform.DOScale(1.1f, 0.2f));
        sequence.Append(button.gameObject.transform.DOScale(1f, 0.2f));
        sequence.AppendInterval(0.1f);
        sequence.Append(button.gameObject.transform.DOScale(1.1f, 0.2f));
        sequence.Append(button.gameObject.transform.DOScale(1f, 0.2f));
        sequence.AppendInterval(0.1f);
        sequence.SetLoops(-1);
    }

    private void ShowHintAd()
    {
        Debug.Log("+++ MoreSolutionDialog2_ShowHintAd");
        // If no ad is ready, a load is requested and a no-ads toast is shown; the dialog stays
        // open, and the button state waits for hintVideoLoaded.
        if (AppHintRewardAd.Hint.IsLoadedWhenShow())
        {
            AppHintRewardAd.Hint.ShowAd();
        }
        else
        {
            AppHintRewardAd.Hint.LoadAd();
            PlatformUtils.showToastNoAds();
        }     
    }

    private void StopVideoButtonAnim()
    {
        if (sequence != null)
        {
            sequence.Kill();
        }
    }

    private void UpdateVideoState(bool isLoaded)
    {
        videoButton.interactable = isLoaded;
        videoLoadingImage.gameObject.SetActive(!isLoaded);
        videoReadyImage.gameObject.SetActive(isLoaded);
    }

    private void OnHintVideoReward(AppEvent<string> evt)
    {
        isRewarded = true;
    }

    private void OnHintVideoLoaded(AppEvent evt)
    {
        UpdateVideoState(true);
    }

    /// <summary>
    /// Any ad close ends the dialog, and the reward flag picks the result: rewarded and then closed
    /// gives ShowGameCenter true, while closed without a reward gives false.
    /// </summary>
    private void OnHintVideoClosed(AppEvent evt)
    {
        bool showGameCenter = false;
        if (isRewarded)
        {
            isRewarded = false;
            showGameCenter = true;
            this.videoButton.gameObject.SetActive(false);
        }
        else
        {
            this.videoButton.interactable = false;
        }

        CloseAndContinue(showGameCenter);
    }

    /// <summary>
    /// Both the skip path and the video path end here; Close runs before the shared WinContext is
    /// updated and WinPageDialog is opened.
    /// </summary>
    private void CloseAndContinue(bool showGameCenter)
    {
        Close();
        this.dialogContext.WinContext.ShowGameCenter = showGameCenter;
        DialogUtil.ShowDialogWithContext<WinPageDialogContext>("WinPageDialog", this.dialogContext.WinContext);
    }
}
