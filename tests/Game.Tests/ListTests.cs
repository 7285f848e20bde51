/*
 * Checks the chapter list and the level list: chapter names, stars and locks, unlocking a chapter
 * with coins, a video or saved flags, which levels open, scrolling and the reuse of list cells,
 * and the welcome-back coins. BootLevelList reaches the level list through a hint_video
 * notification after giving the first chapter a chosen number of stars, and BootChapterList goes
 * back from there with Escape. The stars and progress sit in GameRecord's statics, so each test
 * sets them itself, and Dispose clears them again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameHost;

public class ListTests : IDisposable
{
    // Stars live in the game's statics; the launch count goes back to a first launch.
    public void Dispose()
    {
        GameRecord.StarInfo = new StarInfos();
        PlayerPrefs.DeleteKey("us_launch_count");
        // Launch runs after the count is deleted, so the next test starts from one fresh launch.
        UserStrategy.Launch();
    }

    // A hint-video notification opens the level list at the first level not passed (no login reward).
    private static void BootLevelList(int passed, int chapter1Stars = 0)
    {
        GameHost.Boot(notify: "hint_video");
        GameRecord.StarInfo = new StarInfos();
        GameRecord.MaxPassedLevel = passed;
        GameRecord.CurrentLevel = passed + 1;
        // Stars are handed out 3 per level from level 6 on; 4 gives 3 to level 6 and 1 to level 7,
        // and 44 gives 14 levels 3 and level 20 the last 2.
        for (int level = 6; chapter1Stars > 0; level++, chapter1Stars -= 3)
        {
            GameRecord.StarInfo.UpdateStarInfo(level, Math.Min(3, chapter1Stars));
        }
        // Setting the login flag is what keeps the welcome-back panel off this boot.
        Reg.mIsLogin = true;
        Host.RunFrames(60);
    }

    // Back from the level list.
    private static void BootChapterList(int chapter1Stars = 0)
    {
        BootLevelList(5, chapter1Stars);
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(60);
    }

    private static bool Locked(string cell)
    {
        // Looks up the cell's own lockIcon child, so the cell must be on screen.
        return GameObject.Find(cell).transform.Find("lockIcon").gameObject.activeSelf;
    }

    [Fact]
    public void TheChapterListShowsEachChaptersStarsAndLockAndBackGoesHome()
    {
        BootChapterList(4);
        for (int id = 2; id <= 5; id++)
        {
            Assert.Equal("Chapter " + (id - 1), Text("ChapterElement" + id + "/nameText"));
            // ChapterElement ids run one ahead of the chapter names, so ChapterElement2 is Chapter
            // 1 and holds the 4 stars out of 60.
            Assert.Equal((id == 2 ? 4 : 0) + "/60", Text("ChapterElement" + id + "/starText"));
            // Only Chapter 1 is open with 5 passed; later chapters show the lock.
            Assert.Equal(id >= 3, Locked("ChapterElement" + id));
        }
        Assert.NotNull(GameObject.Find("ComingSoonItem(Clone)"));
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(60);
        Assert.Equal("HomeNew", Host.ActiveSceneName);
    }

    [Fact]
    public void ALockedChapterIsBoughtWithCoinsElseTheShopOpens()
    {
        BootChapterList();
        GameRecord.CostCoins(GameRecord.CoinsVolume);
        GameRecord.AddCoins(1000);
        Assert.Null(Host.Click("ChapterElement3"));
        Host.RunFrames(30);
        // With no stars, Chapter 1 lacks 45, and 45 × 400 is capped at 1500 coins.
        Assert.Equal("45", Text("missingStarText"));
        Assert.Equal("1500", Text("coinButton/coinText"));
        Assert.Null(Host.Send("UnlockChapterDialog", "OnCoinButtonClick", null));
        Host.RunFrames(10);
        Assert.NotNull(GameObject.Find("ShopDialog"));
        // 1000 coins are short of 1500, so the shop opens and nothing is taken.
        Assert.Equal(1000f, GameRecord.CoinsVolume);

        GameRecord.AddCoins(600);
        Assert.Null(Host.Send("UnlockChapterDialog", "OnCoinButtonClick", null));
        Host.RunFrames(60);
        Assert.Equal("Level26", Host.ActiveSceneName);
        // At 1600 coins the unlock takes 1500, leaves 100, records chapter 3 and opens its first
        // level, order 26.
        Assert.Equal(100f, GameRecord.CoinsVolume);
        Assert.Equal(3, GameRecord.StarInfo.maxUnlockedChapter);
    }

    // A locked chapter's video icon: a tap beside it does nothing, a tap on it plays the video that opens the chapter.
    [Fact]
    public void TappingALockedChaptersVideoIconPlaysTheVideoThatOpensTheChapter()
    {
        BootChapterList();
        Assert.Null(Host.Click("ChapterElement3"));
        Host.RunFrames(10);
        // This first tap is beside the video icon, so the scene stays on the chapter list.
        Host.Touch(TouchPhase.Began, 900, 1500);
        Host.Touch(TouchPhase.Ended, 900, 1500);
        Host.RunFrames(30);
        Assert.Equal("ChapterList", Host.ActiveSceneName);

        Host.Touch(TouchPhase.Began, 300, 200);
        Host.Touch(TouchPhase.Ended, 300, 200);
        Host.RunFrames(60);
        Assert.Equal("LevelList", Host.ActiveSceneName);
        // The video's reward is saved as the Chapter3 flag, the same one a test sets by hand
        // elsewhere.
        Assert.Equal(1, PlayerPrefs.GetInt("Chapter3", 0));
    }

    // 400 coins a missing star, at most 1500; no offer once the stars are there.
    [Theory]
    [InlineData(44, "1", "400")]
    [InlineData(42, "3", "1200")]
    [InlineData(41, "4", "1500")]
    [InlineData(45, null, null)]
    public void TheUnlockOfferAsksForTheStarsThePreviousChapterLacks(int stars, string missing, string price)
    {
        // The worked prices: 1 star missing costs 400, 3 cost 1200, and 4 would cost 1600 but stop
        // at 1500; with all 45 there the click opens no dialog.
        BootChapterList(stars);
        Assert.Null(Host.Click("ChapterElement3"));
        Host.RunFrames(30);
        Assert.Equal(missing != null, GameObject.Find("UnlockChapterDialog") != null);
        if (missing != null)
        {
            Assert.Equal(missing, Text("missingStarText"));
            Assert.Equal(price, Text("coinButton/coinText"));
        }
    }

    [Fact]
    public void AChapterOpensByTheUnlockRecordThePreviousChapterPassedOrItsFlag()
    {
        BootLevelList(5);
        // chapters[i] is chapter id i + 1; IsLocked is read again after each change, so the list
        // reflects the new state without being fetched anew.
        var chapters = GameRecord.GetChapterInfos();
        Assert.False(chapters[0].IsLocked || chapters[1].IsLocked);
        Assert.True(chapters[2].IsLocked);
        GameRecord.StarInfo.maxUnlockedChapter = 3;
        Assert.False(chapters[2].IsLocked);
        Assert.True(chapters[3].IsLocked);

        GameRecord.StarInfo.maxUnlockedChapter = 0;
        // Passing order 25, the last of Chapter 1, opens the next chapter; order 24 is not enough.
        GameRecord.MaxPassedLevel = 24;
        Assert.True(chapters[2].IsLocked);
        GameRecord.MaxPassedLevel = 25;
        Assert.False(chapters[2].IsLocked);
        Assert.True(chapters[3].IsLocked);
        // The saved Chapter4 flag opens that chapter alone, with the chapter after it still
        // locked.
        PlayerPrefs.SetInt("Chapter4", 1);
        Assert.False(chapters[3].IsLocked);
        Assert.True(chapters[4].IsLocked);
    }

    [Fact]
    public void TheLevelListOpensUpToTheFirstLevelNotPassedAndTheNextChapterOncePassed()
    {
        BootLevelList(13, 5);
        // Order 14 shows as 9 and is the first not passed, so it is open, and order 15 is locked.
        Assert.Equal("9", Text("LevelElement14/levelText"));
        Assert.False(Locked("LevelElement14"));
        Assert.True(Locked("LevelElement15"));
        // The 5 stars land as 3 on level 6 and 2 on level 7.
        Assert.Equal("5/60", Text("starProgressText"));
        Assert.Equal("2/20", Text("levelProgressText"));

        // With 13 passed the next chapter stays closed and the title is unchanged; with 25 passed
        // the list moves to Chapter 2 and its first cell, order 26.
        Assert.Null(Host.Send("LevelListController", "OnNextChapterClicked", null));
        Host.RunFrames(60);
        Assert.Equal("Chapter 1", Text("titleText"));
        GameRecord.MaxPassedLevel = 25;
        Assert.Null(Host.Send("LevelListController", "OnNextChapterClicked", null));
        Host.RunFrames(60);
        Assert.Equal("Chapter 2", Text("titleText"));
        Assert.NotNull(GameObject.Find("LevelElement26"));
    }

    // The list scrolls to the player's chapter, but is kept within its range: all four chapters fill less than the screen.
    [Fact]
    public void TheChapterListShowsEveryChapterFromTheThirdChapterOn()
    {
        // With 50 passed the player is in chapter id 4, yet the first cell still shows Chapter 1.
        BootLevelList(50);
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(60);
        Assert.Equal("Chapter 1", Text("ChapterElement2/nameText"));
        Assert.Equal("Chapter 3", Text("ChapterElement4/nameText"));
    }

    [Fact]
    public void ADragDownTheLevelListBringsTheChaptersFirstLevels()
    {
        // With 64 passed the list opens on order 65, the last of its chapter, so the chapter's
        // first, order 46, is off screen.
        BootLevelList(64);
        Assert.True(Shown("LevelElement65"));
        Assert.False(Shown("LevelElement46"));
        for (int i = 0; i < 3; i++)
        {
            // Three drags from the top to the bottom of the screen, with no frames between them,
            // carry the list to its top.
            Host.Touch(TouchPhase.Began, 540, 1900);
            Host.Touch(TouchPhase.Moved, 540, 0);
            Host.Touch(TouchPhase.Ended, 540, 0);
        }
        Assert.True(Shown("LevelElement46"));
        Assert.False(Shown("LevelElement65"));
    }

    // A fling carries the list from its last rows to its top in one frame: the rows it leaves hand their elements on.
    [Fact]
    public void AFlingPastAllTheShownRowsReusesTheirElements()
    {
        BootLevelList(64);
        // Setting the content to zero jumps the list from its last rows to its top within one
        // frame.
        GameObject.Find("Canvas/Scroll View").GetComponent<ScrollRect>().content.anchoredPosition = Vector2.zero;
        Host.RunFrames(1);
        Assert.True(Shown("LevelElement46"));
        Assert.False(Shown("LevelElement65"));
        // Only six LevelElement cells exist after the jump, so the rows that left handed theirs to
        // the new rows.
        Assert.Equal(6, GameObject.Find("scrollContent").GetComponentsInChildren<LevelElement>().Length);
    }

    // The tutorial chapter hides its progress bars, yet still sets them before its cells are bound.
    [Fact]
    public void TheTutorialChaptersListBindsItsCells()
    {
        // The video_like notification opens the tutorial chapter's list, whose first cell is order
        // 1.
        GameHost.Boot(notify: "video_like:3");
        Host.RunFrames(60);
        Assert.Equal("Tutorial", Text("titleText"));
        Assert.Null(Host.Click("LevelElement1"));
        Host.RunFrames(60);
        Assert.Equal("Level1", Host.ActiveSceneName);
    }

    [Fact]
    public void AnOpenChaptersFirstLevelIsOpenAheadButALockedOnesIsNot()
    {
        BootLevelList(5);
        PlayerPrefs.SetInt("Chapter3", 1);
        // With the Chapter3 flag set, order 26, that chapter's first, is open, but the next one is
        // not; chapter id 4 has no flag, so its first, order 46, stays locked.
        SceneNavigator.GotoLevelList(true, 26);
        Host.RunFrames(60);
        Assert.False(Locked("LevelElement26"));
        Assert.True(Locked("LevelElement27"));
        SceneNavigator.GotoLevelList(true, 46);
        Host.RunFrames(60);
        Assert.True(Locked("LevelElement46"));
    }

    [Fact]
    public void AnOpenLevelStartsFromTheListAndThePauseDialogLeadsBack()
    {
        BootLevelList(5);
        Assert.Equal("1", Text("LevelElement6/levelText"));
        // Order 7 is not open with 5 passed, so its click keeps the list on screen; order 6
        // starts.
        Assert.Null(Host.Click("LevelElement7"));
        Host.RunFrames(60);
        Assert.Equal("LevelList", Host.ActiveSceneName);
        Assert.Null(Host.Click("LevelElement6"));
        Host.RunFrames(60);
        Assert.Equal("Level6", Host.ActiveSceneName);
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(10);
        Assert.Null(Host.Send("PauseDialog", "OnLevelListClicked", null));
        Host.RunFrames(60);
        Assert.Equal("LevelList", Host.ActiveSceneName);
    }

    // The login reward: not on the first launch, once a calendar day on a later one.
    [Fact]
    public void ALaterLaunchsFirstChapterListOfTheDayGivesTheWelcomeBackCoins()
    {
        BootLevelList(5);
        // Each reopen clears the login flag that BootLevelList set, so the chapter list is free to
        // offer the reward.
        Action reopenChapterList = () =>
        {
            Reg.mIsLogin = false;
            SceneNavigator.GotoChapterList(true);
            Host.RunFrames(150);
        };
        UserStrategy.Launch();
        // After this Launch no panel shows.
        reopenChapterList();
        Assert.Null(GameObject.Find("WelcomeBackPanel"));

        UserStrategy.Launch();
        reopenChapterList();
        // The text's first character is dropped before parsing, and the rest is the coin amount
        // the claim must add.
        string shown = Text("initCountText");
        float coins = GameRecord.CoinsVolume;
        Assert.Null(Host.Send("WelcomeBackPanel", "OnClaimClicked", null));
        Host.RunFrames(120);
        Assert.Equal(coins + int.Parse(shown.Substring(1)), GameRecord.CoinsVolume);

        // Reopened the same day, the list shows no second panel.
        reopenChapterList();
        Assert.Null(GameObject.Find("WelcomeBackPanel"));
    }
}
