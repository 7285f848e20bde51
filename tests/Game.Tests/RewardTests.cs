/*
 * Drives the reward dialogs through the game host and checks what each one pays and when: lucky
 * and small spins, gift reminders, scratch cards, free and daily coins, the float pig, the random
 * gift icon and the pause ad. Most tests start from BootLevel, which loads a level scene and
 * empties the coin total. Each payment can then be read as a difference from a saved start value.
 * Random.InitState seeds Unity's random source before a spin or card, so the same slot is drawn on
 * every run, and the chance tests' counts rest on those fixed seeds. Dispose puts back the statics
 * the tests change.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;
using static GameHost;

public class RewardTests : System.IDisposable
{
    /// <summary>
    /// Read when xUnit makes the instance for a test, so Dispose can reselect this ball after a
    /// gift switches to another.
    /// </summary>
    private readonly BallType ball = BallManager.Instance.CurrentBallType;

    // What these tests leave in the game's statics: the small spin's float hint, a gifted ball and the
    // shop refresh it asks for, a paused game.
    public void Dispose()
    {
        AdVedioCallBack.watchAds = false;
        UserBehaviour.Instance.RecordFloatHintShow(false);
        BallManager.Instance.SelectBall(ball, false);
        Time.timeScale = 1;
    }

    // A level scene (it holds the StickUpgradeManager the prizes read); order 12 is display level 7.
    // The coins start at 0 (the total carries over from other tests).
    private static void BootLevel(int level = 12, int maxPassed = 12)
    {
        GameHost.Boot("Level" + level);
        Host.RunFrames(2);
        // Setting the levels after the boot is what the prizes read. For example, BootLevel(17,
        // 16) is order 17, display level 12, with only 16 passed, so it is that level's first
        // pass.
        GameRecord.CurrentLevel = level;
        GameRecord.MaxPassedLevel = maxPassed;
        // Costing the whole volume brings the total to exactly 0.
        GameRecord.CostCoins(GameRecord.CoinsVolume);
    }

    // The home page of a returning player, as HomeTests has it.
    private static void BootHome()
    {
        GameHost.BootReturningHome();
        // The coins are emptied before the home page runs its frames, so later totals start from
        // 0.
        GameRecord.CostCoins(GameRecord.CoinsVolume);
        Host.RunFrames(10);
    }

    // The lucky-spin slot the wheel stopped on (its pointers show), by what it shows.
    private static string WonSlot()
    {
        // Single throws unless exactly one slot shows its topPointer, so this also checks that the
        // wheel stopped on a single slot.
        var slot = GameObject.Find("SpinRewardDialog").GetComponentsInChildren<SpinRewardItem>()
            .Single(s => s.transform.Find("topPointer").gameObject.activeSelf).transform;
        // Slots are told apart by which child is active. itemText gives a coin label such as +200,
        // numImage a count such as X2 (read as "boost X2"), and itemImage3 double coins. Any other
        // slot counts as the stickman.
        if (slot.Find("itemText").gameObject.activeSelf)
        {
            return slot.Find("itemText").GetComponent<Text>().text;
        }
        if (slot.Find("numImage").gameObject.activeSelf)
        {
            return "boost " + slot.Find("numImage/boostNumText").GetComponent<Text>().text;
        }
        return slot.Find("itemImage3").gameObject.activeSelf ? "double coins" : "stickman";
    }

    private static void ShowSpin(SpinRewardDialogContext context)
    {
        DialogUtil.ShowDialogWithContext("SpinRewardDialog", context);
        // 700 frames let the wheel spin, stop and pay before the slot is read.
        Host.RunFrames(700);
    }

    [Fact]
    public void TheLuckySpinGrantsTheSlotItStopsOnAndSpinsAgainAfterTheVideo()
    {
        BootLevel();
        // Seed 7 makes the first spin stop on double coins. That turns double coins on, shows 200%
        // in the reminder and pauses the game at time scale 0.
        Random.InitState(7);
        float coins = GameRecord.CoinsVolume;
        ShowSpin(new SpinRewardDialogContext(7, "winpage_reward", false, false, false, null));
        Assert.Equal("double coins", WonSlot());
        Assert.True(UserStrategy.IsDoubleCoinsFuncEnable());
        Assert.Equal("200%", Text("GiftRemindDialog/dialogContainer/messageText"));
        Assert.Equal(0f, Time.timeScale);

        // The second spin is offered behind a video. Clicking it pays nothing until the wheel
        // stops; then +200 is added and the spin button gives way to spinOK.
        Assert.True(Shown("spinButton/videoIconImage"));
        Assert.Null(Host.Send("SpinRewardDialog", "OnSpinClicked", null));
        Assert.Equal(coins, GameRecord.CoinsVolume);
        Host.RunFrames(700);
        Assert.Equal("+200", WonSlot());
        Assert.Equal(coins + 200, GameRecord.CoinsVolume);
        Assert.False(Shown("spinButton"));
        Assert.True(Shown("SpinRewardDialog/dialogContainer/spinOK"));
    }

    // With double coins running (which also leaves boosts out) only the coin slots have chances:
    // 100: 10, 200: 30, 300: 10, 500: 5. The video spin leaves out the slot won and the 100 coins.
    [Fact]
    public void TheLuckySpinPicksBySlotChancesAndTheVideoSpinLeavesOutTheSlotWonAndTheSmallCoins()
    {
        BootLevel();
        // With double coins on, every first prize is one of 100, 200, 300 or 500, and the video
        // spin one of 200, 300 or 500, never the same as the first.
        UserStrategy.SetDoubleCoinsFuncEnable(true);
        Random.InitState(1);
        var firsts = new List<float>();
        // 40 rounds under seed 1 with chances 10:30:10:5 out of 55. About 22 are expected to land
        // on 200, 7 each on 100 and 300, and 4 on 500. That is why 200 must lead and 300 must beat
        // 500.
        for (int i = 0; i < 40; i++)
        {
            float coins = GameRecord.CoinsVolume;
            ShowSpin(new SpinRewardDialogContext(7, "winpage_reward", false, false, false, null));
            float first = GameRecord.CoinsVolume - coins;
            Host.Send("SpinRewardDialog", "OnSpinClicked", null);
            Host.RunFrames(700);
            // The coins were read before the first spin, so the second prize is whatever was added
            // beyond the first.
            float second = GameRecord.CoinsVolume - coins - first;
            Assert.Contains(first, new[] { 100f, 200f, 300f, 500f });
            Assert.Contains(second, new[] { 200f, 300f, 500f });
            Assert.NotEqual(first, second);
            firsts.Add(first);
            // The dialog is closed and a frame run between rounds, so each ShowSpin opens a fresh
            // one.
            Host.Send("SpinRewardDialog", "Close", null);
            Host.RunFrames(1);
        }
        // None of the 80 spins granted a boost.
        Assert.Equal(0, CPlayerPrefs.GetFreeBoostTimes());
        var counts = firsts.GroupBy(x => x).ToDictionary(g => g.Key, g => g.Count());
        // All four coin values must come up at least once in the 40 first spins.
        Assert.Equal(4, counts.Count);
        Assert.True(counts[200] > counts[100] && counts[200] > counts[300] && counts[300] > counts[500], string.Join(",", counts));
    }

    // The guided free spin lands on the 200 coins; the first pass of display level 12 lands on two boosts.
    [Fact]
    public void TheGuidedSpinAndTheBoostLevelsFirstPassHaveFixedPrizes()
    {
        BootLevel();
        float coins = GameRecord.CoinsVolume;
        // The (true, true) context is the guided free spin, which lands on +200 with no seed set.
        ShowSpin(new SpinRewardDialogContext(true, true));
        Assert.Equal("+200", WonSlot());
        Assert.Equal(coins + 200, GameRecord.CoinsVolume);

        // Order 17 with 16 passed is the first pass of display level 12, whose prize is fixed at
        // two boosts shown in StageItemUpgradedDialog.
        BootLevel(17, 16);
        ShowSpin(new SpinRewardDialogContext(7, "winpage_reward", false, false, false, null));
        Assert.Equal("boost X2", WonSlot());
        Assert.Equal(2, CPlayerPrefs.GetFreeBoostTimes());
        Assert.Equal("Boost X2", Text("StageItemUpgradedDialog/descText"));
        Assert.Equal("USE NOW", Text("StageItemUpgradedDialog/buttonText"));
        // USE NOW goes to HomeNew, moves CurrentLevel on to 18 and shows the stage guide.
        Assert.Null(Host.Send("StageItemUpgradedDialog", "OnButtonClicked", null));
        Host.RunFrames(60);
        Assert.Equal("HomeNew", Host.ActiveSceneName);
        Assert.Equal(18, GameRecord.CurrentLevel);
        Assert.True(Shown("StageGuideDialog"));
    }

    // The small spin's slot goes to GiftRemindDialog: coins are claimed on close, a hint is used at once.
    [Fact]
    public void TheSmallSpinHandsItsSlotToTheGiftReminder()
    {
        BootLevel();
        // Seed 1 draws coins. Their amount shows in messageText but is added only when the
        // reminder is closed, and the close also removes the small spin and sets the time scale
        // back to 1.
        Random.InitState(1);
        float coins = GameRecord.CoinsVolume;
        DialogUtil.ShowDialog("SmallSpinRewardDialog");
        Host.RunFrames(600);
        Assert.Equal("You've got Free coins", Text("GiftRemindDialog/dialogContainer/remindText"));
        int prize = int.Parse(Text("GiftRemindDialog/dialogContainer/messageText"));
        Assert.Equal(coins, GameRecord.CoinsVolume);
        Assert.Null(Host.Send("GiftRemindDialog", "OnCloseClicked", null));
        Host.RunFrames(2);
        Assert.Equal(coins + prize, GameRecord.CoinsVolume);
        Assert.False(Shown("SmallSpinRewardDialog"));
        Assert.Equal(1f, Time.timeScale);

        // Seed 3 draws a hint. No Line is shown before its button is clicked and one is shown
        // right after, while the small spin closes.
        Random.InitState(3);
        DialogUtil.ShowDialog("SmallSpinRewardDialog");
        Host.RunFrames(600);
        Assert.Equal("You've got free hint", Text("GiftRemindDialog/dialogContainer/remindText"));
        Assert.False(Shown("Line"));
        Assert.Null(Host.Click("GiftRemindDialog/dialogContainer/watchVideoBtn"));
        Host.RunFrames(2);
        Assert.False(Shown("SmallSpinRewardDialog"));
        Assert.True(Shown("Line"));
    }

    // Every coin gift pays the amount it shows, claimed or closed.
    [Fact]
    public void EveryCoinGiftPaysTheAmountItShows()
    {
        BootLevel();
        float coins = GameRecord.CoinsVolume;
        // Each gift type pairs with the amount at the same index. Even indexes claim with the
        // positive button and odd ones close, so 150 and 300 are claimed while 250 and 500 are
        // closed.
        var gifts = new[] { GiftType.Coin_150, GiftType.Coin_250, GiftType.Coin_300, GiftType.Coin_500 };
        var amounts = new[] { 150, 250, 300, 500 };
        for (int i = 0; i < gifts.Length; i++)
        {
            DialogUtil.ShowDialogWithContext("GiftRemindDialog", new GiftRemindDialogContext(gifts[i], amounts[i], false));
            Host.RunFrames(1);
            Assert.Equal("+" + amounts[i], Text("GiftRemindDialog/dialogContainer/messageText"));
            Assert.Null(Host.Send("GiftRemindDialog", i % 2 == 0 ? "OnPositiveButtonClick" : "OnCloseClicked", null));
            Host.RunFrames(2);
            coins += amounts[i];
            Assert.Equal(coins, GameRecord.CoinsVolume);
        }
    }

    // Hints are 20 in 100 below display level 40 and 5 in 100 from it; 50 coins are the likeliest.
    [Fact]
    public void TheSmallSpinsChancesFollowTheLevel()
    {
        var hints = new List<int>();
        // Orders 12 and 50 are display levels 7 and 45, on each side of display level 40.
        foreach (int level in new[] { 12, 50 })
        {
            BootLevel(level, level);
            // Both levels use the same seed, so only the level changes the draws.
            Random.InitState(11);
            var prizes = new List<string>();
            for (int i = 0; i < 40; i++)
            {
                DialogUtil.ShowDialog("SmallSpinRewardDialog");
                Host.RunFrames(600);
                // A reminder with no message text is counted as a hint.
                prizes.Add(Shown("GiftRemindDialog/dialogContainer/messageText") ? Text("GiftRemindDialog/dialogContainer/messageText") : "hint");
                Host.Send("GiftRemindDialog", "OnCloseClicked", null);
                Host.RunFrames(2);
            }
            Assert.Equal("+50", prizes.GroupBy(p => p).OrderByDescending(g => g.Count()).First().Key);
            hints.Add(prizes.Count(p => p == "hint"));
        }
        // At 20 in 100, 40 spins should give about 8 hints below display level 40; at 5 in 100,
        // about 2 from it. The test needs more than 3 at the first level and more than at the
        // second.
        Assert.True(hints[0] > hints[1] && hints[0] > 3, string.Join(",", hints));
    }

    [Fact]
    public void TheLuckyScratchCardGrantsItsRollAndTheDreamCardOpensByVideo()
    {
        BootLevel();
        Random.InitState(1);
        float coins = GameRecord.CoinsVolume;
        // Logged gathers the log lines written while the dialog is built. With seed 1 the lucky
        // card is Coin_200_300 and the dream card Coin_300_500, so their amounts fall in 200–299
        // and 300–499.
        var logs = Logged(() => DialogUtil.ShowDialogWithContext("ScratcherCardDialog", new ScratcherDialogContext(false, false)));
        Host.RunFrames(2);
        Assert.Contains("+++ GiftManager GetScatcherGiftTypeList Coin_200_300, Coin_300_500", logs);
        int lucky = int.Parse(Text("luckyCardItem/rewardCoinText"));
        int dream = int.Parse(Text("dreamCardItem/rewardCoinText"));
        Assert.InRange(lucky, 200, 299);
        Assert.InRange(dream, 300, 499);

        // A second scratch of the lucky card pays nothing more. The dream card pays nothing while
        // its video mask is on.
        Assert.Null(Host.Send("luckyCardItem", "OnScratched", null));
        Host.Send("luckyCardItem", "OnScratched", null);
        Host.Send("dreamCardItem", "OnScratched", null);
        Host.RunFrames(2);
        Assert.Equal(coins + lucky, GameRecord.CoinsVolume);

        // The video lifts the mask; a scratch after it pays the dream amount.
        Assert.Null(Host.Send("dreamCardItem", "OnVideoClicked", null));
        Host.RunFrames(2);
        Assert.False(Shown("dreamCardItem/videoMaskImg"));
        Host.Send("dreamCardItem", "OnScratched", null);
        Host.RunFrames(2);
        Assert.Equal(coins + lucky + dream, GameRecord.CoinsVolume);
        Host.Send("ScratcherCardDialog", "OnCloseClicked", null);
        Host.RunFrames(1);
        // Closing the card dialog sets the time scale back to 1.
        Assert.Equal(1f, Time.timeScale);

        // With true as its second argument the context opens the dream card without its video
        // mask.
        DialogUtil.ShowDialogWithContext("ScratcherCardDialog", new ScratcherDialogContext(false, true));
        Host.RunFrames(1);
        Assert.False(Shown("dreamCardItem/videoMaskImg"));
    }

    // Only what is not owned may be won; boosts go with the stickman stage and stop once double coins
    // were won; the first pass of display level 17 gives the first rare stickman on the lucky card.
    [Fact]
    public void TheScratchCardsOfferOnlyWhatCanStillBeWon()
    {
        BootLevel();
        var lucky = new HashSet<GiftType>();
        var dream = new HashSet<GiftType>();
        // 200 draws per case gather the set of types each card can offer.
        for (int i = 0; i < 200; i++)
        {
            GiftType[] gifts = GiftManager.Instance.GetScratcherGiftTypeList();
            lucky.Add(gifts[0]);
            dream.Add(gifts[1]);
        }
        Assert.Contains(GiftType.Ball_RandomCoin, lucky);
        Assert.Contains(GiftType.Boost1, lucky);
        Assert.Contains(GiftType.InkColor, dream);
        Assert.Contains(GiftType.Boost2, dream);

        // Once every ball and colour is paid for and double coins are on, the lucky card offers
        // only coins or NoReward and the dream card only coins.
        foreach (BallInfo ball in BallManager.Instance.GetBallInfos())
        {
            BallManager.Instance.PaidForBall(ball.Type);
        }
        foreach (InkBottleInfo bottle in InkColorManager.Instance.GetBottleInfos())
        {
            InkColorManager.Instance.PaidForColor(bottle.ColorType);
        }
        UserStrategy.SetDoubleCoinsFuncEnable(true);
        lucky.Clear();
        dream.Clear();
        for (int i = 0; i < 200; i++)
        {
            GiftType[] gifts = GiftManager.Instance.GetScratcherGiftTypeList();
            lucky.Add(gifts[0]);
            dream.Add(gifts[1]);
        }
        Assert.Equal(new HashSet<GiftType> { GiftType.Coin_50_200, GiftType.Coin_200_300, GiftType.NoReward }, lucky);
        Assert.Equal(new HashSet<GiftType> { GiftType.Coin_300_500, GiftType.Coin_400_600, GiftType.Coin_800_1200 }, dream);

        // Order 22 is display level 17. With it just passed the lucky card is the stickman; with
        // 30 passed it is not.
        GameRecord.CurrentLevel = GameRecord.MaxPassedLevel = 22;
        Assert.Equal(GiftType.Stickman, GiftManager.Instance.GetScratcherGiftTypeList()[0]);
        GameRecord.MaxPassedLevel = 30;
        Assert.NotEqual(GiftType.Stickman, GiftManager.Instance.GetScratcherGiftTypeList()[0]);
    }

    [Fact]
    public void FreeCoinsGiveTheirAmountThenWaitAndTheVideoGives200()
    {
        BootLevel();
        float coins = GameRecord.CoinsVolume;
        DialogUtil.ShowDialog("FreeCoinsGiftDialog");
        Host.RunFrames(1);
        // The free amount is 20 to 49. Claiming it hides the coin image, disables the button and
        // starts a clock reading 10:00 or 09:59, depending on whether a second ticked.
        int free = int.Parse(Text("freeCoinImage/freeCoinText"));
        Assert.InRange(free, 20, 49);
        Assert.Null(Host.Send("FreeCoinsGiftDialog", "OnFreeCoinsClicked", null));
        Host.RunFrames(2);
        Assert.Equal(coins + free, GameRecord.CoinsVolume);
        Assert.False(Shown("freeCoinImage"));
        Assert.Contains(Text("freeCoinBtn/clockText"), new[] { "10:00", "09:59" });
        Assert.False(GameObject.Find("freeCoinBtn").GetComponent<Button>().interactable);

        // The video pays 200 even while the free coins wait. OnBuyCoinsClick replaces this dialog
        // with ShopDialog.
        Assert.Null(Host.Send("FreeCoinsGiftDialog", "OnVideoClicked", null));
        Host.RunFrames(2);
        Assert.Equal(coins + free + 200, GameRecord.CoinsVolume);
        Assert.Null(Host.Send("FreeCoinsGiftDialog", "OnBuyCoinsClick", null));
        Host.RunFrames(2);
        Assert.True(Shown("ShopDialog"));
        Assert.False(Shown("FreeCoinsGiftDialog"));
    }

    // The free coins wait 10 minutes, also in a dialog opened again; the float pig comes back a minute
    // after it showed; the first three pigs are free; double coins last 30 minutes.
    [Fact]
    public void TheCooldownsRunOutWhenTheirTimeHasPassed()
    {
        BootLevel();
        int now = TimeUtil.GetCurentUnixTimeStamp();
        // The end time is stored as now plus 600 seconds; the range 599 to 601 allows for a second
        // changing between the two reads.
        CPlayerPrefs.AddFreeCoinsEndTime();
        Assert.InRange(CPlayerPrefs.GetInt("free_coins_end_time") - now, 599, 601);
        DialogUtil.ShowDialog("FreeCoinsGiftDialog");
        Host.RunFrames(1);
        Assert.True(Shown("freeCoinBtn/clockText"));
        // The open dialog picks up a changed end time within a frame. 65 seconds left shows 01:05
        // or 01:04, and an end time already past brings back the free coins and an enabled button.
        CPlayerPrefs.SetInt("free_coins_end_time", now + 65);
        Host.RunFrames(1);
        Assert.Contains(Text("freeCoinBtn/clockText"), new[] { "01:05", "01:04" });
        CPlayerPrefs.SetInt("free_coins_end_time", now - 1);
        Host.RunFrames(1);
        Assert.True(Shown("freeCoinImage/freeCoinText"));
        Assert.True(GameObject.Find("freeCoinBtn").GetComponent<Button>().interactable);

        CPlayerPrefs.RecordFloatPigShowTime();
        Assert.False(CPlayerPrefs.IsShowFloatPig());
        // A show time 61 seconds back is past the one-minute wait.
        CPlayerPrefs.SetInt("float_pig_show_time", now - 61);
        Assert.True(CPlayerPrefs.IsShowFloatPig());
        // Three recorded free pigs use up the free ones; the fourth check is false.
        for (int i = 0; i < 3; i++)
        {
            Assert.True(UserStrategy.IsShowFreeFloatPig());
            UserStrategy.RecordShowFreeFloatPigTime();
        }
        Assert.False(UserStrategy.IsShowFreeFloatPig());

        UserStrategy.SetDoubleCoinsFuncEnable(true);
        // Double coins last 1800 seconds. Started 1790 seconds ago they are still on; started 1810
        // seconds ago they have run out.
        UserStrategy.RecordDoubleCoinsFuncStartTime(now - 1790);
        Assert.True(UserStrategy.IsDoubleCoinsFuncEnable());
        UserStrategy.RecordDoubleCoinsFuncStartTime(now - 1810);
        Assert.False(UserStrategy.IsDoubleCoinsFuncEnable());
    }

    [Fact]
    public void DailyCoinsAreCollectedAndTheFloatPigGivesCoinsOrABoost()
    {
        BootLevel();
        float coins = GameRecord.CoinsVolume;
        DialogUtil.ShowDialogWithContext("DailyRewardCoinsDialog", new DailyRewardCoinsDialogContext(500));
        Host.RunFrames(1);
        // Collecting adds the 500, plays the add-coins animation and closes the dialog.
        Assert.Equal("+500", Text("coinsAmount"));
        Assert.Null(Host.Send("DailyRewardCoinsDialog", "OnCollectButtonClick", null));
        Host.RunFrames(2);
        Assert.Equal(coins + 500, GameRecord.CoinsVolume);
        Assert.True(Shown("AddCoinsAnim(Clone)"));
        Assert.False(Shown("DailyRewardCoinsDialog"));

        BootHome();
        Host.RunFrames(200);
        coins = GameRecord.CoinsVolume;
        // After 200 frames on the returning home page the float pig can be clicked. Its free
        // coins, 30 to 49, are in the total once the close and its 70 frames have run.
        Assert.Null(Host.Click("flappySurprisePrefab(Clone)"));
        Host.RunFrames(1);
        int free = int.Parse(Text("FloatPigDialog/dialogContainer/coinRewardText/coinText"));
        Assert.InRange(free, 30, 49);
        Assert.Null(Host.Send("FloatPigDialog", "OnFreeClicked", null));
        Host.RunFrames(20);
        Assert.Null(Host.Send("FloatPigDialog", "OnCloseClicked", null));
        Host.RunFrames(70);
        Assert.Equal(coins + free, GameRecord.CoinsVolume);
        Assert.False(Shown("FloatPigDialog"));

        // Two more free shows are recorded and the seed is 2. This pig's prize is a boost; its
        // video starts a 30s booster and closes the dialog.
        UserStrategy.RecordShowFreeFloatPigTime();
        UserStrategy.RecordShowFreeFloatPigTime();
        Random.InitState(2);
        DialogUtil.ShowDialogWithContext("FloatPigDialog", new FloatPigDialogContext(false));
        Host.RunFrames(1);
        Assert.True(Shown("FloatPigDialog/dialogContainer/boostRewardText"));
        Assert.Null(Host.Send("FloatPigDialog", "OnVideoClicked", null));
        Host.RunFrames(2);
        Assert.Equal("30s", Text("boosterButton/timeText"));
        Assert.False(Shown("FloatPigDialog"));

        // The coins won by video are not paid again by a close before the dialog closes itself.
        coins = GameRecord.CoinsVolume;
        // With a true context the video pays six times the shown reward. For example, 40 shown
        // adds 240.
        DialogUtil.ShowDialogWithContext("FloatPigDialog", new FloatPigDialogContext(true));
        Host.RunFrames(1);
        int reward = int.Parse(Text("FloatPigDialog/dialogContainer/coinRewardText/coinText"));
        Assert.Null(Host.Send("FloatPigDialog", "OnVideoClicked", null));
        Host.RunFrames(2);
        Assert.Null(Host.Send("FloatPigDialog", "OnCloseClicked", null));
        Host.RunFrames(70);
        Assert.Equal(coins + 6 * reward, GameRecord.CoinsVolume);
    }

    [Fact]
    public void TheRandomGiftIconUnlocksAnUnpaidBallByVideoUntilNoneIsLeft()
    {
        // The first boot's data folder is kept so six balls can be paid for and the scene booted
        // again on the same data.
        string data = GameHost.Boot("HomeNew");
        var balls = new[] { BallType.Ball1, BallType.Ball2, BallType.Ball5, BallType.Ball6, BallType.Ball7, BallType.Ball8 };
        foreach (BallType ball in balls)
        {
            BallManager.Instance.PaidForBall(ball);
        }
        GameHost.Boot("HomeNew", data);
        Host.RunFrames(2);
        // With the getRandomGift icon shown, a touch at (300, 30) unlocks nothing. One at (100,
        // 30) pays for and selects Ball9, shows it in the reminder, and clears the gift and the
        // icon.
        Evledex4Unity.Instance.ShowVideoIcon("getRandomGift");
        Host.Touch(TouchPhase.Began, 300, 30);
        Host.Touch(TouchPhase.Ended, 300, 30);
        Host.RunFrames(2);
        Assert.False(BallManager.Instance.IsPaidForBall(BallType.Ball9));

        Host.Touch(TouchPhase.Began, 100, 30);
        Host.Touch(TouchPhase.Ended, 100, 30);
        Host.RunFrames(2);
        Assert.True(BallManager.Instance.IsPaidForBall(BallType.Ball9));
        Assert.Equal(BallType.Ball9, BallManager.Instance.CurrentBallType);
        Assert.Equal("You've got this ball", Text("GiftRemindDialog/dialogContainer/remindText"));
        Assert.Equal("ic_ball_9", GameObject.Find("GiftRemindDialog/dialogContainer/image").GetComponent<Image>().sprite.name);
        Assert.False(AdVedioCallBack.Instance.HasGift());
        Assert.Equal("", Evledex4Unity.Instance.curIconName);
        Assert.Null(AndroidSdk.UnityCallOffAbuse.VideoIcon);
    }

    [Fact]
    public void ThePauseAdShowsAfterFiveSecondsWithoutATouch()
    {
        BootHome();
        var logs = Logged(() =>
        {
            // The touch after 240 frames restarts the wait. There is no ad by 240 frames after it,
            // and ad 11 shows within 70 frames more.
            Host.Send("AdVedioCallBack", "startPauseTimer", null);
            Host.RunFrames(240);
            Host.Touch(TouchPhase.Began, 500, 500);
            Host.Touch(TouchPhase.Ended, 500, 500);
            Host.RunFrames(240);
        });
        Assert.DoesNotContain("[ad sdk] full-screen ad 11", logs);
        logs = Logged(() => Host.RunFrames(70));
        Assert.Contains("[ad sdk] full-screen ad 11", logs);

        // After SetAdFree the same wait logs that ad 11 is free and shows no full-screen ad.
        Evledex4Unity.Instance.SetAdFree();
        logs = Logged(() =>
        {
            Host.Send("AdVedioCallBack", "startPauseTimer", null);
            Host.RunFrames(320);
        });
        Assert.Contains("+++ FullAd: 11 is Free", logs);
        Assert.DoesNotContain("[ad sdk] full-screen ad 11", logs);
    }
}
