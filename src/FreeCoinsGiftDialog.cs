/*
 * Shows a coins pop-up that pauses the game while it is open. It has a timed free-coins button
 * that counts down between claims and a video button that grants a fixed reward. Show scales the
 * panel in on unscaled time, sets Time.timeScale to 0 and subscribes to three video events. Update
 * refreshes the free-coin button every frame so the countdown stays current. Close and OnDestroy
 * both restore the time scale; Close clears resumeGameOnDestroy so the restore happens once, and
 * OnDestroy removes the listeners.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FreeCoinsGiftDialog : Dialog
{
    [SerializeField]
    private Transform dialogContainer;
    [SerializeField]
    private Transform coinText;
    [SerializeField]
    private Image freeCoinImage;
    [SerializeField]
    private Text clockText;
    [SerializeField]
    private Text freeCoinText;
    [SerializeField]
    private Image videoCoinImage;
    [SerializeField]
    private Image videoLoadingImage;
    [SerializeField]
    private Image videoIconImage;
    [SerializeField]
    private Button freeCoinBtn;
    [SerializeField]
    private Button videoCoinBtn;

    private bool hasReward = false;
    private bool shownWatchADLoading = false;
    private bool isShowRewardAnim = false;
    private bool isRewarded;
    private bool isClickVideoBtn;

    protected float duration = 0.45f;
    private Sequence tweener;
    public static bool isClosed;

    private int freeCoins = 20;
    private int rewardCoins = 200;

    private bool resumeGameOnDestroy = true;
    private bool noRemindAgain = true;
    
    public override void Show()
    {
        base.Show();

        // Random.Range with ints excludes the upper bound, so the free amount is 20 to 49 and is
        // rolled again on every Show; the initial 20 only holds before Show runs.
        freeCoins = UnityEngine.Random.Range(20, 50);
        // Vector3.forward is (0,0,1), so X and Y start at zero and the tween grows the panel and
        // the coin text from nothing to full size.
        dialogContainer.localScale = Vector3.forward;
        coinText.localScale = Vector3.forward;

        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        tweener.Join(coinText.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        // SetUpdate(true) runs the sequence on unscaled time; without it the timeScale of 0 set
        // just below would freeze the opening animation.
        tweener.SetUpdate(true);

        Time.timeScale = 0;
        isClosed = false;

        UpdateVideoCoinButton();
        UpdateFreeCoinButton();

        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("FCVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("FCVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("FCVideoClosed", OnVideoClosed);
   
    }
    /// <summary>
    /// Runs every frame even while timeScale is 0, so the clock text keeps ticking and the button
    /// turns interactive again once the free-coins period ends.
    /// </summary>
    void Update()
    {
        UpdateFreeCoinButton();
    }

    void OnDestroy()
    {
        // Skipped after Close, which has already restored the time scale and cleared this flag.
        if (resumeGameOnDestroy)
        {
            Time.timeScale = 1;
        }

        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("FCVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("FCVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("FCVideoClosed", OnVideoClosed);
    }

    public void OnBackClicked()
    {
        Close();
    }

    public void OnBuyCoinsClick()
    {
        DialogUtil.ShowDialog("ShopDialog");

        Close();
    }

    public void OnFreeCoinsClicked()
    {
        AddCoinsAnimation.AddCoins(freeCoins, freeCoinImage.transform.position);

        // Starting the waiting period before the refresh makes UpdateFreeCoinButton switch at once
        // to the disabled button with the clock showing.
        CPlayerPrefs.AddFreeCoinsEndTime();

        UpdateFreeCoinButton();

        PlatformUtils.ReportRealTimeEvent("bonus", "free_coins_click", string.Empty);
    }

    private void UpdateFreeCoinButton()
    {
        if (CPlayerPrefs.IsInFreeCoinsTime())
        {
            freeCoinBtn.interactable = false;

            freeCoinImage.gameObject.SetActive(false);
            clockText.gameObject.SetActive(true);

            clockText.text = CPlayerPrefs.GetFreeCoinsTimeLeft();
        }
        else
        {
            freeCoinBtn.interactable = true;

            // With freeCoins at 37, for example, the label reads +37.
            freeCoinText.text = string.Format("+{0}", freeCoins.ToString());

            freeCoinImage.gameObject.SetActive(true);
            clockText.gameObject.SetActive(false);
        }
    }

    private void UpdateVideoCoinButton()
    {
        var isAdLoaded = AppHintRewardAd.FreeCoins.IsLoadedWhenShow();

        videoCoinBtn.interactable = true;

        videoIconImage.gameObject.SetActive(true);
        videoLoadingImage.gameObject.SetActive(false);
    }

    public void OnCloseClicked()
    {
        Close();
    }

    public void OnVideoClicked()
    {
        // The reward callback is registered right after the ad request; it grants rewardCoins
        // (200), animated from the free-coin image.
        Evledex4Unity.Instance.ShowVideoAd("18");
        AdVedioCallBack.Instance.SetCallback(() =>
        {
            AddCoinsAnimation.AddCoins(rewardCoins, freeCoinImage.transform.position);
            UpdateFreeCoinButton();

        });
    }

    private void OnVideoClosed(AppEvent evt)
    {
        // Coins are granted here only if a FCVideoRewarded event arrived before this close event.
        if (isRewarded)
        {
            AddCoinsAnimation.AddCoins(rewardCoins, videoCoinImage.rectTransform.position);
            isRewarded = false;
        }

        UpdateVideoCoinButton();
    }

    private void OnVideoReward(AppEvent<string> evt)
    {
        isRewarded = true;
    }

    private void OnVideoLoaded(AppEvent evt)
    {
        UpdateVideoCoinButton();
    }
    
    public override void Close()
    {
        // Kill(false) stops the scale-in without jumping to its end, so a close during the opening
        // animation leaves the panel at its current size.
        tweener.Kill(false);
        tweener = null;

        isClosed = true;
        Time.timeScale = 1;

        resumeGameOnDestroy = false;

        base.Close();
    }
}
