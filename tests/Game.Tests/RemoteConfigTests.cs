/*
 * Boots the game with a remote_config.json written into a new data folder, then checks that two of
 * its values change play. A hide_stickman_stage flag sends the launch to the Home scene. A
 * community freeWatchLevel lets the win page open the community without charge. Both tests go
 * through BootWithRemoteConfig, which writes the file before the first boot, so it is already in
 * the folder when the game starts.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// What the phone was sent (remote_config.json in the data folder) reaches the game through PlatformUtils.
public class RemoteConfigTests
{
    /// <summary>
    /// Returns the folder so a test can boot a second scene over the same data. The 200 frames let
    /// the boot finish its start-up before any assert runs.
    /// </summary>
    static string BootWithRemoteConfig(string json)
    {
        string folder = GameHost.NewDataFolder();
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "remote_config.json"), json);
        GameHost.Boot(dataFolder: folder);
        Host.RunFrames(200);
        return folder;
    }

    [Fact]
    public void HidingTheStageBootsTheHomeSceneWhoseBallEndsTheLaunchAnimation()
    {
        BootWithRemoteConfig("{\"hide_stickman_stage\": true}");
        Assert.Equal("Home", Host.ActiveSceneName);
        var ball = GameObject.Find("HomeBall");

        // Contact returns null when nothing fails. After touching Ground the ball still moves
        // faster than 100 and stays active; it is switched off only once it reaches Finish.
        Assert.Null(Host.Contact("HomeBall", "Ground"));
        Assert.True(ball.GetComponent<Rigidbody2D>().velocity.x > 100f);
        Assert.True(ball.activeInHierarchy);
        Assert.Null(Host.Contact("HomeBall", "Finish"));
        Assert.False(ball.activeInHierarchy);

        Host.Send("HomeControllerNew", "OnStartClick", null);
        Host.RunFrames(60);
        Assert.Equal("Level" + GameRecord.CurrentLevel, Host.ActiveSceneName);
    }

    [Fact]
    public void TheSentFreeWatchLevelOpensTheCommunityFromTheWinPageWithoutPaying()
    {
        string folder = BootWithRemoteConfig("{\"config\": {\"community\": {\"freeWatchLevel\": 30}}}");
        // The second boot reuses the folder, so the sent freeWatchLevel of 30 still holds in
        // Level30.
        GameHost.Boot("Level30", folder);
        Host.RunFrames(2);
        GameRecord.CurrentLevel = 30;
        // yesterday's three community visits leave today's three
        PlayerPrefs.SetInt("us_visit_community_count", 3);
        PlayerPrefs.SetInt("us_visit_community_time", Utils.TimeUtil.GetCurentUnixTimeStamp() - 86400);
        DialogUtil.ShowDialogWithContext("WinPageDialog",
            new WinPageDialogContext(true, 150, 0, 2, true, false, false, GiftType.None, null));
        Host.RunFrames(120);
        Assert.Null(Host.Send("WinPageDialog", "OnGetMoreSolutionClicked", null));
        Host.RunFrames(10);
        // display level 25 is past the default free level 20, where watching costs
        Assert.Null(GameObject.Find("WatchPlayBackDialog"));
        // Opening the community used one of today's three visits, so 3 - 1 = 2 remain, and no
        // WatchPlayBackDialog asked for payment.
        Assert.Equal(2, UserStrategy.GetRemainingVisitCommunityCount());
    }
}
