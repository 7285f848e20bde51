/*
 * Checks GameRecord's level bookkeeping on a freshly booted game. It covers the level config's
 * numbering around the 5 tutorial levels, star records and the coins a result pays, the best
 * passed level a win saves, and the challenge level list and unlock point.
 */
using UnityEngine;
using Xunit;

public class GameRecordTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test boots anew and starts from empty
    /// star info.
    /// </summary>
    public GameRecordTests()
    {
        GameHost.Boot();
        GameRecord.StarInfo = new StarInfos();
    }

    [Fact]
    public void TheLevelConfigOrdersChaptersAfterTheTutorial()
    {
        // Real level 6 is the first after the tutorial: display level 1, in chapter 2, named
        // L001_006. Level 86 lies past the 85 levels and gives id 0.
        Assert.Equal(5, GameRecord.TutorialLevelCount);
        Assert.Equal(85, GameRecord.MaxLevelCount);
        Assert.True(GameRecord.IsTutorialLevel(5));
        Assert.Equal(1, GameRecord.GetDisplayLevel(6));
        Assert.Equal(2, GameRecord.GetChapterByLevel(6).id);
        Assert.Equal(26, GameRecord.GetChapterByLevel(26).startLevel);
        // Order and real id round-trip for level 26, the start of its own chapter.
        Assert.Equal(26, GameRecord.GetOrderById(GameRecord.GetRealLevelId(26)));
        Assert.Equal("L001_006", GameRecord.GetLevelName(6));
        Assert.Equal(0, GameRecord.GetRealLevelId(86));
    }

    [Fact]
    public void StarsKeepTheBestResultAndRewardOnlyTheImprovement()
    {
        GameRecord.CurrentLevel = 30;
        // The later, lower result of 1 star does not replace the 2 already held.
        GameRecord.StarInfo.UpdateStarInfo(30, 2);
        GameRecord.StarInfo.UpdateStarInfo(30, 1);
        Assert.Equal(2, GameRecord.StarInfo.GetLevelStar(30));
        Assert.Equal(2, GameRecord.StarInfo.GetChapterStar(3) - GameRecord.StarInfo.GetLevelStar(31) * 0
            - SumOtherLevels(3, 30));
        // Level 30 is in chapter 3, so the base is BASIC_COINS_REWARDED plus two chapter steps. A
        // 3-star result over the held 2 pays 40% of that base, and a 2-star result, no better,
        // pays 0.
        int basic = GameRecord.BASIC_COINS_REWARDED + (3 - 1) * GameRecord.MORE_COINS_REWARDED_EVERY_CHAPTER;
        Assert.Equal(basic * (100 - 60) / 100, GameRecord.GetRewardCoins(3));
        Assert.Equal(0, GameRecord.GetRewardCoins(2));

        // past the last level the reward is that of the last chapter
        GameRecord.CurrentLevel = GameRecord.MaxLevelCount + 1;
        // There the whole base of the last chapter is paid, with no star share taken off.
        int lastChapter = GameRecord.ChapterInfos[GameRecord.ChapterInfos.Count - 1].id;
        Assert.Equal(GameRecord.BASIC_COINS_REWARDED + (lastChapter - 1) * GameRecord.MORE_COINS_REWARDED_EVERY_CHAPTER,
            GameRecord.GetRewardCoins(3));
    }

    private static int SumOtherLevels(int chapterId, int except)
    {
        int sum = 0;
        var chapter = GameRecord.ChapterInfos[chapterId - 1];
        // Adds up the chapter's levels from startLevel to GetLastLevel inclusive, leaving out
        // except.
        for (int level = chapter.startLevel; level <= chapter.GetLastLevel(); level++)
        {
            sum += level == except ? 0 : GameRecord.StarInfo.GetLevelStar(level);
        }
        return sum;
    }

    [Fact]
    public void AWinRaisesTheBestPassedLevelOnlyAndIsSaved()
    {
        GameRecord.MaxPassedLevel = 10;
        GameRecord.CurrentLevel = 8;
        // A win on level 8, below the best of 10, leaves the best alone. A win on 11 raises it and
        // saves both the best and the current level to PlayerPrefs.
        GameRecord.Win(8);
        Assert.Equal(10, GameRecord.MaxPassedLevel);
        GameRecord.CurrentLevel = 11;
        GameRecord.Win(11);
        Assert.Equal(11, GameRecord.MaxPassedLevel);
        Assert.Equal(11, PlayerPrefs.GetInt("new_max_passed_level"));
        Assert.Equal(11, PlayerPrefs.GetInt("new_current_level"));
    }

    [Fact]
    public void TheChallengeLevelListHoldsEveryLevelOfTheChallenge()
    {
        // The list holds the challenge's levels only while mIsChallenge is set.
        SceneNavigator.mIsChallenge = true;
        ChallengeInfos.Instance.StartChallenge(1);
        Assert.Equal(ChallengeInfos.Instance.currentChallenge.GetLevelCount(), GameRecord.getAvailableLevelsInfos().Count);
        SceneNavigator.mIsChallenge = false;
    }

    [Fact]
    public void ChallengeModeUnlocksSixtyLevelsAfterTheTutorial()
    {
        // The unlock lies at 60 levels past the tutorial: 59 is not enough, and 60 is.
        GameRecord.MaxPassedLevel = GameRecord.TutorialLevelCount + 59;
        Assert.False(UserStrategy.IsChallengeUnlocked());
        GameRecord.MaxPassedLevel = GameRecord.TutorialLevelCount + 60;
        Assert.True(UserStrategy.IsChallengeUnlocked());
    }
}
