/*
 * Exercises the coin shop, the items shop, themes, gift balls and colours, and the remove-ads and
 * VIP offers from a returning player's home page. Billing answers unpaid unless a test wraps its
 * clicks in Paid, which sets answerPaid and clears it again in a finally block. The ball and ink
 * managers keep a static instance read from prefs. ForgetManagers clears it before every BootHome
 * and after every test, so a boot on an old data folder makes them again from what that folder
 * holds. Results are read from the coin total, the managers' paid and current values, and the
 * full-screen ad lines logged on a trip home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;
using static GameHost;

public class ShopTests : IDisposable
{
    // The lazy ball and ink managers are made anew from the saved prefs, as in a new process.
    private static void ForgetManagers()
    {
        foreach (var type in new[] { typeof(BallManager), typeof(InkColorManager) })
        {
            // Clears the private static field named instance on each type by reflection.
            type.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }

    public void Dispose()
    {
        ForgetManagers();
    }

    private static string BootHome(string data = null)
    {
        ForgetManagers();
        data = GameHost.BootReturningHome(data);
        // The passed levels are set three past the tutorial count and the current level one beyond
        // that; for a count of 10 that is 13 and 14.
        GameRecord.MaxPassedLevel = GameRecord.TutorialLevelCount + 3;
        GameRecord.CurrentLevel = GameRecord.MaxPassedLevel + 1;
        Host.RunFrames(10);
        return data;
    }

    private static void SetCoins(int coins)
    {
        // The total is emptied before adding, so it ends at exactly the given amount.
        GameRecord.CostCoins(GameRecord.CoinsVolume);
        GameRecord.AddCoins(coins);
    }

    // Runs the action with the billing stand-in answering paid.
    private static void Paid(Action action)
    {
        AndroidSdk.PayCallAbuseOff.answerPaid = true;
        try { action(); } finally { AndroidSdk.PayCallAbuseOff.answerPaid = false; }
    }

    private static void Press(Component cell, string button)
    {
        // Invokes the button's onClick handlers directly rather than touching the screen, then
        // runs two frames for the result.
        cell.transform.Find(button).GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);
    }

    private static ShopItem[] OpenCoinShop()
    {
        Assert.Null(Host.Send("HomeControllerNew", "OnInkButtonClicked", null));
        Host.RunFrames(30);
        return GameObject.Find("ShopDialog").GetComponentsInChildren<ShopItem>();
    }

    private static BottleShopItem[] OpenItemsShop()
    {
        Assert.Null(Host.Send("HomeControllerNew", "OnBottleShopClicked", null));
        Host.RunFrames(5);
        return GameObject.Find("InkBottlesShopDialog").GetComponentsInChildren<BottleShopItem>();
    }

    private static BottleShopItem Ball(BottleShopItem[] cells, BallType type)
    {
        return cells.First(c => c.PropItemInfo is BallInfo && c.GetBallType() == type);
    }

    private static BottleShopItem Bottle(BottleShopItem[] cells, InkColorType type)
    {
        return cells.First(c => c.PropItemInfo is InkBottleInfo && c.GetColorType() == type);
    }

    private static bool FullAdShows()
    {
        // Going home logs a line starting "[ad sdk] full-screen ad" when such an ad shows; 90
        // frames give it time.
        return Logged(() =>
        {
            SceneNavigator.GoHome();
            Host.RunFrames(90);
        }).Any(l => l.StartsWith("[ad sdk] full-screen ad"));
    }

    [Fact]
    public void TheCoinShopListsItsPacksAndAnUnpaidPurchaseAddsNoCoins()
    {
        BootHome();
        float coins = GameRecord.CoinsVolume;
        int failures = 0;
        // Counts payment_failed events; the finally block removes the listener so it does not
        // outlive the test.
        Action<AppEvent> onFailure = e => failures++;
        Reg.EventDispatcher.AddEventListener("payment_failed", onFailure);
        try
        {
            var cells = OpenCoinShop();
            // The four packs come in this order. An unpaid purchase raises payment_failed once,
            // adds no coins and leaves no LoadingPanel.
            Assert.Equal(new[] { "$0.99", "$4.99", "$9.99", "$19.99" }, cells.Select(c => c.priceText.text));
            Assert.Equal(new[] { "+1800", "+10000", "+22000", "+48000" }, cells.Select(c => c.inkText.text));
            Assert.Null(Host.Click("priceButton"));
            Host.RunFrames(10);
            Assert.Equal(1, failures);
            Assert.Equal(coins, GameRecord.CoinsVolume);
            Assert.Null(GameObject.Find("LoadingPanel"));
        }
        finally
        {
            Reg.EventDispatcher.RemoveEventListener("payment_failed", onFailure);
        }
    }

    [Fact]
    public void APaidPackAddsItsCoinsOnce()
    {
        BootHome();
        SetCoins(0);
        var cells = OpenCoinShop();
        // The second pack is the 10000 one. Starting from 0, a total of exactly 10000 after 60
        // frames shows it was paid once.
        Paid(() =>
        {
            Press(cells[1], "priceButton");
            Host.RunFrames(60);
        });
        Assert.Equal(10000f, GameRecord.CoinsVolume);
    }

    [Fact]
    public void TheCoinShopVideoAdds200Coins()
    {
        BootHome();
        SetCoins(0);
        OpenCoinShop();
        Assert.Null(Host.Send("ShopDialog", "OnSupplyVideoButtonClick", null));
        Host.RunFrames(10);
        Assert.Equal(200f, GameRecord.CoinsVolume);
    }

    [Fact]
    public void TheItemsShopSellsForCoinsSelectsAndTheChoiceOutlivesARestart()
    {
        string data = BootHome();
        SetCoins(1000);
        var cells = OpenItemsShop();
        var ball9 = Ball(cells, BallType.Ball9);
        // Ball9 costs 500. From 1000 the purchase leaves 500, marks Ball9 paid and makes its
        // sprite the ball shown.
        Assert.Equal("500", ball9.transform.Find("videoButton/coinText").GetComponent<Text>().text);
        Press(ball9, "videoButton");
        Assert.Equal(500f, GameRecord.CoinsVolume);
        Assert.True(BallManager.Instance.IsPaidForBall(BallType.Ball9));
        Assert.Equal("ic_ball_9", BallManager.Instance.BallSprite.name);

        // Too few coins: the coin shop opens and nothing is bought.
        Press(Bottle(cells, InkColorType.Red), "videoButton");
        // The red colour costs more than the 500 left.
        Assert.NotNull(GameObject.Find("ShopDialog"));
        Assert.Equal(500f, GameRecord.CoinsVolume);
        Assert.False(InkColorManager.Instance.IsPaidForColor(InkColorType.Red));

        // An owned ball is selected without cost.
        Press(Ball(cells, BallType.Ball), "selectButton");
        Assert.Equal(BallType.Ball, BallManager.Instance.CurrentBallType);
        Assert.Equal(500f, GameRecord.CoinsVolume);

        // Booting again on the same folder makes the managers again from prefs: the default ball
        // is still chosen and Ball9 still paid.
        BootHome(data);
        Assert.Equal(BallType.Ball, BallManager.Instance.CurrentBallType);
        Assert.True(Ball(OpenItemsShop(), BallType.Ball9).isPaid());
    }

    [Fact]
    public void TheItemsShopGiftVideoRefreshesItsCellsWithoutCopiesAndAThemeIsPaidOnce()
    {
        BootHome();
        SetCoins(5000);
        int cells = OpenItemsShop().Length;
        // A touch at (100, 30) plays the items shop's gift video. The reminder shows and the cell
        // count is unchanged, so no cell was added twice. Sky then costs 2000 once: 5000 - 2000 =
        // 3000.
        Host.Touch(TouchPhase.Began, 100, 30);
        Host.Touch(TouchPhase.Ended, 100, 30);
        Host.RunFrames(5);
        Assert.True(Shown("GiftRemindDialog"));
        Assert.Equal(cells, GameObject.Find("InkBottlesShopDialog").GetComponentsInChildren<BottleShopItem>().Length);
        Assert.Null(Host.Click("skyThemeCostButton"));
        Assert.Equal(3000f, GameRecord.CoinsVolume);
    }

    [Fact]
    public void ColoursCostAThousandThemesTwoThousandAndOwnedThemesSwitchFree()
    {
        string data = BootHome();
        SetCoins(3000);
        var cells = OpenItemsShop();
        // Black is owned from the start; the listed costs are 4000 for the fire ball and 2000 for
        // Ball23.
        Assert.True(Bottle(cells, InkColorType.Black).isPaid());
        Assert.Equal(4000, Ball(cells, BallType.Ball_Fire).PropItemInfo.CostCoin);
        Assert.Equal(2000, Ball(cells, BallType.Ball23).PropItemInfo.CostCoin);
        Color black = InkColorManager.Instance.LineColor;
        // Red costs 1000 of the 3000 and is selected at once, changing the line colour.
        Press(Bottle(cells, InkColorType.Red), "videoButton");
        Assert.Equal(2000f, GameRecord.CoinsVolume);
        Assert.Equal(InkColorType.Red, InkColorManager.Instance.CurrentColorType);
        Assert.NotEqual(black, InkColorManager.Instance.LineColor);

        // Sky takes the other 2000, leaving 0. Owned themes then switch back and forth for free.
        // Candy, with no coins left, is not bought and opens the coin shop.
        Assert.Null(Host.Click("skyThemeCostButton"));
        Assert.Equal(0f, GameRecord.CoinsVolume);
        Assert.Equal(SceneSkinType.Sky, SceneSkinManager.Instance.CurrentSkinType);
        Assert.Null(Host.Click("classicThemeSelectButton"));
        Assert.Equal(SceneSkinType.Default, SceneSkinManager.Instance.CurrentSkinType);
        Assert.Null(Host.Click("skyThemeSelectButton"));
        Assert.Equal(SceneSkinType.Sky, SceneSkinManager.Instance.CurrentSkinType);
        Assert.Null(Host.Click("candyThemeCostButton"));
        Assert.False(SceneSkinManager.Instance.IsPaidForSkin(SceneSkinType.Candy));
        Assert.NotNull(GameObject.Find("ShopDialog"));

        BootHome(data);
        Assert.Equal(InkColorType.Red, InkColorManager.Instance.CurrentColorType);
        Assert.Equal(SceneSkinType.Sky, SceneSkinManager.Instance.CurrentSkinType);
    }

    [Fact]
    public void AGiftBallOrColourLastsADayThenTheChosenOneReturns()
    {
        string data = BootHome();
        // Green and Ball1 are the chosen picks. Blue and Ball3 are gifts, set with SelectGiftColor
        // and SelectBall(..., true), and are still on after a reboot.
        InkColorManager.Instance.SelectColor(InkColorType.Green);
        BallManager.Instance.SelectBall(BallType.Ball1, false);
        InkColorManager.Instance.SelectGiftColor(InkColorType.Blue);
        BallManager.Instance.SelectBall(BallType.Ball3, true);
        BootHome(data);
        Assert.Equal(InkColorType.Blue, InkColorManager.Instance.CurrentColorType);
        Assert.Equal(BallType.Ball3, BallManager.Instance.CurrentBallType);

        // Setting both last-use times a day and one second back makes the gifts expire on the next
        // boot, which brings back Green and Ball1. Save writes the prefs before that boot reads
        // them.
        int dayAgo = TimeUtil.GetCurentUnixTimeStamp() - 24 * 3600 - 1;
        PlayerPrefs.SetInt(InkColorManager.PREF_LAST_USE_COLOR_TIME, dayAgo);
        PlayerPrefs.SetInt(BallManager.PREF_LAST_USE_BALL_TIME, dayAgo);
        PlayerPrefs.Save();
        BootHome(data);
        Assert.Equal(InkColorType.Green, InkColorManager.Instance.CurrentColorType);
        Assert.Equal(BallType.Ball1, BallManager.Instance.CurrentBallType);
    }

    [Fact]
    public void RemoveAdsPaysUnpaidAndItsVideoStopsFullScreenAds()
    {
        BootHome();
        Assert.True(FullAdShows());
        // The first video click gives five minutes without ads, read as 05:00 or 04:59, and the
        // trip home then shows no full-screen ad.
        DialogUtil.ShowDialog("RemoveAdDialog");
        Host.RunFrames(60);
        // The first time the button gives the time without a video.
        Assert.Null(Host.Send("RemoveAdDialog", "OnVideoBtnClicked", null));
        Host.RunFrames(120);
        Assert.Contains(CPlayerPrefs.GetNoAdsTimeLeft(), new[] { "05:00", "04:59" });
        Assert.Null(Host.Send("RemoveAdDialog", "OnCloseBtnClicked", null));
        Host.RunFrames(30);
        Assert.False(FullAdShows());

        DialogUtil.ShowDialog("RemoveAdDialog");
        Host.RunFrames(30);
        // The forever option is shown. The unpaid pay button leaves the player not ad free and
        // closes the dialog.
        Assert.True(GameObject.Find("noAdForever").activeSelf);
        Assert.Null(Host.Send("RemoveAdDialog", "OnPayBtnClicked", null));
        Host.RunFrames(10);
        Assert.False(PlatformUtils.IsAdFreeUser());
        Assert.Null(GameObject.Find("RemoveAdDialog"));
    }

    [Fact]
    public void TheNoAdsVideoAddsFiveMinutesToWhatIsLeftAndAdsReturnWhenItRunsOut()
    {
        BootHome();
        // Once past the first time, the video adds five minutes to the 60 seconds left: 60 + 300 =
        // 360, shown as 06:00 or 05:59. timeText starts with the limited text.
        CPlayerPrefs.SetNoAdsFirstTime(false);
        PlayerPrefs.SetInt("no_ads_end_time", TimeUtil.GetCurentUnixTimeStamp() + 60);
        DialogUtil.ShowDialog("RemoveAdDialog");
        Host.RunFrames(10);
        Assert.Null(Host.Send("RemoveAdDialog", "OnVideoBtnClicked", null));
        Host.RunFrames(120);
        Assert.Contains(CPlayerPrefs.GetNoAdsTimeLeft(), new[] { "06:00", "05:59" });
        Assert.StartsWith(LocalizedText.Text("limited"), GameObject.Find("timeText").GetComponent<Text>().text);

        // An end time one second back reads 00:00, and full-screen ads show again.
        PlayerPrefs.SetInt("no_ads_end_time", TimeUtil.GetCurentUnixTimeStamp() - 1);
        Assert.Equal("00:00", CPlayerPrefs.GetNoAdsTimeLeft());
        Assert.True(FullAdShows());
    }

    [Fact]
    public void TheVipOfferStaysUnpaidAndCloses()
    {
        BootHome();
        DialogUtil.ShowDialogWithContext("VipDialog", new VIPDialogContext("test"));
        Host.RunFrames(5);
        // The VIP dialog pauses the game. Unpaid pay and restore leave VIP off and open no daily
        // reward, and closing sets the time scale back to 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.Null(Host.Click("VipDialog/dialogContainer/payButton"));
        Assert.Null(Host.Send("VipDialog", "OnRestoreClicked", null));
        Host.RunFrames(10);
        Assert.False(PlatformUtils.CheckVIP());
        Assert.Null(GameObject.Find("VIPDailyRewardDialog"));
        Assert.Null(Host.Click("VipDialog/dialogContainer/closeButton"));
        Host.RunFrames(30);
        Assert.Null(GameObject.Find("VipDialog"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void APaidSubscriptionUnlocksVipAndItsDailyRewardGivesCoinsOnce()
    {
        BootHome();
        SetCoins(0);
        DialogUtil.ShowDialogWithContext("VipDialog", new VIPDialogContext("test"));
        Host.RunFrames(5);
        Paid(() =>
        {
            // Paid, the subscription turns VIP on, closes the offer and opens the daily reward
            // showing +500. Collect then close pays 500 once and turns the reward coins off.
            Assert.Null(Host.Click("VipDialog/dialogContainer/payButton"));
            Host.RunFrames(10);
        });
        Assert.True(PlatformUtils.CheckVIP());
        Assert.Null(GameObject.Find("VipDialog"));
        Assert.Equal("+500", GameObject.Find("mulitpleRewardCoinText").GetComponent<Text>().text);
        Assert.Null(Host.Send("VIPDailyRewardDialog", "OnCollectButtonClick", null));
        Assert.Null(Host.Send("VIPDailyRewardDialog", "OnCloseClicked", null));
        Host.RunFrames(120);
        Assert.Equal(500f, GameRecord.CoinsVolume);
        Assert.Null(GameObject.Find("VIPDailyRewardDialog"));
        Assert.False(UserStrategy.IsSubscriptionRewardCoinsEnabel());
    }

    [Fact]
    public void TheHomeRemoveAdsButtonOffersNoAdsAndVipBehindBilling()
    {
        BootHome();
        // Unpaid, both offers fail and the bundle stays open. Paid, no ads makes the player ad
        // free, closes the bundle and stops the full-screen ad on going home.
        Assert.Null(Host.Send("HomeControllerNew", "OnRemoveAdsClicked", null));
        Host.RunFrames(5);
        Assert.Null(Host.Send("SuperiorBundleDialog", "OnPayNoAdsButtonClick", null));
        Assert.Null(Host.Send("SuperiorBundleDialog", "OnPayVIPClick", null));
        Host.RunFrames(10);
        Assert.False(PlatformUtils.IsAdFreeUser());
        Assert.False(PlatformUtils.CheckVIP());
        Assert.NotNull(GameObject.Find("SuperiorBundleDialog"));
        Paid(() =>
        {
            Assert.Null(Host.Send("SuperiorBundleDialog", "OnPayNoAdsButtonClick", null));
            Host.RunFrames(10);
        });
        Assert.True(PlatformUtils.IsAdFreeUser());
        Assert.Null(GameObject.Find("SuperiorBundleDialog"));
        Assert.False(FullAdShows());
    }
}
