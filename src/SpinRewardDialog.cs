/*
 * Runs a nine-slot reward roulette that pauses the game, lands on a chosen prize and grants it.
 * Show builds eight weighted prize entries, shuffles them around a fixed empty center slot,
 * creates one item view per entry and starts the first spin at once. Spin decides the target slot
 * up front, either forced by the context or user strategy or drawn by weight. Update then steps
 * the highlight around the ring in real time, slowing down until it stops on that target.
 * GetReward pays out the prize, and AfterGetReward either offers one more spin behind a rewarded
 * video, shows an OK button or closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SpinRewardDialog : Dialog<SpinRewardDialogContext> {
    [SerializeField]
    protected RectTransform dialogContainer;

    [SerializeField]
    private Button spinButton;
    [SerializeField]
    private Button spinOK;
    [SerializeField]
    private Image loadingImage;
    [SerializeField]
    private Image videoIconImage;


    [SerializeField]
    private Transform contentTransform;
    [SerializeField]
    private SpinRewardItem itemPrefab;

    /// <summary>
    /// Starting interval in seconds between highlight steps; SpinToItem resets switchDuration to it
    /// for each spin.
    /// </summary>
    static float DURATION = 0.08f;

    private List<SpinRewardItemValue> itemValues;
    private List<SpinRewardItem> items;
    /// <summary>
    /// Real-time stamp of the last highlight step; Update keeps it current while idle, so a new
    /// spin does not take an immediate step.
    /// </summary>
    private float lastTime;
    /// <summary>
    /// Grid slot (0 to 8) of the highlighted item, while selectedSortItemIndex is its position (0
    /// to 7) in indexSortList. Both start at -1, so the first step selects ring position 0.
    /// </summary>
    private int selectedItemIndex = -1;
    private int selectedSortItemIndex = -1;
    private int spinTargetIndex;
    private float switchDuration = DURATION;
    /// <summary>
    /// Highlight steps taken in the current spin; it drives the slow-down and the earliest possible
    /// stop.
    /// </summary>
    private int switchCount;


    private bool isSpinning;
    /// <summary>
    /// Spins done in this dialog; the first-spin overrides in Spin and the two-spin limit in
    /// GetReward read it.
    /// </summary>
    private int spinTimes;
    private bool isRewarded;
    private bool isFreeSpinGot;

    /// <summary>
    /// Ring order of the eight non-center slots; with items laid out row by row in a 3x3 grid it
    /// runs around the border and skips CenterIndex.
    /// </summary>
    private List<int> indexSortList = new List<int>() {0,1,2,5,8,7,6,3};

    /// <summary>
    /// Slot that always holds the Empty entry and is never highlighted.
    /// </summary>
    static int CenterIndex = 4;

    public override void Show() {
        base.Show();

        GenerateItemValues();
        GenerateItems();

        if (dialogContext.PopupWithAnimation) {
            // The container starts at scale (0,0,1) and pops to full size; SetUpdate(true) runs
            // the tween on unscaled time, since the game is paused a few lines later.
            dialogContainer.localScale = Vector3.forward;
            DG.Tweening.Sequence popupAnim = DOTween.Sequence();
            popupAnim.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
            popupAnim.SetUpdate(true);
        }

        this.lastTime = Time.realtimeSinceStartup;
        // Time stays frozen for the dialog's lifetime; everything here times itself with
        // realtimeSinceStartup or unscaled tweens, and OnDestroy sets the scale back to 1.
        Time.timeScale = 0;

        // The first spin needs no video.
        Spin();

        // Video events are wired only when a second spin is possible, and only for view 7 or 19;
        // OnDestroy removes exactly the same set.
        if(!dialogContext.DisableSpinAgain) {
            if (dialogContext.ViewId== 7) {
                Reg.EventDispatcher.AddEventListener<AppEvent>("doubleVideoLoaded", OnVideoLoaded);
                Reg.EventDispatcher.AddEventListener<AppEvent<string>>("doubleVideoRewarded", OnVideoReward);
                Reg.EventDispatcher.AddEventListener<AppEvent>("doubleVideoClosed", OnVideoClosed);
            } else if(dialogContext.ViewId == 19) {
                Reg.EventDispatcher.AddEventListener<AppEvent<string>>("challengeContinue2VideoRewarded", OnVideoReward);
                Reg.EventDispatcher.AddEventListener<AppEvent>("challengeContinue2VideoLoaded", OnVideoLoaded);
                Reg.EventDispatcher.AddEventListener<AppEvent>("challengeContinue2VideoClosed", OnVideoClosed);
            }
        }        
    }

    private void OnDestroy() {
        Time.timeScale = 1;
        // The null check covers destruction before a context was set; the removals mirror the
        // subscriptions in Show.
        if (dialogContext != null && !dialogContext.DisableSpinAgain) {
            if (dialogContext.ViewId == 7) {
                Reg.EventDispatcher.RemoveEventListener<AppEvent>("doubleVideoLoaded", OnVideoLoaded);
                Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("doubleVideoRewarded", OnVideoReward);
                Reg.EventDispatcher.RemoveEventListener<AppEvent>("doubleVideoClosed", OnVideoClosed);
            } else if(dialogContext.ViewId == 19) {
                Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("challengeContinue2VideoRewarded", OnVideoReward);
                Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinue2VideoLoaded", OnVideoLoaded);
                Reg.EventDispatcher.RemoveEventListener<AppEvent>("challengeContinue2VideoClosed", OnVideoClosed);
            }
        }
    }

    /// <summary>
    /// Advances the highlight one ring step each time switchDuration of real time has passed. The
    /// first 26 steps come 0.08 s apart, and from then on each interval is 0.025 s longer than the
    /// last (0.105, 0.13, ...). The spin may stop only once switchCount exceeds 34, that is on the
    /// 36th step or later, and then on the first step that lands on spinTargetIndex, so at least
    /// four full laps of eight always run.
    /// </summary>
    private void Update() {
        if (!isSpinning) {
            lastTime = Time.realtimeSinceStartup;
            return;
        }

        // Real time is used because timeScale is 0 while the dialog is open.
        float currTime = Time.realtimeSinceStartup;
        float deltaTime = currTime - lastTime;
        if (deltaTime >= switchDuration) {
            this.SelectItem(selectedSortItemIndex + 1);
            this.lastTime = currTime;
            if (switchCount > 24) {
                switchDuration = switchDuration + 0.025f;
            }
            if (switchCount > 34 && selectedItemIndex == spinTargetIndex) {
                isSpinning = false;
                OnSpinStopped();
            }

            ++switchCount;
        }
    }
    
    /// <summary>
    /// Chances are relative weights, not percentages; in the first list the fixed weights add up to
    /// 90 plus the DoubleCoins weight. The result is nine entries that map one-to-one onto the nine
    /// item views.
    /// </summary>
    private void GenerateItemValues() {
        if(PlatformUtils.IsHideStickmanStage()) {
            itemValues = new List<SpinRewardItemValue>() {
                new SpinRewardItemValue() { itemType = SpinRewardItemType.CoinPackSmall, itemValue = 100, chance = 20},
      			new SpinRewardItemValue() { itemType = SpinRewardItemType.CoinPackMedium, itemValue = 200, chance = 20},
               new SpinRewardItemValue() { itemType = SpinRewardItemType.CoinPack300, itemValue = 300, chance = 10},
               new SpinRewardItemValue() { itemType = SpinRewardItemType.CoinPack500, itemValue = 500, chance = 5},
               new SpinRewardItemValue() { itemType = SpinRewardItemType.CoinPack50, itemValue = 50, chance = 10},
               new SpinRewardItemValue() { itemType = SpinRewardItemType.CoinPack150, itemValue = 150, chance = 15},
               new SpinRewardItemValue() { itemType = SpinRewardItemType.CoinPack250, itemValue = 250, chance = 10},
                new SpinRewardItemValue() { itemType = SpinRewardItemType.DoubleCoins, chance = GetDoubleCoinsChance()},
            };
        }
        else {
            // Stickman has weight 0, so it is reached only through the forced first-spin case in
            // Spin.
            itemValues = new List<SpinRewardItemValue>() {
        	    new SpinRewardItemValue() { itemType = SpinRewardItemType.CoinPackSmall, itemValue = 100, chance = 10},
               new SpinRewardItemValue() { itemType = SpinRewardItemType.CoinPackMedium, itemValue = 200, chance = 30},
               new  SpinRewardItemValue() { itemType = SpinRewardItemType.CoinPack300, itemValue = 300, chance = 10},
               new SpinRewardItemValue() { itemType = SpinRewardItemType.CoinPack500, itemValue = 500, chance = 5},
               new SpinRewardItemValue() { itemType = SpinRewardItemType.Booster1, itemValue = 1, chance = GetBoostChance(SpinRewardItemType.Booster1)},
               new SpinRewardItemValue() { itemType = SpinRewardItemType.Booster2, itemValue = 2, chance = GetBoostChance(SpinRewardItemType.Booster2)},
                new SpinRewardItemValue() { itemType = SpinRewardItemType.DoubleCoins, chance =  GetDoubleCoinsChance()},
                new SpinRewardItemValue() { itemType = SpinRewardItemType.Stickman, chance = 0},
            };
        }
        // The shuffle runs before the insert, so the Empty entry never leaves the center.
        itemValues.Shuffle();
        var empty = new SpinRewardItemValue() { itemType = SpinRewardItemType.Empty, itemValue = 0, chance = 0};
        itemValues.Insert(CenterIndex, empty);
    }

    /// <summary>
    /// Weight 0 once double coins is already enabled, otherwise 10.
    /// </summary>
    private float GetDoubleCoinsChance() {
        return UserStrategy.IsDoubleCoinsFuncEnable() ? 0 : 10;
    }

    /// <summary>
    /// Weight 0 when reward boosts are disabled; otherwise Booster1 weighs 20 and Booster2 weighs
    /// 10.
    /// </summary>
    private float GetBoostChance(SpinRewardItemType type) {
        return UserStrategy.IsDisableRewardBoost() ? 0 : ((type == SpinRewardItemType.Booster2) ? 10: 20);
    }
    

    /// <summary>
    /// Zeroes the weight of CoinPackSmall before a video-paid spin; the element is written back so
    /// the change holds even if SpinRewardItemValue is a value type.
    /// </summary>
    private void RemoveSmallCoinsChance() {
        for (int i = 0; i < itemValues.Count; i++) {
            SpinRewardItemValue itemValue = itemValues[i];
            if (itemValue.itemType == SpinRewardItemType.CoinPackSmall) {
                itemValue.chance = 0;
                itemValues[i] = itemValue;
            }
        }
    }
    
    /// <summary>
    /// One view per entry, created in the same order, so items[i] always shows itemValues[i].
    /// </summary>
    private void GenerateItems() {
        items = new List<SpinRewardItem>();
        for (int i = 0; i < itemValues.Count; i++) {
            SpinRewardItemValue itemValue = itemValues[i];
            var item = Instantiate(itemPrefab, contentTransform);
            item.SetItemValue(itemValue);
            items.Add(item);
        }
    }

    /// <summary>
    /// Wraps the ring position with modulo 8, e.g. position 8 becomes 0 (slot 0) and position 3
    /// maps to slot 5, then lights only that slot and plays a tick.
    /// </summary>
    private void SelectItem( int index){
        selectedSortItemIndex = index % indexSortList.Count;
        selectedItemIndex = indexSortList[selectedSortItemIndex];
        for(var i = 0; i < items.Count; i++){
            // The center item's highlight state is never touched.
            if (i == CenterIndex) {
                continue;
            }
            items[i].SetHighlightShowing(i == selectedItemIndex);
        }
        SoundHelper.Spin();
    }

    /// <summary>
    /// Only arms the spin, and Update does the stepping. The previous highlight is kept, so a new
    /// spin continues from where the last one stopped.
    /// </summary>
    private void SpinToItem(int index ){
        this.switchCount = 0;
        this.spinTargetIndex = index;
        this.switchDuration = SpinRewardDialog.DURATION;
        this.isSpinning = true;
    }

    private void OnSpinStopped() {
        items[selectedItemIndex].SetSelected();
        // GetReward is scheduled on real time, half a second after the stop, because the game
        // clock is paused.
        Timer.ScheduleRealtime(0.5f, GetReward, this);
        SoundHelper.SpinFinish();
    }

    /// <summary>
    /// Returns the first slot holding the given type, or 0 when the type is absent (for example
    /// Stickman in the first prize list), which makes slot 0 the fallback target.
    /// </summary>
    private int GetItemTypeIndex(SpinRewardItemType type) {
        for (int i = 0; i < itemValues.Count; i++) {
            if (itemValues[i].itemType == type) {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Picks the target slot before any animation runs. A guide spin always lands on
    /// CoinPackMedium; on the first spin only, user strategy can force Booster2, DoubleCoins or
    /// Stickman, checked in that order.
    /// </summary>
    private void Spin() {
        spinButton.gameObject.SetActive(false);
        
        int index = 0;
        if (dialogContext.IsGuideSpin) {
            index = GetItemTypeIndex(SpinRewardItemType.CoinPackMedium);
        } else if (spinTimes == 0 &&UserStrategy.IsLuckyRewardBoost()) {
            index = GetItemTypeIndex(SpinRewardItemType.Booster2);
        } else if (spinTimes == 0 &&UserStrategy.IsLuckyRewardDoubleCoins()) {
            index = GetItemTypeIndex(SpinRewardItemType.DoubleCoins);
        } else if (spinTimes == 0 &&UserStrategy.IsLuckyRewardStickman()) {
            index = GetItemTypeIndex(SpinRewardItemType.Stickman);
        } else{
            // Weighted draw: weights 10, 30, 10 give a total of 50, and a draw of 35 fails the
            // first entry (35 ≥ 10, leaving 25) and hits the second (25 < 30). Entries with weight
            // 0, including prizes already won, can never be hit.
            var totalChance = 0f;
            foreach (SpinRewardItemValue itemValue in itemValues) {
                totalChance += itemValue.chance;
            }
            float randomValue = Random.Range(0, totalChance);
            for (int i = 0; i < itemValues.Count; i++) {
                SpinRewardItemValue itemValue = itemValues[i];
                // Empty is skipped; if no entry is hit, such as when every weight is 0, index
                // stays 0.
                if (itemValue.itemType == SpinRewardItemType.Empty) {
                    continue;
                }
                if (randomValue < itemValue.chance) {
                    index = i;
                    break;
                } else {
                    randomValue -= itemValue.chance;
                }
            }
        }
        // Counted before the animation, so GetReward already sees this spin in spinTimes.
        spinTimes += 1;
        this.SpinToItem(index);
    }

    /// <summary>
    /// Plays rewarded video ad "18" and registers a callback that drops the small coin pack from
    /// the draw, starts another spin and resets the previously won item.
    /// </summary>
    public void OnSpinClicked() {
        Debug.Log("+++SpinRewardDialog_OnSpinClicked ");
        Evledex4Unity.Instance.ShowVideoAd("18");
        AdVedioCallBack.Instance.SetCallback(() => {
            RemoveSmallCoinsChance();
            this.Spin();
            // selectedItemIndex still names the previous result here, because SpinToItem only sets
            // the target and the highlight moves later in Update.
            items[selectedItemIndex].Reset();
            return;
        });
        
    }

    /// <summary>
    /// Zeroes the won entry's weight so a second spin cannot land on it again.
    /// </summary>
    private void GetReward() {
        SpinRewardItemValue selectedItemValue = itemValues[selectedItemIndex];
        selectedItemValue.chance = 0;
        itemValues[selectedItemIndex] = selectedItemValue;
        var isDelayClose = false;
        // At most two spins: this is true only after the first spin, and only when the context
        // allows spinning again.
        var canSpinAgain = !dialogContext.DisableSpinAgain && spinTimes < 2;
        DOTween.Sequence().AppendInterval(1);
        switch (selectedItemValue.itemType) {
            case SpinRewardItemType.CoinPack50:
            case SpinRewardItemType.CoinPack150:
            case SpinRewardItemType.CoinPack250:
            case SpinRewardItemType.CoinPackSmall:
            case SpinRewardItemType.CoinPackMedium:
            case SpinRewardItemType.CoinPack300:
            case SpinRewardItemType.CoinPack500:
                // Coin packs keep the dialog open with an OK button once no spin remains; the
                // other prizes pass isDelayClose as false and close the dialog in that case.
                if (!canSpinAgain) {
                    isDelayClose = true;
                }
                // Coins fly from the won item's position.
                AddCoinsAnimation.AddCoins(selectedItemValue.itemValue, items[selectedItemIndex].transform.position, true);
                AfterGetReward(canSpinAgain, isDelayClose);
                Debug.Log("+++ SpinRewardDialog_GetReward");
                break;
            case SpinRewardItemType.DoubleCoins:
                RewardDoubleCoins(canSpinAgain, isDelayClose);
                break;

            case SpinRewardItemType.Booster1:
            case SpinRewardItemType.Booster2:
                // The boost guide follows the same strategy flag that forces Booster2 on the first
                // spin.
                var isShowGuide = UserStrategy.IsLuckyRewardBoost();
                RewardBoost(selectedItemValue, isShowGuide, canSpinAgain, isDelayClose);
      
                break;


            case SpinRewardItemType.Stickman:
                RewardStickman(canSpinAgain, isDelayClose);
                break; 
        }
    }

    /// <summary>
    /// Picks one of three endings: offer another spin, show the OK button, or close at once.
    /// </summary>
    private void AfterGetReward(bool canSpinAgain, bool isDelayClose) {
        if (canSpinAgain) {
            Debug.Log("+++SpinRewardDialog_AfterGetReward");
            spinButton.gameObject.SetActive(true);
            // Calls IsLoadedWhenShow on the Double placement for view 7 and on ChallengeContinue2
            // for any other view.
            if(dialogContext.ViewId== 7) {
                AppHintRewardAd.Double.IsLoadedWhenShow();
            } else {
                AppHintRewardAd.ChallengeContinue2.IsLoadedWhenShow();
            }            
            // The button is enabled with the video icon straight away; OnVideoLoaded sets the same
            // state when a load event arrives.
            spinButton.interactable = true;
            loadingImage.gameObject.SetActive(false);
            videoIconImage.gameObject.SetActive(true);
        }
        else if (isDelayClose) {
            spinOK.gameObject.SetActive(true);
        }
        else {
            Close();
        }
    }

    //show upgrade dialog
    private void RewardBoost(SpinRewardItemValue selectedItemValue, bool isShowGuide, bool canSpinAgain, bool isDelayClose) {
        // Adds itemValue free boosts (1 or 2) and saves the guide flag before the reward dialog
        // opens.
        CPlayerPrefs.AddFreeBoostTimes(selectedItemValue.itemValue);
        if (isShowGuide) {
            CPlayerPrefs.SetBool("is_show_boost_reward_guide", true);
            CPlayerPrefs.Save();
        }

        // The reward dialog shows the item's icon at double scale with "Boost X1" or "Boost X2",
        // and its button reads "USE NOW" with the guide and "CLAIM" otherwise.
        DialogUtil.ShowDialogWithContext<StageItemUpgradedDialogContext>("StageItemUpgradedDialog", new StageItemUpgradedDialogContext(null, items[selectedItemIndex].GetIconSprite(), "REWARD", string.Format("Boost X{0}", selectedItemValue.itemType == SpinRewardItemType.Booster2 ? 2: 1), isShowGuide? "USE NOW": "CLAIM", delegate () {
            // With the guide, the player is sent home and the level counter advances.
            if (isShowGuide) {
                Reg.isShowBoostGuide = true;
                SceneNavigator.GoHome();
                // The captured flags are forced false, so AfterGetReward closes this dialog
                // instead of offering another spin.
                canSpinAgain = false;
                isDelayClose = false;
                GameRecord.CurrentLevel += 1;
            }            
            this.AfterGetReward(canSpinAgain, isDelayClose);
                        
            Debug.Log("+++ SpinRewardDialog_RewardBoost");
            return;
        }, 2));
    }

    //show upgrade dialog
    private void RewardStickman(bool canSpinAgain, bool isDelayClose) {
        // If no rare stickman is available, the prize pays nothing and the flow goes straight to
        // AfterGetReward.
        var rareStickmanItem = StickUpgradeManager.Instance.GetRareStickmanItem(false);
        if (rareStickmanItem == null) {
            this.AfterGetReward(canSpinAgain, isDelayClose);
            return;
        }
        Sprite stickman = StickUpgradeManager.Instance.GetStickmanSprite(rareStickmanItem);
        // Unlocked before the dialog shows, so the unlock stands whether or not its button is
        // pressed.
        StickUpgradeManager.Instance.UnlockStickman(rareStickmanItem.id);

        DialogUtil.ShowDialogWithContext<StageItemUpgradedDialogContext>("StageItemUpgradedDialog", new StageItemUpgradedDialogContext(null, stickman, "REWARD", "RARE", "UPGRADE", delegate () {
            // On the button the player is sent home, with flags set for the stickman showcase, and
            // the level counter advances; unlike the boost guide, canSpinAgain keeps its value.
            SceneNavigator.GoHome();
            Reg.isShowStickmanShowcaseDialog = true;
            Reg.rareStickmanItem = rareStickmanItem;
            GameRecord.CurrentLevel += 1;

            this.AfterGetReward(canSpinAgain, isDelayClose);
                        
            Debug.Log("+++ SpinRewardDialog_RewardStickman");
            return;
        }, 1.5f));
    }

    private void RewardDoubleCoins(bool canSpinAgain, bool isDelayClose) {
        // This also makes GetDoubleCoinsChance return 0 when the prize list is next built.
        UserStrategy.SetDoubleCoinsFuncEnable(true);
        // The gift dialog is told whether this was the second spin (spinTimes ≥ 2); AfterGetReward
        // runs right away instead of waiting for that dialog.
        DialogUtil.ShowDialogWithContext<GiftRemindDialogContext>("GiftRemindDialog", new GiftRemindDialogContext(GiftType.DoubleCoins, spinTimes >= 2, null));

        this.AfterGetReward(canSpinAgain, isDelayClose);

        Debug.Log("+++ SpinRewardDialog_RewardDoubleCoins");
    }
    
    private void OnVideoLoaded(AppEvent evt) {
        // Acts only while the spin-again button is visible.
        if (spinButton.gameObject.activeSelf) {
            spinButton.interactable = true;
            loadingImage.gameObject.SetActive(false);
            videoIconImage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only records that the reward was granted; the spin waits for the close event.
    /// </summary>
    private void OnVideoReward(AppEvent<string> evt) {
        isRewarded = true;
        UserStrategy.RecordVideoAdWatchTimes();
    }

    private void OnVideoClosed(AppEvent evt) {
        // A spin starts only when the video closed after a reward; the flag is cleared first, so
        // one reward yields one spin.
        if (isRewarded) {
            isRewarded = false;
            Spin();
            if(dialogContext.ViewId == 19) {
                PlatformUtils.ReportRealTimeEvent(dialogContext.LogTag,"spin_again_reward", string.Empty);
            }
        }
    }
}
