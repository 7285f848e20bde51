/*
 * Tests the level-end win and loss page and the dialogs it leads to. It covers stars, coin
 * rewards, retry, back and next, chapter clears, the video gift, uploaded plays, skins and the
 * continue pages. ShowPage boots a level scene, sets progress, runs an optional setup, then shows
 * WinPageDialog with a built context and runs frames. Most tests click or send messages by object
 * name, run frames and assert on texts, scenes and GameRecord. Stars and other progress live in
 * static state, so Dispose resets StarInfo after each test, and tests that change coins measure
 * against the balance read beforehand.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameHost;

public class WinPageTests : System.IDisposable
{
    // The stars set here live in the game's statics: the tests that follow start without them.
    public void Dispose()
    {
        GameRecord.StarInfo = new StarInfos();
    }

    // The page as the level opens it at its end: level order 12 is display level 7 of chapter id 2.
    private static string ShowPage(bool isWin, int stars, int highStar = 0, int level = 12, string data = null,
        System.Action setup = null)
    {
        data = BootLevel(level, data);
        Reg.isWin = isWin;
        if (setup != null)
        {
            // Setup runs after the boot but before the dialog is shown, so chapter stars or the
            // double-coins switch are in place when the page reads them.
            setup();
        }
        DialogUtil.ShowDialogWithContext("WinPageDialog",
            new WinPageDialogContext(isWin, 150, highStar, stars, true, false, false, GiftType.None, null));
        Host.RunFrames(120);
        return data;
    }

    private static string BootLevel(int level, string data = null)
    {
        data = GameHost.Boot("Level" + level, data);
        Host.RunFrames(2);
        // This is set after the boot so it overrides whatever progress the loaded data held.
        GameRecord.CurrentLevel = level;
        GameRecord.MaxPassedLevel = level;
        return data;
    }

    [Fact]
    public void AWonLevelShowsItsStarsAndCoinsAndNextGoesToTheNextLevel()
    {
        GameHost.Boot("Level12");
        Host.RunFrames(2);
        // Clearing stars makes this three-star result a first clear, worth +24 without double
        // coins.
        GameRecord.StarInfo = new StarInfos();
        float coins = GameRecord.CoinsVolume;
        // A Ball–Target contact ends the level as won. The 150 frames let the level open the page
        // itself instead of going through ShowPage.
        Assert.Null(Host.Contact("Ball", "Target"));
        Host.RunFrames(150);
        Assert.Equal("PERFECT", Text("statusText"));
        Assert.Equal("LEVEL 7", Text("levelText"));
        Assert.True(Shown("starArea/star1") && Shown("starArea/star2") && Shown("starArea/star3"));
        Assert.Equal("+24", Text("coinRewardText"));
        Assert.Equal(coins + 24, GameRecord.CoinsVolume);

        Assert.Null(Host.Click("smallNextBtn"));
        Host.RunFrames(30);
        Assert.Equal("Level13", Host.ActiveSceneName);
        Assert.Equal(13, GameRecord.CurrentLevel);
    }

    [Fact]
    public void AtAChaptersEndTheChapterClearPageComesFirstAndLeadsIntoTheNextChapter()
    {
        // 45 stars over chapter 2 gives "Unlocked": Next first shows the chapter clear page while
        // still in Level25, and Continue then loads Level26.
        ShowPage(true, 3, level: 25, setup: () => SetChapterStars(2, 45));
        Assert.Null(Host.Click("smallNextBtn"));
        Host.RunFrames(30);
        Assert.Equal("Level25", Host.ActiveSceneName);
        Assert.Equal("Unlocked", Text("ChapterClearDialog/topArea/statusText"));

        Assert.Null(Host.Send("ChapterClearDialog", "OnContinueButtonClicked", null));
        Host.RunFrames(30);
        Assert.Equal("Level26", Host.ActiveSceneName);
    }

    [Fact]
    public void AChapterShortOfStarsAsksForThemOrForCoinsPerMissingStar()
    {
        // At 44 stars the page asks 400 coins, at 30 stars (further below) 1500.
        ShowPage(true, 3, level: 25, setup: () => SetChapterStars(2, 44));
        Host.Click("smallNextBtn");
        Host.RunFrames(30);
        Assert.Equal("Need more stars", Text("ChapterClearDialog/topArea/statusText"));
        Assert.Equal("400", Text("coinCostText"));

        // Draining the balance then adding 500 makes it exactly 500, so the 400 unlock must leave
        // 100.
        GameRecord.CostCoins(GameRecord.CoinsVolume);
        GameRecord.AddCoins(500);
        Assert.Null(Host.Send("ChapterClearDialog", "OnUnlockWithCoinButtonClicked", null));
        Host.RunFrames(30);
        Assert.Equal(100, GameRecord.CoinsVolume);
        Assert.Equal(3, GameRecord.StarInfo.maxUnlockedChapter);
        Assert.Equal("Level26", Host.ActiveSceneName);

        ShowPage(true, 3, level: 25, setup: () => SetChapterStars(2, 30));
        Host.Click("smallNextBtn");
        Host.RunFrames(30);
        Assert.Equal("1500", Text("coinCostText"));
    }

    // The chapter's levels hold the given stars in all (3 a level, the rest on its last levels).
    private static void SetChapterStars(int chapterId, int stars)
    {
        // Starting from fresh StarInfos means only the stars set here count toward the chapter.
        GameRecord.StarInfo = new StarInfos();
        ChapterInfo chapter = GameRecord.ChapterInfos[chapterId - 1];
        // The loop stops at the chapter's last level or once stars run out. For 44 stars, 14
        // levels get 3 each, the 15th gets Min(3, 2) = 2, and any later level gets none.
        for (int level = chapter.startLevel; level <= chapter.GetLastLevel() && stars > 0; level++)
        {
            GameRecord.StarInfo.UpdateStarInfo(level, System.Math.Min(3, stars));
            stars -= 3;
        }
    }

    [Fact]
    public void RetryReplaysTheLevelAndWithThreeStarsThatButtonGoesToTheLevelList()
    {
        ShowPage(true, 2);
        Assert.Null(Host.Click("replayBtn"));
        Host.RunFrames(30);
        Assert.Equal("Level12", Host.ActiveSceneName);
        Assert.False(Shown("WinPageDialog"));

        ShowPage(true, 3);
        // With three stars the replay label is hidden and the same button leads to the level list
        // instead of replaying.
        Assert.False(Shown("replayBtnText"));
        Assert.Null(Host.Click("replayBtn"));
        Host.RunFrames(30);
        Assert.Equal("LevelList", Host.ActiveSceneName);
    }

    [Fact]
    public void ALostLevelShowsNoWinAndItsRetryAndBackButtonsWork()
    {
        ShowPage(false, 0);
        Assert.False(Shown("winContainer"));
        Assert.Null(Host.Click("retryBtn"));
        Host.RunFrames(30);
        Assert.Equal("Level12", Host.ActiveSceneName);
        Assert.False(Shown("WinPageDialog"));

        ShowPage(false, 0);
        Assert.Null(Host.Click("backBtn"));
        Host.RunFrames(30);
        Assert.Equal("LevelList", Host.ActiveSceneName);
    }

    // The page picks the video button's gift at random among 240 coins, a spin and a reward box.
    [Fact]
    public void TheVideoButtonsGiftIsGrantedWhenTheRewardedVideoHasPlayed()
    {
        var seen = new HashSet<string>();
        // Up to 60 pages are shown, stopping early once all three gifts have appeared. The gift is
        // read from the shown spin container or else from the video button's coin sprite name.
        for (int i = 0; i < 60 && seen.Count < 3; i++)
        {
            ShowPage(true, 3);
            string gift = Shown("luckySpinContainer") ? "spin"
                : GameObject.Find("watchVideoBtn/coinImageInVideoBtn").GetComponent<Image>().sprite.name;
            float coins = GameRecord.CoinsVolume;
            Assert.Null(Host.Click("watchVideoPanel/watchVideoBtn"));
            // Right after the click nothing is granted yet; the gift arrives only after the
            // rewarded video has played during the following frames.
            Assert.Equal(coins, GameRecord.CoinsVolume);
            Host.RunFrames(5);
            Assert.False(Shown("watchVideoPanel/watchVideoBtn"));
            // The coins sprite means 240 coins; a spin or reward box leaves coins unchanged and
            // opens SpinRewardDialog.
            if (gift == "ic_coins_p4")
            {
                Assert.Equal(coins + 240, GameRecord.CoinsVolume);
            }
            else
            {
                Assert.Equal(coins, GameRecord.CoinsVolume);
                Assert.True(Shown("SpinRewardDialog"));
            }
            seen.Add(gift);
        }
        Assert.Equal(new HashSet<string> { "ic_coins_p4", "spin", "ic_reward_box" }, seen);
    }

    [Fact]
    public void AnUploadedPlayIsARowOfTheNextWinsLeaderboardAndWatchingItCosts200Coins()
    {
        // The data string is kept so the next boot sees the uploaded play.
        string data = ShowPage(true, 2, level: 30);
        Assert.False(Shown("LeaderBoardItem(Clone)"));
        var moreButton = GameObject.Find("moreSolutionButton").GetComponent<RectTransform>();
        float moreButtonY = moreButton.anchoredPosition.y;
        Assert.Null(Host.Send("WinPageDialog", "OnUploadVideoClicked", null));
        Host.RunFrames(110);
        // After the upload the more-solutions button moves up by the share container's height plus
        // 40. The last argument compares to one decimal place.
        Assert.Equal(moreButtonY + GameObject.Find("shareContainer").GetComponent<RectTransform>().sizeDelta.y + 40,
            moreButton.anchoredPosition.y, 1);

        // On this second page at level 30 the uploaded two-star play shows as the only row: rank
        // 1, "Guest", ink 0.
        ShowPage(true, 2, level: 30, data: data);
        Assert.Equal("1", Text("rankText"));
        Assert.Equal("Guest", Text("nameText"));
        Assert.Equal("0", Text("inkText"));
        Assert.True(Shown("playStar/star2"));
        Assert.False(Shown("playStar/star3"));

        // This leaves 150 coins, short of the 200 cost, so the cost button opens the shop and
        // spends nothing.
        GameRecord.CostCoins(GameRecord.CoinsVolume - 150);
        Assert.Null(Host.Click("playButton"));
        Host.RunFrames(10);
        Assert.Null(Host.Send("WatchPlayBackDialog", "OnCostButtonClick", null));
        Host.RunFrames(10);
        Assert.Equal(150, GameRecord.CoinsVolume);
        Assert.True(Shown("ShopDialog"));

        // Now 250 coins: paying leaves 50, closes the playback dialog and restores Time.timeScale
        // to 1.
        GameRecord.AddCoins(100);
        Assert.Null(Host.Send("WatchPlayBackDialog", "OnCostButtonClick", null));
        Host.RunFrames(10);
        Assert.Equal(50, GameRecord.CoinsVolume);
        Assert.False(Shown("WatchPlayBackDialog"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ChoosingASkinInThePreviewChangesTheSceneSkinAndMovesOn()
    {
        ShowPage(true, 3);
        DialogUtil.ShowDialog("SkinPreviewDialog");
        Host.RunFrames(10);
        // The second theme is the Candy skin; the preview then moves on to Level13 by itself.
        Assert.Null(Host.Send("SkinPreviewDialog", "OnTheme2Clicked", null));
        Assert.Equal(SceneSkinType.Candy, SceneSkinManager.Instance.CurrentSkinType);
        Host.RunFrames(30);
        Assert.Equal("Level13", Host.ActiveSceneName);
    }

    [Fact]
    public void TheContinuePagesHandTheWinPageOnWithTheCommunityOnlyAfterAVideoOrCoins()
    {
        BootLevel(12);
        var winContext = new WinPageDialogContext(true, 150, 0, 2, false, false, false, GiftType.None, null);
        DialogUtil.ShowDialogWithContext("MoreSolutionDialog2", new MoreSolutionDialog2Context(12, 2, winContext));
        // The video route of MoreSolutionDialog2 sets ShowGameCenter on the shared win context and
        // hands over to WinPageDialog.
        Assert.Null(Host.Send("MoreSolutionDialog2", "OnVideoButtonClicked", null));
        Host.RunFrames(5);
        Assert.True(winContext.ShowGameCenter);
        Assert.True(Shown("WinPageDialog") && !Shown("MoreSolutionDialog2"));

        winContext = new WinPageDialogContext(true, 150, 0, 2, false, false, false, GiftType.None, null);
        DialogUtil.ShowDialogWithContext("NewMoreSolutionDialog", new NewMoreSolutionDialogContext(12, 2, 0, winContext));
        // This dialog, built with 0 as its third argument, is still shown after 7 × 60 frames and
        // gone after 2 × 60 more. It closes without setting ShowGameCenter.
        Host.RunFrames(7 * 60);
        Assert.True(Shown("NewMoreSolutionDialog"));
        Host.RunFrames(2 * 60);
        Assert.False(Shown("NewMoreSolutionDialog"));
        Assert.False(winContext.ShowGameCenter);

        // The 250 added coins ensure the 200-coin route can be paid; then the flag is set.
        GameRecord.AddCoins(250);
        float coins = GameRecord.CoinsVolume;
        DialogUtil.ShowDialogWithContext("NewMoreSolutionDialog", new NewMoreSolutionDialogContext(12, 2, 1, winContext));
        Assert.Null(Host.Send("NewMoreSolutionDialog", "OnUseCoinButtonClicked", null));
        Assert.Equal(coins - 200, GameRecord.CoinsVolume);
        Assert.True(winContext.ShowGameCenter);
    }

    /// <summary>
    /// Each case gives stars, best earlier stars, double coins on or off, and the expected status,
    /// reward text and coins added. A replay with no new stars (2 over 2) shows no reward text and
    /// adds nothing.
    /// </summary>
    [Theory]
    [InlineData(1, 0, false, "GOOD", "+10", 10)]
    [InlineData(2, 0, false, "GREAT", "+15", 15)]
    [InlineData(3, 0, true, "PERFECT", "+48", 48)]
    [InlineData(3, 1, false, "PERFECT", "+10", 10)]
    [InlineData(2, 2, false, "GREAT", null, 0)]
    public void CoinsRewardAFirstClearByStarsAReplayByNewStarsOnlyAndDoubleWhileDoubleCoinsLasts(int stars, int best,
        bool doubled, string status, string reward, int coinsAdded)
    {
        float coins = GameRecord.CoinsVolume;
        ShowPage(true, stars, best, setup: () => UserStrategy.SetDoubleCoinsFuncEnable(doubled));
        Assert.Equal(status, Text("statusText"));
        Assert.Equal(stars == 3, Shown("starArea/star3"));
        Assert.Equal(stars >= 2, Shown("starArea/star2"));
        if (reward == null)
        {
            Assert.False(Shown("coinRewardText"));
        }
        else
        {
            Assert.Equal(reward, Text("coinRewardText"));
        }
        Assert.Equal(coins + coinsAdded, GameRecord.CoinsVolume);
    }

    [Fact]
    public void TheGiftFollowsTheGuidedFirstPassesAndOtherwiseOffersOnlyWhatIsNotOwned()
    {
        // At level 10 the gift is SpinReward_Box. Once the free spin reward is marked used, passes
        // at 17, 19 and 22 give SpinReward, EffectBall and ScratchCard.
        BootLevel(10);
        Assert.Equal(GiftType.SpinReward_Box, GiftManager.Instance.GetWinpageGiftType());
        CPlayerPrefs.SetFreeSpinRewardUsed(true);
        GameRecord.CurrentLevel = GameRecord.MaxPassedLevel = 17;
        Assert.Equal(GiftType.SpinReward, GiftManager.Instance.GetWinpageGiftType());
        GameRecord.CurrentLevel = GameRecord.MaxPassedLevel = 19;
        Assert.Equal(GiftType.EffectBall, GiftManager.Instance.GetWinpageGiftType());
        GameRecord.CurrentLevel = GameRecord.MaxPassedLevel = 22;
        Assert.Equal(GiftType.ScratchCard, GiftManager.Instance.GetWinpageGiftType());

        // With every ball and ink colour bought and Sky and Candy skins paid for, 100 draws give
        // only coins, spin, box or scratch card, and the spin-to-ball option is off.
        GameRecord.CurrentLevel = 19;
        GameRecord.MaxPassedLevel = 30;
        foreach (BallInfo ball in BallManager.Instance.GetBallInfos())
        {
            BallManager.Instance.PaidForBall(ball.Type);
        }
        foreach (InkBottleInfo bottle in InkColorManager.Instance.GetBottleInfos())
        {
            InkColorManager.Instance.PaidForColor(bottle.ColorType);
        }
        SceneSkinManager.Instance.PaidForSkin(SceneSkinType.Sky);
        SceneSkinManager.Instance.PaidForSkin(SceneSkinType.Candy);
        var offered = new HashSet<GiftType>();
        for (int i = 0; i < 100; i++)
        {
            offered.Add(GiftManager.Instance.GetWinpageGiftType());
        }
        Assert.Equal(new HashSet<GiftType> { GiftType.Coin_240, GiftType.SpinReward, GiftType.SpinReward_Box, GiftType.ScratchCard }, offered);
        Assert.False(GiftManager.Instance.EnableSpinToBall());
    }
}
