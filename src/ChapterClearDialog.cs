/*
 * Shows the end-of-chapter result in one of two states. In the open state, the next chapter is
 * unlocked and coins are granted. In the locked state, the missing stars are shown with options to
 * review the chapter or pay coins to go on. The static ShowForChapter builds the context from a
 * ChapterInfo, and Show fills texts, buttons and areas from it, plays slide-in animations and
 * subscribes to the chapter-reward video events. The video flow is: the loaded event enables the
 * button, the rewarded event sets a flag, and the closed event pays coins when that flag is set.
 * OnDestroy removes the listeners.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Data handed to ChapterClearDialog; as built by ShowForChapter, ExtraStarCount holds the stars
/// still missing and is 0 when the next chapter is open.
/// </summary>
public class ChapterClearDialogContext : DialogContext
{
    public ChapterClearDialogContext(ChapterInfo chapterInfo, bool isToNextChapter, int starCount, int extraStarCount, int totalStarCount)
        : base(null)
    {
        ChapterInfo = chapterInfo;
        IsToNextChapter = isToNextChapter;
        StarCount = starCount;
        ExtraStarCount = extraStarCount;
        TotalStarCount = totalStarCount;
    }

    public ChapterInfo ChapterInfo { get; private set; }

    public bool IsToNextChapter { get; protected set; }

    public int StarCount { get; private set; }

    public int ExtraStarCount { get; private set; }

    public int TotalStarCount { get; private set; }
}

public class ChapterClearDialog : Dialog<ChapterClearDialogContext>
{
    [SerializeField]
    public Text titleText;
    [SerializeField]
    public Text statusText;
    [SerializeField]
    public Image lockImage;
    [SerializeField]
    public Sprite lockedIcon;
    [SerializeField]
    public Sprite unlockedIcon;

    [SerializeField]
    private StarProgressSetter starProgress;
    [SerializeField]
    public Text messageText;
    [SerializeField]
    public GameObject continueBtn;
    [SerializeField]
    public GameObject continueBigBtn;
    [SerializeField]
    public GameObject reviewBtn;
    [SerializeField]
    public Text reviewText;
    [SerializeField]
    public GameObject nextByCoinBtn;
    [SerializeField]
    public Text coinCostText;

    [SerializeField, Header("Animation Area")]
    private Transform bottomArea;
    [SerializeField]
    private Transform topArea;
    [SerializeField]
    private Transform topArea2;
    [SerializeField]
    private Transform winArea;
    [SerializeField]
    private Transform failArea;

    [SerializeField, Header("Video Ad Button")]
    public Button watchVideoBtn;
    [SerializeField]
    public Image videoImage;
    [SerializeField]
    public Image watchVideoLoading;
    [SerializeField]
    public Image coinImage;
    [SerializeField]
    public Text rewardText;
    [SerializeField, Header("Win")]
    public Image defaultRewardImage;

    private int costCoin;
    private bool isRewarded;
    private int rewardAfterVideo = 200;

    // Shown when the win page moves on from a chapter's last level: the next chapter opens when this
    // one holds the stars it asks for (or was unlocked already); else the stars still missing.
    public static void ShowForChapter(ChapterInfo chapter) {
        // Clamped at zero so a chapter with surplus stars gives no negative shortfall. Example: 20
        // needed and 14 held gives 6; 25 held gives 0.
        int missing = System.Math.Max(0, chapter.unlockNextChapterStarNum - chapter.Star);
        // A chapter already unlocked earlier counts as open even when its stars fall short.
        bool isToNextChapter = missing == 0 || GameRecord.StarInfo.maxUnlockedChapter > chapter.id;
        // The last argument sets the total to three stars per level of the chapter.
        DialogUtil.ShowDialogWithContext("ChapterClearDialog", new ChapterClearDialogContext(chapter, isToNextChapter,
            chapter.Star, isToNextChapter ? 0 : missing, chapter.LevelCount * 3));
    }

    public override void Show() {
        base.Show();

        titleText.text = LocalizedText.Text("chapter") + " " + dialogContext.ChapterInfo.id;

        // The progress target is held plus missing stars, which is the unlock requirement when
        // locked and just the held count when open. Example: 14 held and 6 missing shows 14 of 20.
        int totalStarCount = dialogContext.StarCount + dialogContext.ExtraStarCount;
        starProgress.UpdateProgressInfo(true, dialogContext.StarCount, totalStarCount);

        if (dialogContext.IsToNextChapter) {
            lockImage.sprite = unlockedIcon;
            statusText.text = LocalizedText.Text("unlocked");
            messageText.fontSize = 60;
            messageText.text = LocalizedText.Text("congratulations") + "!";
            reviewBtn.SetActive(false);
            nextByCoinBtn.SetActive(false);

            // For id 2 only the big continue button shows. For id 3 and up, the small continue
            // button and the video button show. For id 1 or lower, neither continue button shows.
            continueBtn.SetActive(dialogContext.ChapterInfo.id - 1 > 1 ? true : false);
            continueBigBtn.SetActive(dialogContext.ChapterInfo.id - 1 == 1 ? true : false);

            watchVideoBtn.gameObject.SetActive(dialogContext.ChapterInfo.id - 1 > 1 ? true : false);
            failArea.gameObject.SetActive(false);

            //章节奖励获取金币，只会获取一次
            if (GameRecord.MaxRewardReceivedChapter < dialogContext.ChapterInfo.id) {
                rewardAfterVideo = 300;
                GameRecord.MaxRewardReceivedChapter = dialogContext.ChapterInfo.id;
                // The 50 coins are added one second later and fly from the default reward image.
                Timer.Schedule(1, () => {
                    AddCoinsAnimation.AddCoins(50, defaultRewardImage.transform.position, true);
                },this);
                winArea.gameObject.SetActive(true);
            } else {
                winArea.gameObject.SetActive(false);
            }
            rewardText.text = "+" + rewardAfterVideo;
        } else {
            lockImage.sprite = lockedIcon;
            statusText.text = LocalizedText.Text("need_more_stars");
            messageText.fontSize = 32;
            // The count shown is held plus missing, which is the total the chapter requires.
            messageText.text = LocalizedText.Format("x_stars_to_unlock", dialogContext.ExtraStarCount + dialogContext.StarCount);
            reviewBtn.SetActive(true);
            reviewText.text = LocalizedText.Format("review_chapter_x", dialogContext.ChapterInfo.id - 1);

            // Costs 400 coins per missing star, capped at 1500. Example: 3 missing gives 1200 and
            // 5 missing gives 1500; 0 missing gives 0 and hides the button.
            costCoin = Mathf.Min(1500, dialogContext.ExtraStarCount * 400);
            nextByCoinBtn.SetActive(costCoin > 0);
            var nextByCoinButton = nextByCoinBtn.GetComponent<Button>();
            nextByCoinButton.interactable = true;

            coinCostText.text = costCoin.ToString();

            continueBtn.SetActive(false);
            watchVideoBtn.gameObject.SetActive(false);

            failArea.gameObject.SetActive(true);
            winArea.gameObject.SetActive(false);
        }

        CoinSetter.isPositionRight = true;
        PlayShowAnimation();

        // Each listener added here is removed in OnDestroy. The initial button state reflects
        // whether the ad was already loaded when the dialog opened.
        Reg.EventDispatcher.AddEventListener<AppEvent>("chapterRewardVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("chapterRewardVideoRewarded", OnVideoRewarded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("chapterRewardVideoClosed", OnVideoClosed);
        UpdateVideoState(AppHintRewardAd.ChapterReward.IsLoadedWhenShow());
    }

    private void OnDestroy() {
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("chapterRewardVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("chapterRewardVideoRewarded", OnVideoRewarded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("chapterRewardVideoClosed", OnVideoClosed);
    }

    private void PlayShowAnimation() {
        var posTop = topArea.position;
        var posTop2 = topArea2.position;
        var posBottom = bottomArea.position;

        // Zero-duration tweens first jump the areas 5 units off their resting positions (tops up,
        // bottom down). The next tweens then slide them back into place.
        topArea.DOMoveY(posTop.y + 5, 0);
        topArea2.DOMoveY(posTop2.y + 5, 0);
        bottomArea.DOMoveY(posBottom.y - 5, 0);

        topArea.DOMoveY(posTop.y, 0.4f).SetEase(Ease.OutCubic);
        topArea2.DOMoveY(posTop2.y, 0.5f).SetEase((Ease.OutCubic));
        bottomArea.DOMoveY(posBottom.y, 0.4f).SetEase(Ease.OutCubic);

        // This runs after Show has set the video button's visibility, so the pulse plays only when
        // that button is shown.
        if (watchVideoBtn.gameObject.activeSelf) {
            PlayVideoButtonAnim(watchVideoBtn);
        }
    }
    /// <summary>
    /// Loops without end: waits 1.8s, then pulses the button to 1.1 scale twice with 0.1s pauses,
    /// then repeats.
    /// </summary>
    private void PlayVideoButtonAnim(Button buttonObject) {
        var seq = DOTween.Sequence();
        seq.AppendInterval(1.8f);
        seq.Append(buttonObject.gameObject.transform.DOScale(1.1f, 0.2f));
        seq.Append(buttonObject.gameObject.transform.DOScale(1, 0.2f));
        seq.AppendInterval(0.1f);
        seq.Append(buttonObject.gameObject.transform.DOScale(1.1f, 0.2f));
        seq.Append(buttonObject.gameObject.transform.DOScale(1, 0.2f));
        seq.AppendInterval(0.1f);
        seq.SetLoops(-1);
    }

    public void OnUnlockWithCoinButtonClicked() {
        // With too few coins nothing is spent and the shop opens instead.
        if (GameRecord.CoinsVolume >= costCoin) {
            GameRecord.CostCoins(costCoin);
            // This is the first level after the chapter's last one. Its chapter is recorded as the
            // highest unlocked and then saved; if no chapter owns that level, the unlock record is
            // left unchanged.
            int lastLevel = dialogContext.ChapterInfo.GetLastLevel() + 1;
            SceneNavigator.GotoLevel(lastLevel);
            ChapterInfo chapterInfo = GameRecord.GetChapterByLevel(lastLevel);
            if (chapterInfo != null) {
                GameRecord.StarInfo.maxUnlockedChapter = chapterInfo.id;
            }
            GameRecord.Save();
            Close();
        } else {
            // Show the IAP shop page.
            ShopDialog.ShowDialog(true);
        }
    }

    public void OnReviewButtonClicked() {
        SceneNavigator.GotoLevelList(false, GameRecord.CurrentLevel);
        Close();
    }

    public void OnContinueButtonClicked() {
        SceneNavigator.GotoLevel(GameRecord.CurrentLevel + 1);
        GameRecord.retryCount = 0;
        Close();
    }

    public void OnCloseClicked() {
        Close();
    }

    public void OnBackClicked() {
        SceneNavigator.GotoLevelList(false, GameRecord.CurrentLevel);
        Close();
    }

    //展示广告
    public void OnVideoButtonClicked() {
        ShowRewardAd();
    }
    private void ShowRewardAd() {
        Debug.Log("+++ ChapterClearDialog_ShowRewardAd");
        // Load state is checked again at click time; when no ad is ready, a no-ads toast is shown
        // instead.
        if (AppHintRewardAd.ChapterReward.IsLoadedWhenShow()) {
            AppHintRewardAd.ChapterReward.ShowAd();
        } else {
            PlatformUtils.showToastNoAds();
        }
    }
    /// <summary>
    /// Loaded means a clickable button with the video icon; not loaded means a disabled button with
    /// the loading icon.
    /// </summary>
    private void UpdateVideoState(bool isLoaded) {
        watchVideoBtn.interactable = isLoaded;
        watchVideoLoading.gameObject.SetActive(!isLoaded);
        videoImage.gameObject.SetActive(isLoaded);

    }

    private void OnVideoRewarded(AppEvent<string> evt) {
        isRewarded = true;
    }

    private void OnVideoLoaded(AppEvent evt) {
        UpdateVideoState(true);
    }

    /// <summary>
    /// A close after the rewarded event hides the button and pays rewardAfterVideo (200, or 300 on
    /// a first-time chapter reward). The flag is reset so a later close pays nothing without a new
    /// reward. A close without a reward only disables the button.
    /// </summary>
    private void OnVideoClosed(AppEvent evt) {
        if (isRewarded) {
            isRewarded = false;
            watchVideoBtn.gameObject.SetActive(false);
            AddCoinsAnimation.AddCoins(rewardAfterVideo, coinImage.transform.position, true);
        } else {
            watchVideoBtn.interactable = false;
        }
    }

}
