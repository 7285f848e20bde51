/*
 * Drives whole level scenes through GameHost to check how the level screen joins its parts: a
 * win's recording with the win page's share and playback, the continue page that comes before the
 * win page, the star-fail event on a loss, and the first-play guide and hint hand. Each test boots
 * a level with BootLevel, then feeds touches, contacts and frames, and checks what is shown.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static GameHost;

// What the level screen (GameController) joins: the play's recording, the continue page, the lost star, the guides.
public class LevelJoinTests
{
    /// <summary>
    /// Boot's data is returned so a later call can boot again from it; the stars and progress are
    /// set after Boot, and two frames run so the scene starts with them.
    /// </summary>
    private static string BootLevel(int level, int maxPassed, string data = null)
    {
        data = GameHost.Boot("Level" + level, data);
        GameRecord.StarInfo = new StarInfos();
        GameRecord.MaxPassedLevel = maxPassed;
        GameRecord.CurrentLevel = level;
        Host.RunFrames(2);
        return data;
    }

    // One 60 ml line across the screen at height y.
    private static void Draw(float y)
    {
        Host.Touch(TouchPhase.Began, 200, y);
        Host.RunFrames(2);
        Host.Touch(TouchPhase.Moved, 500, y);
        Host.RunFrames(2);
        Host.Touch(TouchPhase.Moved, 800, y);
        Host.RunFrames(2);
        Host.Touch(TouchPhase.Ended, 800, y);
        Host.RunFrames(5);
    }

    [Fact]
    public void APlayIsRecordedFromItsFirstLineSoTheWinPageSharesAndPlaysItBack()
    {
        BootLevel(12, 11);
        Draw(500);
        Host.Contact("Ball", "Target");
        Host.RunFrames(150);
        Assert.True(Reg.videoRecordStatus);
        Assert.True(File.Exists(Utils.ImageUtil.GetVideoFilePath()));
        Assert.True(Shown("shareContainer"));
        Assert.Null(Host.Send("WinPageDialog", "OnPlaybackClicked", null));
        Host.RunFrames(5);
        Assert.True(Shown("VideoPlayerDialog"));
    }

    [Fact]
    public void FromDisplayLevel20AWinShortOfThreeStarsOpensTheContinuePageFirst()
    {
        // Level 25 is display level 20, since orders count from 6 as display level 1; two lines
        // spend 120 ml, which wins here short of three stars.
        BootLevel(25, 24);
        Draw(500);
        Draw(300);
        Host.Contact("Ball", "Target");
        Host.RunFrames(90);
        Assert.True(Shown("NewMoreSolutionDialog"));
        Assert.False(Shown("WinPageDialog"));
        Assert.Equal(0, GameRecord.continueRetryCount);
        Assert.Null(Host.Send("NewMoreSolutionDialog", "OnSkipButtonClicked", null));
        Host.RunFrames(5);
        Assert.True(Shown("WinPageDialog"));
    }

    [Fact]
    public void ALostLevelTellsTheTargetStar()
    {
        int fails = 0;
        System.Action<AppEvent> count = evt => fails++;
        BootLevel(12, 11);
        // No frames run between adding and removing the listener, so the event must fire inside
        // Contact itself; removing it before the assertion leaves nothing on the shared dispatcher
        // if the count is wrong.
        Reg.EventDispatcher.AddEventListener("show_star_fail", count);
        Host.Contact("Ball", "Spikes");
        Reg.EventDispatcher.RemoveEventListener("show_star_fail", count);
        Assert.Equal(1, fails);
    }

    [Fact]
    public void AFirstPlayShowsItsGuideUntilALineDropsAndTheHintHandShowsOnceUntilDrawing()
    {
        BootLevel(6, 5);
        Assert.True(Shown("Guide_6(Clone)") && Shown("LevelSceneMask(Clone)"));
        Draw(500);
        Assert.False(Shown("Guide_6(Clone)"));

        // With 12 passed, level 12 is a replay, so there is no guide or mask, only the hand on the
        // hint button.
        string data = BootLevel(12, 12);
        Assert.False(Shown("Guide_12(Clone)") || Shown("LevelSceneMask(Clone)"));
        Assert.True(Shown("HintButton/HintGuideHand(Clone)"));
        Host.Touch(TouchPhase.Began, 200, 500);
        Host.RunFrames(2);
        Assert.False(Shown("HintGuideHand(Clone)"));
        // The first boot's data is passed back, so a hand dismissed by a touch stays hidden on the
        // next boot.
        BootLevel(12, 12, data);
        Assert.False(Shown("HintGuideHand(Clone)"));
    }
}
