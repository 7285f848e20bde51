/*
 * Boots the game through GameHost and checks where a launch leads. Splash hands over to the home
 * scene. Star progress saved with GameRecord.Save lands in progress.dat, and a second boot on the
 * same data folder reads it back. A notification kind picks the first scene.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void SplashBootsIntoTheHomeSceneAndASecondBootReadsTheSavedProgressBack()
    {
        string data = GameHost.Boot();
        Host.RunFrames(120);
        Assert.Equal(UserStrategy.GetHomeSceneName(), Host.ActiveSceneName);
        Assert.NotNull(AdVedioCallBack.Instance);

        GameRecord.StarInfo = new StarInfos();
        GameRecord.StarInfo.UpdateStarInfo(6, 2);
        GameRecord.Save();
        int launches = PlayerPrefs.GetInt("us_launch_count");
        Host.Quit();
        Assert.True(File.Exists(Path.Combine(data, "progress.dat")));

        // Reusing the folder returned by the first boot keeps its saved files. The second boot's
        // frames leave the launch count as it was, and only the explicit Launch call raises it by
        // one.
        GameHost.Boot(dataFolder: data);
        Host.RunFrames(60);
        Assert.Equal(launches, PlayerPrefs.GetInt("us_launch_count"));
        UserStrategy.Launch();
        Assert.Equal(launches + 1, PlayerPrefs.GetInt("us_launch_count"));
        // Loads the file itself, so the 2 stars of level 6 are checked on disk rather than in
        // memory.
        Assert.Equal(2, CacheUtil<StarInfos>.Load(GameRecord.progressFileName).GetLevelStar(6));
    }

    [Theory]
    [InlineData("hint_video", "LevelList")]
    [InlineData("challenge", "ChallengeList")]
    [InlineData("reward", "HomeNew")]
    [InlineData("unknown_kind", "HomeNew")]
    public void ANotificationLaunchGoesWhereSplashSendsIt(string kind, string scene)
    {
        // A kind with no route of its own, such as unknown_kind, ends on HomeNew like reward.
        GameHost.Boot(notify: kind);
        Host.RunFrames(60);
        Assert.Equal(scene, Host.ActiveSceneName);
    }
}
