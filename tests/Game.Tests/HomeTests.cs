/*
 * Drives the home page of a returning player through the host. BootHome sets the passed and
 * current levels and empties the hearts before the first frames, and TapStage taps the stage area.
 * The assertions check heart income from taps, boosts and time away, coin-paid upgrades, the scene
 * Play leads to, the back key, and which stage song plays after a cheer.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

public class HomeTests
{
    // The home page of a returning player who has passed the given display level.
    private static void BootHome(int passedDisplayLevel)
    {
        GameHost.BootReturningHome();
        GameRecord.MaxPassedLevel = GameRecord.TutorialLevelCount + passedDisplayLevel;
        GameRecord.CurrentLevel = GameRecord.MaxPassedLevel + 1;
        // Adding the negative of the current count brings hearts to 0, so gains are measured from
        // zero.
        GameRecord.AddHearts(-GameRecord.HeartCount);
        Host.RunFrames(10);
    }

    private static void TapStage(int taps)
    {
        for (int i = 0; i < taps; i++)
        {
            // The point (540, 1100) lands on the stage; the 6 frames let each tap count before the
            // next one.
            Host.Touch(TouchPhase.Began, 540, 1100);
            Host.Touch(TouchPhase.Ended, 540, 1100);
            Host.RunFrames(6);
        }
    }

    [Fact]
    public void TheHomePageShowsTheCurrentLevelAndTheButtonsItsProgressUnlocks()
    {
        BootHome(8);
        // Having passed display level 8 makes 9 the level to play. At this progress the two
        // upgrade buttons show, while the booster and challenge buttons do not.
        Assert.Equal("9", GameObject.Find("playLevel").GetComponent<Text>().text);
        Assert.NotNull(GameObject.Find("itemUpgradeButton"));
        Assert.NotNull(GameObject.Find("stickmanUpgradeButton"));
        Assert.Null(GameObject.Find("boosterButton"));
        Assert.Null(GameObject.Find("challengeButton"));
    }

    [Fact]
    public void TappingTheStageWinsHeartsAndLevelsTheStageUpAtItsThreshold()
    {
        BootHome(3);
        // This threshold is 30 hearts, as StageThresholdsCostsAndLevelsFollowTheUpgradeRules
        // shows. Five taps leave the stage at level 1; tapping the threshold's count and waiting
        // 200 frames reaches level 2, which is saved as stage_level.
        long threshold = StickUpgradeManager.Instance.GetStageUpgradeHearts(2);
        TapStage(5);
        Assert.True(GameRecord.HeartCount >= 5);
        Assert.Equal(1, StickUpgradeManager.Instance.GetStageLevel());
        TapStage((int)threshold);
        Host.RunFrames(200);
        Assert.Equal(2, StickUpgradeManager.Instance.GetStageLevel());
        Assert.Equal(2, PlayerPrefs.GetInt("stage_level"));
        // The cheers' compliments are gone a little after.
        Host.RunFrames(150);
        Assert.Null(GameObject.Find("complimentPrefab(Clone)"));
    }

    [Fact]
    public void AnUpgradeTakesItsCoinsAndRaisesTheLevelButNotWithoutCoins()
    {
        BootHome(3);
        // Spending every coin first makes the upgrade click do nothing, so the total item level
        // stays 0.
        GameRecord.CostCoins(GameRecord.CoinsVolume);
        Assert.Null(Host.Click("itemUpgradeButton"));
        Assert.Equal(0, StickUpgradeManager.Instance.GetTotalItemUpgradeLevel());

        GameRecord.AddCoins(100);
        // First price, read before upgrading; the five upgrades together spend more than this
        // price.
        float cost = StickUpgradeManager.Instance.GetStageUpgradeCost();
        for (int i = 0; i < 5; i++)
        {
            Assert.Null(Host.Click("itemUpgradeButton"));
            Host.RunFrames(5);
        }
        Assert.Equal(5, PlayerPrefs.GetInt("stage_item_level"));
        Assert.True(GameRecord.CoinsVolume < 100 - cost);
        Host.RunFrames(120);
        // After the five item upgrades, the StageItemUpgradedDialog appears within 120 frames.
        Assert.NotNull(GameObject.Find("StageItemUpgradedDialog"));
    }

    [Fact]
    public void TheUpgradedDialogShowsASpriteAtItsOwnSize()
    {
        BootHome(3);
        Sprite sprite = Sprite.Create(new Texture2D(120, 80), new Rect(0, 0, 120, 80), Vector2.zero);
        DialogUtil.ShowDialogWithContext("StageItemUpgradedDialog", new StageItemUpgradedDialogContext(null, sprite, "REWARD", "RARE", null));
        Host.RunFrames(5);
        // The image's sizeDelta takes the sprite's 120 × 80 rect.
        Assert.Equal(new Vector2(120, 80), GameObject.Find("StageItemUpgradedDialog/image").GetComponent<RectTransform>().sizeDelta);
    }

    [Fact]
    public void TheBoostGivesHeartsForItsTimeThenEnds()
    {
        BootHome(12);
        // The booster shows at display level 12. It adds more than 20 hearts over the first 600
        // frames; once it has ended, fewer than 10 come in the same span.
        Assert.Null(Host.Click("boosterButton"));
        Host.RunFrames(10);
        float start = GameRecord.HeartCount;
        Host.RunFrames(60 * 10);
        Assert.True(GameRecord.HeartCount > start + 20);
        Host.RunFrames(60 * 25);
        float ended = GameRecord.HeartCount;
        Host.RunFrames(60 * 10);
        Assert.True(GameRecord.HeartCount - ended < 10);
    }

    [Fact]
    public void AfterTimeAwayTheWelcomeBackDialogGivesTheOfflineHearts()
    {
        GameHost.BootReturningHome();
        // A quit 1200 seconds back makes the dialog show within 180 frames. Claiming pays hearts,
        // and the video after a claim pays nothing more.
        PlayerPrefs.SetInt("last_quit_time", TimeUtil.GetCurentUnixTimeStamp() - 1200);
        GameRecord.AddHearts(-GameRecord.HeartCount);
        Host.RunFrames(60 * 3);
        Assert.NotNull(GameObject.Find("WelcomeBackStageDialog"));
        Assert.Null(Host.Send("WelcomeBackStageDialog", "OnClaimClicked", null));
        Assert.True(GameRecord.HeartCount > 0);
        float claimed = GameRecord.HeartCount;
        Assert.Null(Host.Send("WelcomeBackStageDialog", "OnVideoClicked", null));
        Host.RunFrames(5);
        Assert.Equal(claimed, GameRecord.HeartCount);
    }

    [Fact]
    public void PlayLeavesForTheCurrentLevelsScene()
    {
        BootHome(2);
        Assert.Null(Host.Send("HomeControllerNew", "OnStartClick", null));
        Host.RunFrames(30);
        // The scene name is Level plus the real id of the current level, not its display number.
        Assert.Equal("Level" + GameRecord.GetRealLevelId(GameRecord.CurrentLevel), Host.ActiveSceneName);
    }

    [Fact]
    public void BackClosesAnOpenDialogAndOtherwiseQuitsRememberingTheQuitTime()
    {
        BootHome(2);
        // The first Escape only closes the open shop dialog. The second quits and stores
        // last_quit_time, within 5 seconds of now.
        Assert.Null(Host.Send("HomeControllerNew", "OnBottleShopClicked", null));
        Host.RunFrames(5);
        Assert.NotNull(GameObject.Find("InkBottlesShopDialog"));
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(5);
        Assert.Null(GameObject.Find("InkBottlesShopDialog"));
        Assert.False(Host.HasQuit);

        Host.PressKey(KeyCode.Escape);
        Assert.True(Host.HasQuit);
        Assert.True(TimeUtil.GetCurentUnixTimeStamp() - PlayerPrefs.GetInt("last_quit_time") < 5);
    }

    [Fact]
    public void StageThresholdsCostsAndLevelsFollowTheUpgradeRules()
    {
        BootHome(3);
        var manager = StickUpgradeManager.Instance;
        // Stage level 0 needs no hearts and level 2 needs 30. A level past the table needs
        // long.MaxValue, which no heart count reaches.
        Assert.Equal(0, manager.GetStageUpgradeHearts(0));
        Assert.Equal(30, manager.GetStageUpgradeHearts(2));
        Assert.Equal(long.MaxValue, manager.GetStageUpgradeHearts(manager.GetStageLevels().Length + 1));

        float first = manager.GetStageUpgradeCost();
        // Stereo upgrades return false four times and true on the fifth. The price is then the
        // first price × 1.1^5, and a tap gives 2 hearts.
        for (int i = 1; i < 5; i++)
        {
            Assert.False(manager.UpgradeItem(StickUpgradeType.Stereo));
        }
        Assert.True(manager.UpgradeItem(StickUpgradeType.Stereo));
        Assert.Equal(first * Mathf.Pow(1.1f, 5), manager.GetStageUpgradeCost(), 3);
        Assert.Equal(2f, manager.GetHeartCountPerTap(), 3);
        // A Stickman upgrade returns false yet raises hearts per tap by 4%, from 2 to 2.08.
        Assert.True(manager.UpgradeItem(StickUpgradeType.Stickman) == false);
        Assert.Equal(2f * 1.04f, manager.GetHeartCountPerTap(), 3);
    }

    // A cheer plays the song's high part (here a minute long); some 20 s after the last cheer the stage song is back,
    // and the high part's third part does not start over it.
    [Fact]
    public void AfterACheerTheStageSongGoesBackToNormalAlone()
    {
        GameHost.BootReturningHome(scene: "Splash");
        GameOptions.Instance.IsMusicOn = true;
        // The 60 s clip makes the high part a minute long, and the 820 frames carry Splash over to
        // home. The 20 taps start stageSong2; 3900 frames later stageSong plays and stageSong3
        // does not.
        GameObject.Find("AudioManager/stageSong2").GetComponent<AudioSource>().clip.length = 60f;
        Host.RunFrames(820);
        TapStage(20);
        Assert.True(GameObject.Find("AudioManager/stageSong2").GetComponent<AudioSource>().isPlaying);
        Host.RunFrames(60 * 65);
        Assert.True(GameObject.Find("AudioManager/stageSong").GetComponent<AudioSource>().isPlaying);
        Assert.False(GameObject.Find("AudioManager/stageSong3").GetComponent<AudioSource>().isPlaying);
    }
}
