/*
 * Shows a coin or speed-boost offer whose kind is chosen at random, and pays it either for free or
 * after a rewarded video. Show picks the mode and the reward, toggles buttons, texts and images to
 * match, and subscribes to the boost video events. On the video path, OnVideoClicked starts the
 * ad, the rewarded event sets a flag, and the closed event pays through OnReward and closes. The
 * free path and the close button pay directly, and isClicked stops coins from being paid twice
 * across these paths.
 */
using System;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class FloatPigDialogContext : DialogContext
{
    public bool IsDisableRandomBoost;

    public FloatPigDialogContext(bool isDisableRandomBoost, string from = null)
        : base(from)
    {
        IsDisableRandomBoost = isDisableRandomBoost;
    }
}

public class FloatPigDialog : Dialog<FloatPigDialogContext>
{
    [SerializeField]
    private Image rewardImage;
    [SerializeField]
    private Image clockImage;
    [SerializeField]
    private Image videoCoinImage;
    [SerializeField]
    private Text coinRewardText;
    [SerializeField]
    private Text boostRewardText;
    [SerializeField]
    private Text coinText;
    [SerializeField]
    private Text videoText;
    [SerializeField]
    private RectTransform dialogContainer;
    [SerializeField]
    public Button watchVideoBtn;
    [SerializeField]
    public Button freeBtn;
    [SerializeField]
    public Button claimButton;
    [SerializeField]
    protected Image videoIconImage;
    [SerializeField]
    protected Image videoLoadingImage;
    [SerializeField]
    public Sprite coinImage;
    [SerializeField]
    public Sprite rocketImage;

    [SerializeField]
    public RectTransform videoTextRectTransform;
    
    private Sequence tweener;
    private int rewardCoin = 200;
    private bool isRewarded;
    private int multiple = 1;
    private bool isShowFreeFloatPig = false;

    private int rewardIndex = 0;

    private float initPosY = 0;
    private bool isClicked = false;

    private string levelInfo;

    public override void Show()
    {
        base.Show();
        dialogContainer.localScale = Vector3.forward;
        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutCubic));
        tweener.SetUpdate(true);

        // In free mode no video is offered: multiple stays 1, rewardIndex stays 0, and the free
        // button pays 30–49 coins.
        isShowFreeFloatPig = UserStrategy.IsShowFreeFloatPig();

        rewardCoin = UnityEngine.Random.Range(30, 50);
        if (!isShowFreeFloatPig)
        {
            // The video pays six times the base coins. rewardIndex 0 is video coins with a claim
            // button, 1 is the speed boost, and 2 is a free button paying 150–199 coins.
            multiple = 6;
            if (dialogContext.IsDisableRandomBoost)
            {
                rewardIndex = 0;
            }
            else
            {
                rewardIndex = GetRewardIndex();
            }
            if (rewardIndex == 2)
            {
                rewardCoin = UnityEngine.Random.Range(150, 200);
            }
        }
        else
        {
            UserStrategy.RecordShowFreeFloatPigTime();
        }

        // The boost, big-coin and free layouts use the shorter 1100 height. The plain coin offer,
        // which adds a claim button, uses 1200.
        if (rewardIndex == 1 || rewardIndex == 2 || isShowFreeFloatPig)
        {
            dialogContainer.sizeDelta = new Vector2(dialogContainer.sizeDelta.x, 1100);
        }
        else
        {
            dialogContainer.sizeDelta = new Vector2(dialogContainer.sizeDelta.x, 1200);
        }

        freeBtn.gameObject.SetActive(isShowFreeFloatPig || rewardIndex == 2);
        watchVideoBtn.gameObject.SetActive(!isShowFreeFloatPig && !(rewardIndex == 2));
        claimButton.gameObject.SetActive(!isShowFreeFloatPig && rewardIndex == 0);
        videoCoinImage.gameObject.SetActive(!isShowFreeFloatPig && rewardIndex == 0);
        // Alpha 0 hides the video text only in boost mode.
        SetTextColor(videoText, isShowFreeFloatPig || rewardIndex != 1 ? 1 : 0);
        boostRewardText.gameObject.SetActive(!isShowFreeFloatPig && rewardIndex == 1);
        coinRewardText.gameObject.SetActive(isShowFreeFloatPig || rewardIndex == 0 || rewardIndex == 2);
        clockImage.gameObject.SetActive(!isShowFreeFloatPig && rewardIndex == 1);

        coinText.text = rewardCoin.ToString();
        rewardImage.sprite = isShowFreeFloatPig || rewardIndex != 1 ? coinImage : rocketImage;
        rewardImage.SetNativeSize();

        // Stored before UpdateVideoButton so that every offset is measured from the original
        // position rather than piling up on each call.
        initPosY = videoTextRectTransform.anchoredPosition.y;

        UpdateVideoButton();

        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("BoostVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("BoostVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("BoostVideoClosed", OnVideoClosed);

        levelInfo = GameRecord.GetLevelName(GameRecord.CurrentLevel);
        PlatformUtils.ReportEvent("float_pig", "show", !isShowFreeFloatPig ? rewardIndex.ToString() : "-1");
        LogFirebaseEvent("float_pig_show");
    }

    private int GetRewardIndex()
    {
        // Range(0,100) gives 0–99. Rolls 0–9 (10%) give 2, 10–54 (45%) give 1, and 55–99 (45%)
        // give 0. The method writes the field as well as returning it.
        var roll = UnityEngine.Random.Range(0, 100);
        if (roll < 10)
        {
            rewardIndex = 2;
        }
        else if (roll < 55)
        {
            rewardIndex = 1;
        }
        else
        {
            rewardIndex = 0;
        }
        return rewardIndex;
    }

    

    private void UpdateVideoButton()
    {
        // The button stays clickable even when no ad is loaded; in that case only the text drops
        // 10 units below initPosY.
        var isLoaded = AppHintRewardAd.Boost.IsLoadedWhenShow();

        watchVideoBtn.interactable = true;
        videoIconImage.gameObject.SetActive(true);

        videoLoadingImage.gameObject.SetActive(false);
        if (!isLoaded)
        {
            videoTextRectTransform.anchoredPosition = new Vector2(videoTextRectTransform.anchoredPosition.x, initPosY - 10);
        } else
        {
            videoTextRectTransform.anchoredPosition = new Vector2(videoTextRectTransform.anchoredPosition.x, initPosY);
        }
    }

    private void SetTextColor(Text text, int alpha)
    {
        Color color = text.color;
        color.a = alpha;
        text.color = color;
    }
    private void LogFirebaseEvent(string eventName) {
        var logObj = new JSONObject();

        logObj.Add("level_name", levelInfo);
        logObj.Add("coin_volume", GameRecord.CoinsVolume);
        // -1 stands in for the reward type in free mode, matching the ReportEvent calls.
        logObj.Add("reward_type", isShowFreeFloatPig ? -1 : rewardIndex);
        FirebaseAnalyticsUtil.SendEvent(eventName, logObj.ToString());
    }

    public void OnCloseClicked()
    {
        // Closing without a video still pays the base coins, unless the offer was the boost or
        // coins were already paid. In free mode rewardIndex is 0, so closing pays there too.
        if (rewardIndex != 1 && !isClicked) {
            AddCoinsAnimation.AddCoins(rewardCoin, rewardImage.transform.position, true);   
        }

        Close();
    }

    private void OnDestroy() {
        tweener.Kill();
        // The listeners added in Show are removed here, since Close destroys the object.
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("BoostVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("BoostVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("BoostVideoClosed", OnVideoClosed);
    }

    public void OnVideoClicked()
    {
        AppHintRewardAd.Boost.ShowAd();
        CPlayerPrefs.RecordFloatPigShowTime();
        PlatformUtils.ReportEvent("float_pig", "click", rewardIndex.ToString());
        LogFirebaseEvent("float_pig_click");
    }

    private void OnVideoLoaded(AppEvent evt)
    {
        if (watchVideoBtn.gameObject.activeSelf)
        {
            UpdateVideoButton();
        }
    }

    private void OnVideoReward(AppEvent<string> evt)
    {
        isRewarded = true;
        UserStrategy.RecordVideoAdWatchTimes();
    }

    private void OnVideoClosed(AppEvent evt)
    {
        // Every video close goes through OnReward, which closes the dialog whether or not the
        // reward arrived.
        OnReward();
        CPlayerPrefs.RecordFloatPigShowTime();
    }

    private void OnReward()
    {
        bool needDelayToClose = false;
        if (isRewarded)
        {
            if (rewardIndex == 1)
            {
                // The boost pays no coins; it dispatches 30 on the boost_speed event instead.
                Reg.EventDispatcher.DispatchEventWith<int>("boost_speed", 30);
            }
            else
            {
                // Pays base coins times multiple (for example 40 × 6 = 240). isClicked stops a
                // later close from paying again, and the close waits one second so the coin
                // animation can play.
                AddCoinsAnimation.AddCoins(rewardCoin * multiple, rewardImage.transform.position, 3);
                needDelayToClose = true;
                isClicked = true;
            }
            isRewarded = false;
        }
        if(needDelayToClose)
        {
            Timer.Schedule(1, () =>
            {
                Close();
            },this);
        }
        else
        {
            Close();
        }
        
    }

    public void OnFreeClicked()
    {
        // Blocks repeat taps during the one-second wait before Close.
        if (isClicked) return;
        isClicked = true;
        AddCoinsAnimation.AddCoins(rewardCoin, rewardImage.transform.position, 3);
        Timer.Schedule(1f, () =>
        {
            Close();
        }, this);
        PlatformUtils.ReportEvent("float_pig", "click", !isShowFreeFloatPig ? rewardIndex.ToString() : "-1");
        LogFirebaseEvent("float_pig_click");
    }
}
