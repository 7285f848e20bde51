/*
 * Runs a one-shot prize wheel as a row of highlightable items. Show builds four weighted reward
 * entries in shuffled order, creates one item per entry, pauses the game and calls Spin, which
 * draws a weighted index and hands it to SpinToItem. Update then advances the highlight on real
 * time, slowing down after 15 steps, until it lands on the drawn index. OnSpinStopped marks that
 * item and, half a real second later, GetReward opens a GiftRemindDialog for the prize. A
 * "close_dialog" event closes the dialog, and OnDestroy restores Time.timeScale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SmallSpinRewardDialog : Dialog
{
    [SerializeField] private Button spinButton;

    [SerializeField] private Button spinOK;

    [SerializeField] private Image loadingImage;

    [SerializeField] private Image videoIconImage;

    [SerializeField] private Transform contentTransform;

    [SerializeField] private SmallSpinRewardItem itemPrefab;

    private List<SpinRewardItemValue> itemValues;

    private List<SmallSpinRewardItem> items;

    /// <summary>
    /// Seconds between highlight steps; reset to 0.1 by SpinToItem and raised by Update as the spin
    /// slows.
    /// </summary>
    private float switchDuration = 0.1f;

    private float lastTime;

    //私有的名为selectedItemIndex的字段用于追踪当前被选中的奖励项的索引。
    //这个字段用于高亮显示（hilight）当前被选中的奖励项
    private int selectedItemIndex = -1;
    private int spinTargetIndex;
    private int switchCount;

    private bool isSpinning = false;
    private int spinTimes = 0;
    private bool isRewarded = false;
    private bool isFreeSpinGot = false;

    public override void Show()
    {
        base.Show();

        this.GenerateItemValues();
        this.GenerateItems();

        var tweener = DOTween.Sequence();
        foreach (var item in this.items)
        {
            // A zero-duration DOScale puts each item at zero scale at once; the joined tweens then
            // grow all items together to full size in 0.15 seconds after a 0.1-second delay, on
            // unscaled time.
            item.transform.DOScale(0.0f, 0);
            tweener.Join(item.transform.DOScale(1, 0.15f).SetDelay(0.1f));
        }
        tweener.SetUpdate(true);

        // Update measures time with realtimeSinceStartup because the next line stops scaled time.
        this.lastTime = Time.realtimeSinceStartup;
        Time.timeScale = 0.0f;

        // 一打开就Start Spinning
        this.Spin();

        Reg.EventDispatcher.AddEventListener<AppEvent>("close_dialog", this.OnCloseDialog);
    }

    private void OnDestroy()
    {
        Time.timeScale = 1.0f;
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("close_dialog", this.OnCloseDialog);
    }

    private void Update()
    {
        // While the wheel is idle, lastTime keeps following the clock, so the first step of a spin
        // waits a full switchDuration.
        if (!this.isSpinning)
        {
            this.lastTime = Time.realtimeSinceStartup;
            return;
        }

        float currentTime = Time.realtimeSinceStartup;
        float delta = currentTime - this.lastTime;
        if (delta >= this.switchDuration)
        {
            this.SelectItem(this.selectedItemIndex + 1);
            this.lastTime = Time.realtimeSinceStartup;

            // Once switchCount passes 15, each step lengthens the next wait by 0.025 seconds, so
            // waits are 0.1 through step 16, then 0.125, 0.15 and so on.
            if (this.switchCount > 15)
            {
                this.switchDuration += 0.025f;
            }

            // Stops on the first step after switchCount 22 that lands on the target. Because the
            // highlight starts at -1, the step with switchCount k highlights k mod 4, so with four
            // items target 3 stops at switchCount 23 and target 2 at 26.
            if (this.switchCount > 22 && this.selectedItemIndex == this.spinTargetIndex)
            {
                this.isSpinning = false;
                this.OnSpinStopped();
            }

            this.switchCount += 1;
        }
    }

    private void GenerateItemValues()
    {
        int currLevel = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        // Below display level 40 the weights are 20/40/30/10 for hint, 50, 100 and 200 coins; from
        // 40 on they are 5/45/35/15. Each set sums to 100, and the list is shuffled so wheel
        // positions change between openings.
        if (currLevel < 40)
        {
            this.itemValues = new List<SpinRewardItemValue>()
            {
                new SpinRewardItemValue(){itemType = SpinRewardItemType.Hint, itemValue = 0, chance = 20},
                new SpinRewardItemValue(){itemType = SpinRewardItemType.CoinPack50, itemValue = 50, chance = 40},
                new SpinRewardItemValue(){itemType = SpinRewardItemType.CoinPackSmall, itemValue = 100, chance = 30},
                new SpinRewardItemValue(){itemType = SpinRewardItemType.CoinPackMedium, itemValue = 200, chance = 10},
            };
        }
        else
        {
            this.itemValues = new List<SpinRewardItemValue>()
            {
                new SpinRewardItemValue(){itemType = SpinRewardItemType.Hint, itemValue = 0, chance = 5},
                new SpinRewardItemValue(){itemType = SpinRewardItemType.CoinPack50, itemValue = 50, chance = 45},
                new SpinRewardItemValue(){itemType = SpinRewardItemType.CoinPackSmall, itemValue = 100, chance = 35},
                new SpinRewardItemValue(){itemType = SpinRewardItemType.CoinPackMedium, itemValue = 200, chance = 15},
            };
        }
        this.itemValues.Shuffle();
    }

    private void GenerateItems()
    {
        this.items = new List<SmallSpinRewardItem>();
        for (int index = 0; index < this.itemValues.Count; index++)
        {
            SpinRewardItemValue itemValue = this.itemValues[index];
            SmallSpinRewardItem item = GameObject.Instantiate<SmallSpinRewardItem>(this.itemPrefab, this.contentTransform);
            // Places items 235 units apart starting at -350; four items sit at -350, -115, 120 and
            // 355.
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(-350 + index * 235, 0);
            item.SetItemValue(itemValue);
            this.items.Add(item);
        }
    }

    //它接收一个整数index作为参数，
    //这个索引index指向当前应该被高亮显示的奖励项。
    //在这个方法中，首先计算selectedItemIndex，
    //然后遍历所有的奖励项，将当前被选中的奖励项（通过比较索引）设置为高亮显示。
    //这个方法在Update方法中被调用，用于在旋转过程中更新高亮显示的奖励项。
    private void SelectItem(int index)
    {
        // The modulo wraps the ever-growing index passed from Update back to the first item.
        this.selectedItemIndex = index % this.items.Count;
        for (int i = 0; i < this.items.Count; i++)
        {
            this.items[i].SetHighlightShowing(i == this.selectedItemIndex);
        }
    }

    private void SpinToItem(int index)
    {
        this.switchCount = 0;
        this.switchDuration = 0.1f;
        this.spinTargetIndex = index;
        this.isSpinning = true;
    }

    private void OnSpinStopped()
    {
        this.items[this.selectedItemIndex].SetSelected();
        // Scheduled on real time because the game is still paused.
        Timer.ScheduleRealtime(0.5f, this.GetReward, this);
    }

    private int GetCoinIndex()
    {
        for (int i = 0; i < this.itemValues.Count; i++)
        {
            SpinRewardItemValue itemValue = this.itemValues[i];
            if (itemValue.itemType == SpinRewardItemType.CoinPackSmall)
            {
                return i;
            }
        }
        return 0;
    }

    private void Spin()
    {
        this.spinButton.gameObject.SetActive(false);

        int selectItemIndex = 0;
        float totalChance = 0;
        foreach (var itemValue in this.itemValues)
        {
            totalChance += itemValue.chance;
        }

        // Walks the weights, subtracting each one, until the draw falls inside a slot. For
        // example, weights 20, 40, 30, 10 and a draw of 65 leave 45 and then 5, which is below 30,
        // so index 2 wins. If no slot matches, index 0 is kept.
        float chance = Random.Range(0.0f, totalChance);

        for (int i = 0; i < this.itemValues.Count; i++)
        {
            SpinRewardItemValue itemValue = this.itemValues[i];
            if (chance < itemValue.chance)
            {
                selectItemIndex = i;
                break;
            }
            chance -= itemValue.chance;
        }

        spinTimes++;
        this.SpinToItem(selectItemIndex);
    }

    public void OnSpinClicked()
    {
    }

    private void GetReward()
    {
        SpinRewardItemValue itemValue = this.itemValues[this.selectedItemIndex];
        // Zeroes the won entry's weight and writes it back to the list, so a later weighted draw
        // skips it.
        itemValue.chance = 0;
        this.itemValues[this.selectedItemIndex] = itemValue;
        switch (itemValue.itemType)
        {
            case SpinRewardItemType.CoinPack50:
                DialogUtil.ShowDialogWithContext<GiftRemindDialogContext>("GiftRemindDialog", new GiftRemindDialogContext(GiftType.Coin_50, itemValue.itemValue, true));
                break;
            case SpinRewardItemType.CoinPackSmall:
                DialogUtil.ShowDialogWithContext<GiftRemindDialogContext>("GiftRemindDialog", new GiftRemindDialogContext(GiftType.Coin_100, itemValue.itemValue, true));
                break;
            case SpinRewardItemType.CoinPackMedium:
                DialogUtil.ShowDialogWithContext<GiftRemindDialogContext>("GiftRemindDialog", new GiftRemindDialogContext(GiftType.Coin_200, itemValue.itemValue, true));
                break;
            case SpinRewardItemType.Hint:
                // A hint prize also records a float-hint show before opening the dialog with
                // amount 0.
                UserBehaviour.Instance.RecordFloatHintShow(true);
                DialogUtil.ShowDialogWithContext<GiftRemindDialogContext>("GiftRemindDialog", new GiftRemindDialogContext(GiftType.Hint, 0, true));
                break;
        }
    }

    private void OnCloseDialog(AppEvent evt)
    {
        Close();
    }
}
