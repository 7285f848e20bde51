/*
 * Tests the home page's stage status dialog and its stickman showcase and entry through the
 * simulated game host. BootHome boots a returning player's home, writes progress and hearts into
 * the game's statics, can mark a rare stickman as just won, and then runs frames so the page
 * reacts. Each test then sends messages, clicks or presses keys, runs frames and checks texts and
 * which objects exist. The last test keeps the data string from its first boot and feeds it to a
 * second boot after Host.Quit, so a choice is checked across a reboot.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameHost;

public class ShowcaseTests
{
    // The home page of a returning player who has passed display level 8 (the stickman entry shows from 6);
    // rare: the rare stickman just won, as the lucky spin leaves it for the home page.
    private static string BootHome(string data = null, int rare = -1)
    {
        data = GameHost.BootReturningHome(data);
        GameRecord.MaxPassedLevel = GameRecord.TutorialLevelCount + 8;
        GameRecord.CurrentLevel = GameRecord.MaxPassedLevel + 1;
        // Adding the difference leaves exactly 12 hearts whatever the boot left: 5 hearts gives
        // AddHearts(7). These 12 show in "12 / 30 Fans".
        GameRecord.AddHearts(12 - GameRecord.HeartCount);
        if (rare >= 0)
        {
            // The index picks from GetRareStickmanItems; index 1 is the ninja the showcase test
            // expects. All three steps come before RunFrames, so the home page finds the winner,
            // its unlock and the flag together.
            Reg.rareStickmanItem = StickUpgradeManager.Instance.GetRareStickmanItems()[rare];
            StickUpgradeManager.Instance.UnlockStickman(Reg.rareStickmanItem.id);
            Reg.isShowStickmanShowcaseDialog = true;
        }
        Host.RunFrames(10);
        return data;
    }

    [Fact]
    public void TheStageStatusShowsTheNextStageAndItsFansAndTheBackKeyClosesIt()
    {
        BootHome();
        Assert.Null(Host.Send("HomeControllerNew", "OnStageStatusClicked", null));
        Host.RunFrames(30);
        Assert.Equal("Stage 1!", Text("currentStageText"));
        Assert.Equal("Stage 2!", Text("nextStageText"));
        Assert.Equal("12 / 30 Fans", Text("nextStageHeartsText"));
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(5);
        Assert.Null(GameObject.Find("StageShowcaseDialog"));
        Assert.Equal("HomeNew", Host.ActiveSceneName);
        Assert.False(Host.HasQuit);
    }

    [Fact]
    public void ARareStickmanWonOpensTheShowcaseWithItUnlockedAndTheCloseButtonClosesIt()
    {
        BootHome(rare: 1);
        Assert.Equal("ninja", Text("rareStickmanText"));
        // GameObject.Find returns null for inactive objects too, so null here means the ninja's
        // lock image is gone or hidden.
        Assert.Null(GameObject.Find("ninja/lockImage"));
        Assert.NotNull(GameObject.Find("cowboy/lockImage"));
        Assert.Null(Host.Click("StickmanShowcaseDialog/dialogContainer/closeButton"));
        Host.RunFrames(5);
        Assert.Null(GameObject.Find("StickmanShowcaseDialog"));
    }

    [Fact]
    public void ChoosingAnUnlockedStickmanPutsItOnTheStageAfterARebootTooButNotALockedOne()
    {
        string data = BootHome();
        StickUpgradeManager.Instance.UnlockStickman(StickUpgradeManager.Instance.GetRareStickmanItems()[0].id);
        Assert.Null(Host.Send("HomeControllerNew", "OnStickmanEntryClicked", null));
        Host.RunFrames(30);
        // The two Click results differ: sunglasses, not unlocked here, gives non-null, and cowboy
        // gives null.
        Assert.NotNull(Host.Click("sunglasses"));
        Assert.Null(Host.Click("cowboy"));
        Host.RunFrames(5);
        Assert.NotNull(GameObject.Find("positionStickman/stickmanArray4(Clone)"));
        Host.Quit();

        // Booting with the saved data string checks the chosen stickman was persisted, not just
        // held in memory.
        BootHome(data);
        Assert.Equal(1, PlayerPrefs.GetInt("stage_selected_stickman_id"));
        Assert.NotNull(GameObject.Find("positionStickman/stickmanArray4(Clone)"));
    }
}
