/*
 * Drives single components and the video dialog in a booted game: VideoPlayerDialog through
 * PlatformUtils.PlayVideo, FrameTimer, FollowBall, CameraSmoothlyMove, SpawnEnemy with MoveEnemy,
 * and BalanceManager. Most tests build bare GameObjects in the Components scene, wire them by
 * their public fields and methods, then run frames and read positions, counts and saved values.
 * The worked timings rest on one host frame being 1/60 s.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class RemainingComponentsTests
{
    // a part of the open video dialog (the guide video dialog of a first launch has parts of the same names)
    static T Part<T>(string path) where T : Component
    {
        // A missing object yields null rather than an exception, so a test can assert that a part
        // is absent.
        var part = GameObject.Find("VideoPlayerDialog/bgTransform/" + path);
        return part == null ? null : part.GetComponent<T>();
    }

    // The win page plays a community play (or the player's own) through PlatformUtils.PlayVideo.
    [Fact]
    public void TheVideoDialogPlaysPausesSeeksAndCloses()
    {
        GameHost.Boot();
        Host.RunFrames(120);
        // The two-minute boot settles first, so the dialog found is the one this call opens.
        PlatformUtils.PlayVideo("file:///tmp/play.mp4");
        Host.RunFrames(2);
        var player = Part<VideoPlayer>("videoPlayer");
        var texture = player.targetTexture;
        Assert.Equal("file:///tmp/play.mp4", player.url);
        Assert.True(player.isPlaying);
        // Once playing, the loading image is gone and the big play button stays hidden until a
        // pause.
        Assert.Null(Part<Image>("loadingObject"));

        Host.RunFrames(90);
        Assert.Equal("00:01 / 00:10", Part<Text>("bottomTransform/timeText").text);
        Assert.Null(Part<Button>("bigPlayButton"));
        Host.Send("VideoPlayerDialog", "OnPlayClicked", null);
        Assert.False(player.isPlaying);
        Assert.NotNull(Part<Button>("bigPlayButton"));

        // The slider works in seconds, so 7 seeks to 00:07 of the 10-second clip.
        Part<Slider>("bottomTransform/slider").value = 7f;
        Host.Send("VideoPlayerDialog", "OnSliderValueChanged", null);
        Host.Send("VideoPlayerDialog", "OnPlayClicked", null);
        Host.RunFrames(1);
        Assert.Equal("00:07 / 00:10", Part<Text>("bottomTransform/timeText").text);

        Host.Send("VideoPlayerDialog", "OnCloseClicked", null);
        Host.RunFrames(20);
        Assert.Null(GameObject.Find("VideoPlayerDialog"));
        // its screen-sized texture goes with it
        Assert.True(texture == null);
    }

    [Fact]
    public void TheSliderIsIgnoredUntilTheVideoIsPreparedAndTheEndClosesTheDialog()
    {
        GameHost.Boot();
        Host.RunFrames(120);
        PlatformUtils.PlayVideo("file:///tmp/play.mp4");
        Part<Slider>("bottomTransform/slider").value = 0.5f;
        Host.Send("VideoPlayerDialog", "OnSliderValueChanged", null);
        // The video is not prepared yet, so the seek is dropped and the time stays 0.
        Assert.Equal(0, Part<VideoPlayer>("videoPlayer").time);

        Host.RunFrames(2);
        // Seeking to 9.9 s of 10 lets the clip end within 30 frames, and its end closes the
        // dialog.
        Part<Slider>("bottomTransform/slider").value = 9.9f;
        Host.Send("VideoPlayerDialog", "OnSliderValueChanged", null);
        Host.RunFrames(30);
        Assert.Null(GameObject.Find("VideoPlayerDialog"));
    }

    [Fact]
    public void FrameTimerTicksWhileRunningAndNotWhilePausedOrDead()
    {
        GameHost.Boot("Components");
        var timer = new GameObject("timer").AddComponent<FrameTimer>();
        int ticks = 0;
        float time = 0f;
        timer.onFrameUpdated = frameTime => ticks++;
        timer.onTimeUpdated = (dt, frameTime) => time += dt;
        timer.ChangeFrameTime(0.1f);
        Host.RunFrames(10);
        // Before Play no frame ticks, even with a frame time set.
        Assert.Equal(0, ticks);

        timer.Play();
        Host.RunFrames(33);
        Assert.Equal(5, ticks);
        // 33 frames of 1/60 s sum to 0.55 s, holding five whole 0.1 s frames.
        Assert.Equal(0.55f, time, 3);
        timer.Pause();
        Host.RunFrames(30);
        timer.Resume();
        timer.SetAliveTo(false);
        Host.RunFrames(30);
        // Neither the pause nor the timer set dead adds ticks.
        Assert.Equal(5, ticks);
    }

    [Fact]
    public void FollowBallAndCameraSmoothlyMoveFollowTheirTargetOnTheFreeAxes()
    {
        GameHost.Boot("Components");
        var ball = new GameObject("ball");
        var follower = new GameObject("follower").AddComponent<FollowBall>();
        follower.SetMoveOffset(1f, 2f);
        follower.SetIsMoveY(false);
        follower.StartFollowing(ball.transform);
        ball.transform.position = new Vector3(3f, 4f, 0f);
        Host.RunFrames(1);
        // The offset is added on x only: 3 + 1 = 4; y is not followed and stays 0.
        Assert.Equal(new Vector3(4f, 0f, 0f), follower.transform.position);
        follower.StopFollowing();
        ball.transform.position = new Vector3(8f, 4f, 0f);
        Host.RunFrames(1);
        Assert.Equal(4f, follower.transform.position.x);

        var to = new GameObject("to");
        to.transform.position = new Vector3(2f, 5f, 0f);
        var mover = new GameObject("mover").AddComponent<CameraSmoothlyMove>();
        mover.transform.position = new Vector3(0f, 0f, -10f);
        bool stopped = false;
        mover.StartMoving(ball, to, 2f, () => stopped = true);
        // StartMoving first puts the camera on the ball, keeping its own z of -10.
        Assert.Equal(new Vector3(8f, 4f, -10f), mover.transform.position);
        Host.RunFrames(30);
        // After 0.5 s it has not started to move, as it is still waiting.
        Assert.Equal(new Vector3(8f, 4f, -10f), mover.transform.position);
        Host.RunFrames(90);
        Assert.True(stopped);
        Assert.False(mover.IsMoving());
        // By 2 s the callback has run and the camera rests within 0.02 of the target.
        Assert.True((mover.transform.position - new Vector3(2f, 5f, -10f)).magnitude < 0.02f);

        // a second move waits out its delay again before it moves
        mover.StartMoving(ball, to, 2f, () => stopped = true);
        Host.RunFrames(30);
        Assert.Equal(new Vector3(8f, 4f, -10f), mover.transform.position);
        Assert.True(mover.IsMoving());
    }

    [Fact]
    public void TheSpawnerHandsItsPathToTheTestEnemyWhichTellsItsDelegateWhenItIsGone()
    {
        GameHost.Boot("Components");
        var a = new GameObject("a");
        a.transform.position = new Vector3(1f, 0f, 0f);
        var b = new GameObject("b");
        b.transform.position = new Vector3(1f, 1f, 0f);
        var enemy = new GameObject("enemy");
        enemy.AddComponent<MoveEnemy>();
        GameObject gone = null;
        enemy.AddComponent<EnemyDestructionDelegate>().enemyDelegate = e => gone = e;
        var spawner = new GameObject("spawner").AddComponent<SpawnEnemy>();
        spawner.waypoints = new[] { a, b };
        spawner.testEnemyPrefab = enemy;

        Host.RunFrames(1);
        // On the first frame the spawner hands over its own waypoints array, the same reference,
        // not a copy.
        Assert.Same(spawner.waypoints, enemy.GetComponent<MoveEnemy>().waypoints);
        Host.RunFrames(150);
        // When the enemy is destroyed its delegate receives it, and it can no longer be found by
        // name.
        Assert.Same(enemy, gone);
        Assert.Null(GameObject.Find("enemy"));
    }

    [Fact]
    public void BalanceManagerKeepsTheStarsItIsGiven()
    {
        GameHost.Boot("Components");
        int before = BalanceManager.StarCount;
        BalanceManager.AddStars(3);
        Assert.Equal(before + 3, BalanceManager.StarCount);
        // The new total is saved under balance_star_count at once.
        Assert.Equal(before + 3, PlayerPrefs.GetInt("balance_star_count"));
    }
}
