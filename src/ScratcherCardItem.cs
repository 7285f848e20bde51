/*
 * Runs one scratch card. SetCardInfo rolls or picks the prize for a GiftType and shows it, and
 * OnGetReward pays it out. Payout happens when a get_reward event carries this card's CostCoin, or
 * when OnScratched reports the card cleared. A card set up for video keeps its mask until a
 * rewarded ad completes: OnVideoClicked shows the ad, OnVideoReward marks it earned, and
 * OnVideoClosed then removes the mask. The prize state (rewardCoin, ballType, colorType) is held
 * in fields between set-up and payout, so SetCardInfo must run before any payout.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScratcherCardItem : MonoBehaviour
{
    [SerializeField]
    private GameObject rewardContainer;
    [SerializeField]
    public Text rewardCoinText;
    [SerializeField]
    public Text noRewardText;
    [SerializeField]
    public Text randomCoinText;
    [SerializeField]
    public Image randomCoinImage;
    [SerializeField]
    public Image addImage;
    [SerializeField]
    public Image shineImage;
    [SerializeField]
    public Image image;
    [SerializeField]
    public Image videoMaskImg;
    [SerializeField]
    public Sprite oneRocketImg;
    [SerializeField]
    public Sprite twoRocketImage;
    [SerializeField]
    Image numImage;
    [SerializeField]
    Text boostNumText;
    RectTransform imageRectTransform;
    RectTransform randomCoinTransform;
    public ParticleSystem ShineParticleSystem;

    /// <summary>
    /// This is the price OnGetReward matches against; a value of 0 from the Inspector becomes 200
    /// in Start.
    /// </summary>
    public int CostCoin;
    GiftType mCurGiftType;
    BallType ballType;
    InkColorType colorType;

    /// <summary>
    /// Holds the coins for coin prizes and the extra coins of the RandomCoin prizes; it is set in
    /// SetCardInfo.
    /// </summary>
    int rewardCoin;
    /// <summary>
    /// Set by a rewarded video and cleared when that video closes.
    /// </summary>
    bool isRewarded;
    /// <summary>
    /// Guards OnScratched so the prize is paid at most once through that path.
    /// </summary>
    bool isScratched;

    void Start()
    {
        if (CostCoin == 0)
        {
            CostCoin = 200;
        }
        // These two listeners last for the card's lifetime and are removed in OnDestroy.
        Reg.EventDispatcher.AddEventListener<AppEvent<int>>("get_reward", OnGetReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("cost_coin", OnCostCoin);
    }
    public void SetCardInfo(GiftType giftType, bool isWatchVideo)
    {
        mCurGiftType = giftType;
        
        // Without a video requirement the mask is hidden at once, so it cannot block OnScratched.
        if (!isWatchVideo && videoMaskImg != null)
        {
            videoMaskImg.gameObject.SetActive(false);
        }
        if (mCurGiftType == GiftType.Coin_200_300)
        {
            image.sprite = Resources.Load<Sprite>("Images/ic_coins_p4");
            // Random.Range with ints excludes the upper bound, so this rolls 200 to 299. The other
            // coin ranges likewise stop one below their top figure.
            rewardCoin = UnityEngine.Random.RandomRange(200, 300);
            rewardCoinText.text = "+" + rewardCoin;
            rewardCoinText.gameObject.SetActive(true);
        }
        else if (mCurGiftType == GiftType.Coin_50_200)
        {
            rewardCoin = UnityEngine.Random.RandomRange(50, 200);
            rewardCoinText.gameObject.SetActive(true);
            rewardCoinText.text = "+" + rewardCoin;
            image.sprite = Resources.Load<Sprite>("Images/ic_coins_p4");
        }
        else if (mCurGiftType == GiftType.Coin_400_600)
        {
            rewardCoin = UnityEngine.Random.RandomRange(400, 600);
            rewardCoinText.gameObject.SetActive(true);
            rewardCoinText.text = "+" + rewardCoin;
            image.sprite = Resources.Load<Sprite>("Images/ic_coins_p4");
        }
        else if (mCurGiftType == GiftType.Coin_800_1200)
        {
            rewardCoin = UnityEngine.Random.RandomRange(800, 1200);
            rewardCoinText.gameObject.SetActive(true);
            rewardCoinText.text = "+" + rewardCoin;
            image.sprite = Resources.Load<Sprite>("Images/ic_coins_p4");
        }
        else if (mCurGiftType == GiftType.Coin_200_300)
        {
            rewardCoin = UnityEngine.Random.RandomRange(200, 300);
            rewardCoinText.gameObject.SetActive(true);
            rewardCoinText.text = "+" + rewardCoin;
            image.sprite = Resources.Load<Sprite>("Images/ic_coins_p4");
        }
        else if (mCurGiftType == GiftType.Coin_300_500)
        {
            rewardCoin = UnityEngine.Random.RandomRange(300, 500);
            rewardCoinText.gameObject.SetActive(true);
            rewardCoinText.text = "+" + rewardCoin;
            image.sprite = Resources.Load<Sprite>("Images/ic_coins_p4");
        }
        else if (mCurGiftType == GiftType.Ball)
        {
            // The picked ball is kept in ballType, so payout selects the same ball that is shown.
            ballType = BallManager.Instance.GetRandomBallType();
            image.sprite = BallManager.Instance.GetBallSprite(ballType);
        }
        else if (mCurGiftType == GiftType.InkColor)
        {
            // colorType keeps the shown ink, so SelectGiftColor later grants that same color.
            colorType = InkColorManager.Instance.GetRandomInkColorType();
            image.sprite = BottleShopItem.GetBottleSprite(colorType);
        }
        else if (mCurGiftType == GiftType.Ball_RandomCoin)
        {
            ballType = BallManager.Instance.GetRandomBallType();
            image.sprite = BallManager.Instance.GetBallSprite(ballType);
            SetRandomCoinRewardImagePos();
        }
        else if (mCurGiftType == GiftType.Ink_RandomCoin)
        {
            colorType = InkColorManager.Instance.GetRandomInkColorType();
            image.sprite = BottleShopItem.GetBottleSprite(colorType);
            SetRandomCoinRewardImagePos();
        }
        else if (mCurGiftType == GiftType.NoReward)
        {
            // NoReward hides the prize area; OnGetReward has no branch for it, so nothing is paid.
            rewardContainer.SetActive(false);
            noRewardText.gameObject.SetActive(true);
        } else if (mCurGiftType == GiftType.Stickman) {
            // If no rare stickman is returned, the image keeps its current sprite.
            StickUpgradeItem rareStickmanItem = StickUpgradeManager.Instance.GetRareStickmanItem(false);

            if(rareStickmanItem != null) {
                image.sprite = StickUpgradeManager.Instance.GetStickmanSprite(rareStickmanItem);
                image.SetNativeSize();
            }
        }else if (mCurGiftType == GiftType.Boost1 || mCurGiftType == GiftType.Boost2) {
            image.sprite = (mCurGiftType == GiftType.Boost2) ? twoRocketImage : oneRocketImg;
            image.SetNativeSize();
            RectTransform rectTransform = image.gameObject.GetComponent<RectTransform>();
            // Scales the native size by 1.2; for example, a 100x80 sprite becomes 120x96.
            rectTransform.sizeDelta = new Vector2(1.2f * rectTransform.sizeDelta.x, 1.2f * rectTransform.sizeDelta.y);
            
            numImage.gameObject.SetActive(true);
            // Shows X2 for Boost2 and X1 for Boost1, matching the free boosts that OnGetReward
            // adds.
            boostNumText.text = string.Format("X{0}", (mCurGiftType == GiftType.Boost2)?2:1);
        }
        // Video listeners are added only for cards that need a video to unlock.
        if (isWatchVideo)
        {
            Reg.EventDispatcher.AddEventListener<AppEvent>("doubleVideoLoaded", OnVideoLoaded);
            Reg.EventDispatcher.AddEventListener<AppEvent<string>>("doubleVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.AddEventListener<AppEvent>("doubleVideoClosed", OnVideoClosed);
        }
    }
    void SetRandomCoinRewardImagePos()
    {
        // If any of the three widgets is missing, both the layout and the coin roll are skipped,
        // so rewardCoin keeps its earlier value (0 on a fresh card).
        if (image == null || randomCoinImage == null || addImage == null)
        {
            return;
        }
        imageRectTransform = image.GetComponent<RectTransform>();
        randomCoinTransform = randomCoinImage.GetComponent<RectTransform>();
        // Places the prize 100 units left of center and the coin badge 100 units right of it,
        // keeping their heights.
        imageRectTransform.anchoredPosition = new Vector2(-100, imageRectTransform.anchoredPosition.y);
        randomCoinTransform.anchoredPosition = new Vector2(100, randomCoinTransform.anchoredPosition.y);
        randomCoinImage.gameObject.SetActive(true);
        addImage.gameObject.SetActive(true);

        // Extra coins for the combined prizes range from 100 to 199.
        rewardCoin = UnityEngine.Random.RandomRange(100, 200);
        randomCoinText.text = "+" + rewardCoin;
        randomCoinImage.sprite = Resources.Load<Sprite>("Images/ic_coins_p4");
    }

    void OnDestroy()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<int>>("get_reward", OnGetReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("cost_coin", OnCostCoin);

        // The video listeners are removed here whatever isWatchVideo was.
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("doubleVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("doubleVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("doubleVideoClosed", OnVideoClosed);
    }

    void OnCostCoin(AppEvent evt)
    {
        // Only shows the shine; no payout happens here.
        if (shineImage)
        {
            shineImage.gameObject.SetActive(true);
        }
    }

    void OnGetReward(AppEvent<int> evt)
    {
        if (null == evt)
        {
            return;
        }
        int price = evt.data;
        // A get_reward for any other price is ignored, so only cards whose CostCoin matches pay
        // out.
        if (price != CostCoin)
        {
            return;
        }

        if (mCurGiftType == GiftType.Coin_400_600 || mCurGiftType == GiftType.Coin_800_1200 ||
            mCurGiftType == GiftType.Coin_200_300 || mCurGiftType == GiftType.Coin_50_200 || mCurGiftType == GiftType.Coin_300_500)
        {
            // Coin prizes pass rewardCoin and the prize image's world position to
            // AddCoinsAnimation.
            AddCoinsAnimation.AddCoins(rewardCoin, image.transform.position, true);
        }
        else if (mCurGiftType == GiftType.Ball)
        {
            Reg.isShowShopEntryInGamePage = true;
            BallManager.Instance.SelectBall(ballType, true);
            DialogUtil.ShowDialogWithContext<GiftRemindDialogContext>("GiftRemindDialog", new GiftRemindDialogContext(mCurGiftType, false, null));
        }
        else if (mCurGiftType == GiftType.InkColor)
        {
            InkColorManager.Instance.SelectGiftColor(colorType);
            DialogUtil.ShowDialogWithContext<GiftRemindDialogContext>("GiftRemindDialog", new GiftRemindDialogContext(mCurGiftType, false, null));
        }
        else if (mCurGiftType == GiftType.Ball_RandomCoin)
        {
            // Combined prizes pay the rolled coins first, then grant the item as the single-item
            // branches do.
            AddCoinsAnimation.AddCoins(rewardCoin, image.transform.position, true);
            Reg.isShowShopEntryInGamePage = true;
            BallManager.Instance.SelectBall(ballType, true);
            DialogUtil.ShowDialogWithContext<GiftRemindDialogContext>("GiftRemindDialog", new GiftRemindDialogContext(mCurGiftType, false, null));
        }
        else if (mCurGiftType == GiftType.Ink_RandomCoin)
        {
            AddCoinsAnimation.AddCoins(rewardCoin, image.transform.position, true);
            Reg.isShowShopEntryInGamePage = true;
            InkColorManager.Instance.SelectGiftColor(colorType);
            DialogUtil.ShowDialogWithContext<GiftRemindDialogContext>("GiftRemindDialog", new GiftRemindDialogContext(mCurGiftType, false, null));
        } else if (mCurGiftType == GiftType.Boost1 || mCurGiftType == GiftType.Boost2)
        {
            // Boost2 adds two free boosts and Boost1 adds one; the dialog shows the matching
            // rocket sprite and label.
            CPlayerPrefs.AddFreeBoostTimes((mCurGiftType == GiftType.Boost2) ? 2 : 1);
            DialogUtil.ShowDialogWithContext<StageItemUpgradedDialogContext>("StageItemUpgradedDialog", new StageItemUpgradedDialogContext(null, (mCurGiftType == GiftType.Boost2) ? twoRocketImage : oneRocketImg, "REWARD", string.Format("Boost X{0}", (mCurGiftType == GiftType.Boost2) ? 2 : 1), "CLAIM", () => { }, 2f, null));
        }else if(mCurGiftType == GiftType.Stickman) {
            // The rare stickman is looked up again here; if none is returned, the card pays
            // nothing and shows no dialog.
            StickUpgradeItem rareStickmanItem = StickUpgradeManager.Instance.GetRareStickmanItem(false);
            if(rareStickmanItem == null) {
                return;
            }
            Sprite newStickSprite = StickUpgradeManager.Instance.GetStickmanSprite(rareStickmanItem);
            StickUpgradeManager.Instance.UnlockStickman(rareStickmanItem.id);

            // Pressing the dialog button goes home, queues the showcase for this stickman, raises
            // CurrentLevel by one and closes the dialog.
            DialogUtil.ShowDialogWithContext<StageItemUpgradedDialogContext>("StageItemUpgradedDialog", new StageItemUpgradedDialogContext(null, newStickSprite, "REWARD", "RARE", "UPGRADE", () => {
                SceneNavigator.GoHome();
                Reg.isShowStickmanShowcaseDialog = true;
                Reg.rareStickmanItem = rareStickmanItem;
                GameRecord.CurrentLevel++;
                Reg.EventDispatcher.DispatchEvent(new AppEvent("close_dialog"));
            }, 1.5f, null));
        }
    }

    // The scratch-off layer of the card (under its video mask) reports it scratched clear, once:
    // the card hands out its prize as a get_reward of its price does.
    public void OnScratched()
    {
        // Returns without paying while the video mask is still up, or once the card has already
        // been scratched.
        if (isScratched || (videoMaskImg != null && videoMaskImg.gameObject.activeSelf))
            return;
        // The flag is set before paying, so a second report is ignored.
        isScratched = true;
        // Reuses the event path with CostCoin, so the price check in OnGetReward always passes.
        OnGetReward(new AppEvent<int>("get_reward", CostCoin));
    }

    public void OnVideoClicked()
    {
        Debug.Log("+++ScratcherCardItem_OnVideoClicked");
        // With no ad ready, the player gets the no-ads toast and the mask stays.
        if (AppHintRewardAd.Double.IsLoadedWhenShow()) {
            AppHintRewardAd.Double.ShowAd();
        } else {
            PlatformUtils.showToastNoAds();
        }
    }

    void OnVideoReward(AppEvent<string> evt)
    {
        // This only marks the reward; the mask comes down when the ad closes.
        isRewarded = true;
        UserStrategy.RecordVideoAdWatchTimes();
    }

    void OnVideoLoaded(AppEvent evt)
    {
    }

    void OnVideoClosed(AppEvent evt)
    {
        // Closing an ad without a reward leaves the mask in place, so the card stays locked.
        if (isRewarded)
        {
            if (videoMaskImg != null)
            {
                if (videoMaskImg.gameObject.activeSelf)
                {
                    videoMaskImg.gameObject.SetActive(false);
                }
            }

            isRewarded = false;
        }
    }
}
