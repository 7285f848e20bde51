/*
 * Plays single levels, and the home page's entry into one, through GameHost, checking ink, lines,
 * stars, coins, dialogs and the obstacles' behaviour. Each test boots a level with BootLevel,
 * which fixes the progress and the exact coin balance, then strokes with Stroke, places obstacle
 * prefabs with Place, and checks lines, texts, logs and saved values. Host.Log is swapped for the
 * list in the constructor and swapped back in Dispose, so Logged matches only this test's log
 * lines. Dispose also turns the sound back on in the shared options after the pause test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static GameHost;

public class LevelTests : IDisposable
{
    private readonly List<string> logs = new List<string>();
    /// <summary>
    /// The host's previous logger, kept so Dispose can put it back.
    /// </summary>
    private readonly Action<string> log = Host.Log;

    public LevelTests()
    {
        Host.Log = logs.Add;
    }

    // the pause test turns the sound off in the game's options, a singleton
    public void Dispose()
    {
        Host.Log = log;
        GameOptions.Instance.IsSoundOn = true;
    }

    /// <summary>
    /// Matches a substring, so a test can check a log line by its tail alone.
    /// </summary>
    private bool Logged(string text)
    {
        return logs.Any(line => line.Contains(text));
    }

    // A normal level by its order (scene Level<order> in the first chapters), the one before it passed.
    private static void BootLevel(int level, int coins = 50)
    {
        GameHost.Boot("Level" + level);
        GameRecord.StarInfo = new StarInfos();
        GameRecord.MaxPassedLevel = level - 1;
        GameRecord.CurrentLevel = level;
        // The balance is emptied before adding, so it ends exactly at coins whatever an earlier
        // test left; 200 pays for a hint and 199 does not.
        GameRecord.CostCoins(GameRecord.CoinsVolume);
        GameRecord.AddCoins(coins);
        Host.RunFrames(2);
    }

    // One finger across the screen at height y, 200 px (2 world units) a move.
    private static void Stroke(float x0, float x1, float y)
    {
        Host.Touch(TouchPhase.Began, x0, y);
        Host.RunFrames(2);
        // Moves land every 200 px up to x1 at most; Stroke(200, 800, y) sends moves at 400, 600
        // and 800, which makes three segments.
        for (float x = x0 + 200; x <= x1; x += 200)
        {
            Host.Touch(TouchPhase.Moved, x, y);
            Host.RunFrames(2);
        }
        Host.Touch(TouchPhase.Ended, x1, y);
        Host.RunFrames(5);
    }

    private static int Segments()
    {
        // Counts the enabled BoxCollider2D components under the object named Line, one per 2-unit
        // segment.
        return GameObject.Find("Line").GetComponentsInChildren<BoxCollider2D>().Count(c => c.enabled);
    }

    private static Vector3[] Points(LineRenderer line)
    {
        var points = new Vector3[line.positionCount];
        line.GetPositions(points);
        return points;
    }

    private static GameObject Place(string name)
    {
        // Loads from Resources under Prefabs/Obstacles and instantiates at the prefab's own
        // position.
        return Object.Instantiate(Resources.Load<GameObject>("Prefabs/Obstacles/" + name));
    }

    [Fact]
    public void PlayOnTheHomePageEntersTheLevelWithAFullInkBottle()
    {
        GameHost.BootReturningHome();
        GameRecord.MaxPassedLevel = 5;
        GameRecord.CurrentLevel = 6;
        Host.RunFrames(5);
        Assert.Null(Host.Send("HomeControllerNew", "OnStartClick", null));
        Host.RunFrames(60);
        Assert.Equal("Level" + GameRecord.GetRealLevelId(6), Host.ActiveSceneName);
        // Order 6 is display level 1, and a fresh level shows its full 5000 ml bottle; this level
        // has no hint button at all.
        Assert.Equal("LEVEL 1", Text("LevelUI/NavBar/LevelText"));
        Assert.Equal("5000ml", Text("LevelUI/NavBar/InkText"));
        Assert.Null(GameObject.Find("HintButton"));
    }

    [Fact]
    public void ALineCostsTenInkAUnitAndWakesTheBallButNotInTheNavBar()
    {
        BootLevel(6);
        Stroke(200, 800, 500);
        Assert.Equal(3, Segments());
        // 600 px is 6 world units at 10 ml a unit: 5000 - 60 = 4940.
        Assert.Equal("4940ml", Text("InkText"));
        Assert.True(Logged("+++ GameController_WakeUpBall"));

        // A stroke at height 1900 lies in the nav bar, so it draws no second line and spends no
        // ink.
        Stroke(200, 800, 1900);
        Assert.Single(GameObject.FindGameObjectsWithTag("Line"));
        Assert.Equal("4940ml", Text("InkText"));
    }

    [Fact]
    public void TheInkLimitEndsTheStrokeAndATouchPastItOpensTheReminder()
    {
        BootLevel(6);
        // The limit is set on the painter after the scene starts, so the stroke is cut short at
        // two segments.
        Object.FindObjectOfType<PhysicsLinePainter>().LimitedInk = 30;
        Stroke(200, 800, 500);
        Assert.Equal(2, Segments());
        Assert.Equal("4960ml", Text("InkText"));
        Assert.Equal("30ml", Text("InkLimitRemindDialog/limitedNum"));

        Assert.Null(Host.Send("InkLimitRemindDialog", "OnPlayClicked", null));
        Host.RunFrames(30);
        // A new stroke after the reminder is closed reopens it at once and adds no line.
        Stroke(200, 400, 300);
        Assert.NotNull(GameObject.Find("InkLimitRemindDialog"));
        Assert.Single(GameObject.FindGameObjectsWithTag("Line"));
    }

    // Past display level 20 the hint is drawn as dots; a stroke the ink limit ends across them becomes the hint line.
    [Fact]
    public void AStrokeTheInkLimitEndsAcrossAShownHintIsReplacedByTheHintLine()
    {
        // Order 30 is display level 25, past 20, so the hint shows as dots; 200 coins pay for it.
        BootLevel(30, 200);
        Host.Click("HintButton");
        Host.RunFrames(5);
        Assert.Null(Host.Send("HintRemindDialog", "OnCostButtonClick", null));
        Host.RunFrames(30);
        Object.FindObjectOfType<PhysicsLinePainter>().LimitedInk = 30;
        // A vertical stroke of 4 units (40 ml) over the dots runs past the 30 ml limit.
        Host.Touch(TouchPhase.Began, 390, 760);
        Host.RunFrames(2);
        Host.Touch(TouchPhase.Moved, 390, 960);
        Host.RunFrames(2);
        Host.Touch(TouchPhase.Moved, 390, 1160);
        Host.RunFrames(2);
        Host.Touch(TouchPhase.Ended, 390, 1160);
        Host.RunFrames(5);
        Assert.Null(GameObject.Find("SensitiveZone"));
        // The painted line is gone, and only the hint line remains, with far more than the
        // stroke's segments.
        Assert.True(GameObject.FindGameObjectsWithTag("Line").Single().GetComponentsInChildren<BoxCollider2D>().Length > 10);
    }

    [Fact]
    public void ReachingTheTargetWinsTheLevelWithItsStarsAndOpensTheWinPage()
    {
        BootLevel(6);
        Stroke(200, 400, 500);
        Assert.Null(Host.Contact("Ball", "Target"));
        Host.RunFrames(300);
        // One 2-unit stroke costs 20 ml, within the 100 ml that earns 3 stars.
        Assert.True(Logged("+++ GameController_GameOver won level 6, ink 20, stars 3"));
        Assert.Equal(6, PlayerPrefs.GetInt("new_max_passed_level"));
        Assert.Equal(3, GameRecord.StarInfo.GetLevelStar(6));
        Assert.NotNull(GameObject.Find("WinPageDialog"));
        Assert.True(Reg.isWin);
    }

    [Fact]
    public void TouchingADangerLosesTheLevelAndKeepsTheProgress()
    {
        BootLevel(6);
        Assert.Null(Host.Contact("Ball", "Spikes"));
        Host.RunFrames(300);
        Assert.True(Logged("+++ GameController_GameOver lost level 6"));
        // A loss opens the same WinPageDialog, with Reg.isWin false telling it apart.
        Assert.NotNull(GameObject.Find("WinPageDialog"));
        Assert.False(Reg.isWin);
        Assert.Equal(5, GameRecord.MaxPassedLevel);
    }

    [Fact]
    public void PauseStopsTimeAndItsButtonsResumeRetryToggleTheSoundAndLeave()
    {
        BootLevel(6);
        Stroke(200, 800, 500);
        Assert.Null(Host.Click("PauseButton"));
        Host.RunFrames(5);
        // Pausing freezes time at scale 0, and resuming sets it back to 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.Null(Host.Send("PauseDialog", "OnResumeClicked", null));
        Host.RunFrames(30);
        Assert.Null(GameObject.Find("PauseDialog"));
        Assert.Equal(1f, Time.timeScale);

        Host.Click("PauseButton");
        Host.RunFrames(5);
        bool sound = GameOptions.Instance.IsSoundOn;
        Assert.Null(Host.Send("PauseDialog", "OnSoundClicked", null));
        Assert.Equal(!sound, GameOptions.Instance.IsSoundOn);
        // The toggle is saved as 1 for on and 0 for off.
        Assert.Equal(sound ? 0 : 1, PlayerPrefs.GetInt("game_option_sound_on"));
        Assert.Null(Host.Send("PauseDialog", "OnRetryClicked", null));
        Host.RunFrames(60);
        Assert.Equal("Level6", Host.ActiveSceneName);
        // Retry reloads the scene, so the ink is full again and no line is left.
        Assert.Equal("5000ml", Text("InkText"));
        Assert.Null(GameObject.Find("Line"));

        Host.Click("PauseButton");
        Host.RunFrames(5);
        Assert.Null(Host.Send("PauseDialog", "OnLevelListClicked", null));
        Host.RunFrames(60);
        Assert.Equal("LevelList", Host.ActiveSceneName);
    }

    [Fact]
    public void TheHintCostsCoinsForAnInkFreeLineOrOpensTheShopWithoutThem()
    {
        BootLevel(7, 200);
        Assert.Null(Host.Click("HintButton"));
        Host.RunFrames(5);
        Assert.Null(Host.Send("HintRemindDialog", "OnCostButtonClick", null));
        Host.RunFrames(30);
        // The 200-coin hint takes the whole balance and draws a long line with no ink spent.
        Assert.Equal(0, GameRecord.CoinsVolume);
        Assert.True(Segments() > 10);
        Assert.Equal("5000ml", Text("InkText"));

        BootLevel(7, 199);
        Assert.Null(Host.Click("HintButton"));
        Host.RunFrames(5);
        Assert.NotNull(GameObject.Find("ShopDialog"));
    }

    [Fact]
    public void StarsGoByInkAndAWinNeverLowersTheBestStarsOrTheProgress()
    {
        BootLevel(6);
        var info = GameRecord.GetLevelInfo(6);
        // Ink to stars for level 6: up to 100 ml gives 3, up to 200 ml gives 2, more gives 1.
        Assert.Equal(new[] { 3, 2, 2, 1 }, new[] { 100, 101, 200, 201 }.Select(info.GetStarCount));

        GameRecord.MaxPassedLevel = 10;
        // The level already holds 3 stars and progress is past it, so this win must not lower
        // either.
        GameRecord.StarInfo.UpdateStarInfo(6, 3);
        Stroke(200, 800, 500);
        Stroke(200, 800, 300);
        Host.Contact("Ball", "Target");
        Host.RunFrames(120);
        // Two full strokes spend 60 + 60 = 120 ml, so 2 stars; the saved best stays 3 and the
        // progress stays 10.
        Assert.True(Logged("won level 6, ink 120, stars 2"));
        Assert.Equal(3, GameRecord.StarInfo.GetLevelStar(6));
        Assert.Equal(10, GameRecord.MaxPassedLevel);
    }

    [Fact]
    public void MoversFireSlideAndRiseAndFall()
    {
        BootLevel(6);
        Place("Cannon").transform.Find("muzzleTransform").localPosition = new Vector3(1, 0, 0);
        var slider = Place("MoveHorizontal");
        slider.GetComponent<MoveHorizontal>().to = 1;
        var lift = Place("VerticalTranslate").GetComponent<VerticalTranslate>();
        lift.min = -2;
        lift.max = 2;
        Host.RunFrames(30);
        Assert.Equal(1f, slider.transform.localPosition.x, 3);
        // Between min and max the lift rises at 5 units a second; moved to y 3, above max 2, it
        // turns to fall at 5 within one frame.
        Assert.Equal(new Vector2(0, 5), lift.GetComponent<Rigidbody2D>().velocity);
        lift.transform.position = new Vector3(0, 3, 0);
        Host.RunFrames(1);
        Assert.Equal(new Vector2(0, -5), lift.GetComponent<Rigidbody2D>().velocity);

        Host.RunFrames(169);
        // After 200 frames a bullet from the cannon has travelled to about x 4.2.
        Assert.Equal(4.2f, Object.FindObjectOfType<Bullet>().transform.position.x, 1);
    }

    [Fact]
    public void DangersZonesCoinsAndPortalsActOnTheBall()
    {
        BootLevel(6);
        var danger = Place("DangerChangeable");
        var zone = Place("GravityZone");
        // gravityScale is private, so it is set by reflection to the value the ball should take
        // inside the zone.
        typeof(GravityZone).GetField("gravityScale", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(zone.GetComponent<GravityZone>(), -1f);
        zone.GetComponent<BoxCollider2D>().isTrigger = true;
        var coin = Place("TargetCoin");
        Place("Bounce");
        Place("Portal").GetComponent<CircleCollider2D>().isTrigger = true;
        Host.RunFrames(125);
        Color red;
        ColorUtility.TryParseHtmlString("#E24C4C", out red);
        Assert.True(danger.CompareTag("Danger"));
        // After 125 frames the changeable danger is tagged Danger and tinted red; 120 frames later
        // it is tagged Ground.
        Assert.Equal(red, danger.GetComponent<SpriteRenderer>().color);
        Host.RunFrames(120);
        Assert.True(danger.CompareTag("Ground"));

        Assert.Null(Host.Contact("Ball", "Bounce(Clone)"));
        // A bounce sets the ball's velocity straight up at 12.
        Assert.Equal(new Vector2(0, 12), Ball.Instance.MyRigidBody.velocity);
        Assert.Null(Host.Contact("Ball", "GravityZone(Clone)"));
        Assert.Equal(-1f, Ball.Instance.MyRigidBody.gravityScale);
        Assert.Null(Host.Contact("Ball", "TargetCoin(Clone)"));
        // A collected coin hides its pickup, and the object named Coin rises over the next frames.
        Assert.False(coin.activeSelf);
        float y = GameObject.Find("Coin").transform.position.y;
        Host.RunFrames(20);
        Assert.True(GameObject.Find("Coin").transform.position.y > y);

        Assert.Null(Host.Contact("Ball", "Portal(Clone)"));
        Host.RunFrames(120);
        // A portal contact wins the level as the target does.
        Assert.True(Reg.isWin);
        Assert.NotNull(GameObject.Find("WinPageDialog"));
    }

    [Fact]
    public void OutlinedObstaclesDrawTheirShapes()
    {
        BootLevel(6);
        var polygon = Place("StaticPolygon");
        var outline = new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 2), new Vector2(0, 1) };
        polygon.GetComponent<PolygonCollider2D>().points = outline;
        var rect = Place("DrawRectOutline");
        var joint = Place("DrawDistanceLine");
        joint.transform.position = new Vector3(2, 1, 0);
        Host.RunFrames(2);
        var mesh = polygon.GetComponent<MeshFilter>().mesh;
        var corners = outline.Select(p => (Vector3)p).ToArray();
        Assert.Equal(corners, mesh.vertices);
        // Five corners fan into 5 - 2 = 3 triangles, so 9 indices.
        Assert.Equal(9, mesh.triangles.Length);
        Assert.Equal(corners, Points(polygon.GetComponent<LineRenderer>()));
        // The rect outline's third point is its corner at (-0.5, 0.5).
        Assert.Equal(new Vector3(-0.5f, 0.5f, 0), Points(rect.GetComponent<LineRenderer>())[2]);
        var distance = joint.GetComponent<DistanceJoint2D>();
        // The joint's line runs from the joint's own position to the connected body's position
        // plus its anchor.
        Assert.Equal(new[] { new Vector3(2, 1, 0), (Vector3)(distance.connectedBody.position + distance.connectedAnchor) },
            Points(Object.FindObjectsOfType<LineRenderer>().Single(l => l.name == "Line")));
    }
}
