/*
 * Drives challenge mode through the host. OpenList boots through the challenge notification
 * straight into the list, Pick taps a cell to start that challenge's level, and Hit reports a
 * contact of ChallengeBall with a named part, then lets frames pass. GameHost.Text reads what the
 * screen shows. The scores traced here give 3 for the pole, 2 for the head and 1 for the body, and
 * consecutive pole hits (Perfect) pay 3 times the streak length. Challenge 5 is the endless one,
 * whose timed end opens a revive dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameHost;

public class ChallengeTests
{

    // The challenge list as the challenge notification opens it; best: the endless challenge's best score.
    private static void OpenList(int best = 0)
    {
        GameHost.Boot(notify: "challenge");
        // Set before the frames run so the list builds its cells with this best score.
        CPlayerPrefs.SetInt("challenge_max_score_5", best);
        Host.RunFrames(60);
    }

    // Picks the list's cell of the challenge (ids 1..5 in list order), as a tap on it does.
    private static void Pick(int challengeId)
    {
        // Cells sit under scrollContent in challenge order, so child index challengeId - 1 is that
        // challenge's cell.
        var cell = GameObject.Find("scrollContent").transform.GetChild(challengeId - 1);
        cell.GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(60);
    }

    private static string Progress(int challengeId)
    {
        // The cell's progressText holds what the assertions below expect, such as "Challenge 1/2"
        // or "Best: 42".
        return GameObject.Find("scrollContent").transform.GetChild(challengeId - 1).Find("progressText").GetComponent<Text>().text;
    }

    private static void Hit(string part, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            // A non-null result from Contact fails the test; the 60 frames after each hit let the
            // score and the target's move settle before the next one.
            Assert.Null(Host.Contact("ChallengeBall", part));
            Host.RunFrames(60);
        }
    }

    // A hit starts the timer; its time (10 s on the first hits) runs out and the ball lands on the floor.
    private static void TimeOutOnTheFloor()
    {
        // The floor contact comes only after the 610 frames, once the timer has expired; the 30
        // frames after it let the end appear.
        Hit("pole");
        Host.RunFrames(610);
        Assert.Null(Host.Contact("ChallengeBall", "Floor"));
        Host.RunFrames(30);
    }

    [Fact]
    public void TheHomeChallengeButtonOpensTheListWithEachChallengesProgress()
    {
        GameHost.Boot();
        Host.RunFrames(120);
        CPlayerPrefs.SetInt("challenge_max_score_5", 42);
        // Send calls the handler on HomeControllerNew directly, as a tap on the home challenge
        // button would. The 42 set just before shows as the endless cell's best.
        Assert.Null(Host.Send("HomeControllerNew", "OnChallengeClicked", null));
        Host.RunFrames(60);
        Assert.Equal("ChallengeList", Host.ActiveSceneName);
        Assert.Equal(5, GameObject.Find("scrollContent").GetComponentsInChildren<ChallengeCell>().Length);
        Assert.Equal("WARM UP", Text("nameText"));
        Assert.Equal("Challenge 1/2", Progress(1));
        Assert.Equal("Best: 42", Progress(5));

        // Escape on the list goes back to whichever scene UserStrategy names as home.
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(60);
        Assert.Equal(UserStrategy.GetHomeSceneName(), Host.ActiveSceneName);
    }

    [Fact]
    public void APickedChallengeLaunchesOnATouchAndScoresByThePartHitWithTheNextTargetOnTheOtherSide()
    {
        OpenList();
        // Clicking a ChallengeCell clone starts challenge 1, whose level scene is Level9101, with
        // the target first placed at x = 3.
        Assert.Null(Host.Click("ChallengeCell(Clone)"));
        Host.RunFrames(60);
        Assert.Equal("Level9101", Host.ActiveSceneName);
        Assert.Equal("Warm Up", Text("titleText"));
        Assert.Equal(3f, GameObject.Find("Target(Clone)").transform.position.x);

        // A tap on the pause dialog does not launch the ball once the game resumes.
        Assert.Null(Host.Click("pauseButton"));
        Host.Touch(TouchPhase.Began, 540, 960);
        Host.Touch(TouchPhase.Ended, 540, 960);
        Assert.Null(Host.Send("PauseDialog", "OnResumeClicked", null));
        Host.RunFrames(30);
        // Zero velocity 30 frames after resuming shows that the touch made while paused was not
        // held over as a launch.
        Assert.Equal(Vector2.zero, ChallengeBall.Instance.MyRigidBody.velocity);

        Host.Touch(TouchPhase.Began, 540, 960);
        Host.Touch(TouchPhase.Ended, 540, 960);
        // A fresh touch launches the ball at (3.5, 10), and the launch removes the guide.
        Assert.Equal(new Vector2(3.5f, 10f), ChallengeBall.Instance.MyRigidBody.velocity);
        Assert.Null(GameObject.Find("guideObject"));

        // The pole scores 3 and shows Perfect. Each hit moves the target to the opposite side: 3,
        // then -3, then 3.
        Hit("pole");
        Assert.Equal("3", Text("scoreText"));
        Assert.Equal("Perfect", Text("scoreStatusText"));
        Assert.Equal(-3f, GameObject.Find("Target(Clone)").transform.position.x);
        // The head adds 2 (3 to 5) and clears the status; the body then adds 1 (5 to 6), which
        // GameRecord reports as the current score.
        Hit("head");
        Assert.Equal("5", Text("scoreText"));
        Assert.Equal("", Text("scoreStatusText"));
        Assert.Equal(3f, GameObject.Find("Target(Clone)").transform.position.x);
        Hit("body");
        Assert.Equal("6", Text("scoreText"));
        Assert.Equal(6, GameRecord.GetCurScore());
    }

    [Fact]
    public void ThreePerfectHitsInARowSetTheBallOnFireAndAnotherPartEndsTheStreak()
    {
        OpenList();
        var skin = BallManager.Instance.CurrentBallType;
        // ic_ball_3 is the sprite the ball returns to after the fire ends; the finally block puts
        // the former skin back even when an assertion fails.
        BallManager.Instance.SelectBall(BallType.Ball3, false);
        try
        {
            Pick(1);
            var sprite = ChallengeBall.Instance.GetComponent<SpriteRenderer>();
            // Two pole hits give 3 + 6 = 9, the second shown as Perfect x 2. The third pays 9 (9
            // to 18) and turns the ball into the fireball, with the fire effect as its child.
            Hit("pole", 2);
            Assert.Equal("9", Text("scoreText"));
            Assert.Equal("Perfect x 2", Text("scoreStatusText"));
            Assert.Equal("ic_ball_3", sprite.sprite.name);
            Hit("pole");
            Assert.Equal("18", Text("scoreText"));
            Assert.Equal("Perfect x 3", Text("scoreStatusText"));
            Assert.Equal("fireball", sprite.sprite.name);
            Assert.NotNull(GameObject.Find("ChallengeBall/BallEffect_Fire(Clone)"));

            // The head adds 2 (18 to 20) and breaks the streak, so the next pole pays 3 again (20
            // to 23), shows plain Perfect and gives back the ball's own sprite.
            Hit("head");
            Hit("pole");
            Assert.Equal("23", Text("scoreText"));
            Assert.Equal("Perfect", Text("scoreStatusText"));
            Assert.Equal("ic_ball_3", sprite.sprite.name);
        }
        finally
        {
            BallManager.Instance.SelectBall(skin, false);
        }
    }

    [Fact]
    public void TheEndlessRunEndsWhenTimeIsUpAndTheFreeReviveResumesItOnce()
    {
        OpenList();
        Pick(5);
        // Three remain on entering challenge 5. The timed end takes one (2 left), and the revive
        // gives it back (3).
        Assert.Equal(3, GameRecord.GetRemainingCount(5));
        Hit("pole");
        Host.RunFrames(480);
        Assert.Null(Host.Contact("ChallengeBall", "Floor"));
        Host.RunFrames(1);
        // One frame after the floor contact the dialog is still absent, so lying on the floor
        // alone does not end the endless run.
        Assert.Null(GameObject.Find("InfiniteChallengeClearDialog"));
        // the 10 s of the first hits run out while the ball lies on the floor
        Host.RunFrames(120);
        // With no earlier best, the run's 3 is also the high score, labelled NEW RECORD.
        Assert.Equal("3", Text("scoreTxt"));
        Assert.Equal("3", Text("highScoreTxt"));
        Assert.Equal("NEW RECORD", Text("highScoreLabel"));
        Assert.Equal(2, GameRecord.GetRemainingCount(5));
        // the first revive is free: its button shows no video icon
        Assert.False(Shown("videoImage"));

        // watchVideoBtn also serves the free revive; it reloads Level9141 with the score of 3
        // kept.
        Assert.Null(Host.Click("watchVideoBtn"));
        Host.RunFrames(60);
        Assert.Equal("Level9141", Host.ActiveSceneName);
        Assert.Null(GameObject.Find("InfiniteChallengeClearDialog"));
        Assert.Equal("3", Text("scoreText"));
        Assert.Equal(3, GameRecord.GetRemainingCount(5));
        Assert.Equal(1, Reg.HitHead);

        // the chapter's one revive is used: the next end goes back to the list and keeps the best score
        TimeOutOnTheFloor();
        Host.RunFrames(30);
        Assert.Equal("ChallengeList", Host.ActiveSceneName);
        // The second run's pole hit adds 3 to the kept 3, so the best is 6.
        Assert.Equal(6, GameRecord.GetMaxScore(5));
        Assert.Equal("Best: 6", Progress(5));
    }

    [Fact]
    public void AfterTheFreeReviveTheEndlessDialogRevivesByVideoAndShowsTheOldBest()
    {
        OpenList(5);
        // Marking the first revive as used makes this end's revive go through a video. With an
        // earlier best of 5 above the run's 3, the dialog labels it BEST.
        CPlayerPrefs.SetBool("guide_challenge_revive_first_time", false);
        Pick(5);
        TimeOutOnTheFloor();
        Assert.Equal("BEST", Text("highScoreLabel"));
        Assert.Equal("5", Text("highScoreTxt"));
        // noBtn is held back at first and appears within the next 240 frames.
        Assert.Null(GameObject.Find("noBtn"));
        Host.RunFrames(240);
        Assert.NotNull(GameObject.Find("noBtn"));

        Assert.Null(Host.Click("watchVideoBtn"));
        Host.RunFrames(60);
        Assert.Equal("Level9141", Host.ActiveSceneName);
        // After the video revive the score of 3 is kept, and Reg.HitHeadOffsetForTimeCalc reads 3
        // as well.
        Assert.Equal("3", Text("scoreText"));
        Assert.Equal(3, Reg.HitHeadOffsetForTimeCalc);
    }

    [Fact]
    public void GivingUpTheEndlessRunGoesBackToTheListWithTheBestScoreKept()
    {
        OpenList();
        Pick(5);
        TimeOutOnTheFloor();
        // backBtn gives up instead of reviving. The list shows the run's 3 as the best, the
        // current score is back to 0 and the remaining count reads 3.
        Assert.Null(Host.Click("backBtn"));
        Host.RunFrames(60);
        Assert.Equal("ChallengeList", Host.ActiveSceneName);
        Assert.Equal("Best: 3", Progress(5));
        Assert.Equal(0, GameRecord.GetCurScore());
        Assert.Equal(3, GameRecord.GetRemainingCount(5));
    }

    [Fact]
    public void TheSecondStagesBlocksComeAtItsSixthHitAndTheBallTouchingOneIsLost()
    {
        OpenList();
        Pick(1);
        // Fourteen body hits bring no block. The fifteenth brings Block1, tagged Danger and placed
        // left of centre (x < 0).
        Hit("body", 14);
        Assert.Null(GameObject.Find("Block1"));
        Hit("body");
        var block = GameObject.Find("Block1");
        Assert.True(block.CompareTag("Danger"));
        Assert.True(block.transform.position.x < 0);

        // Touching the Danger block deactivates the ball at once.
        Assert.Null(Host.Contact("ChallengeBall", "Block1"));
        Assert.False(ChallengeBall.Instance.gameObject.activeSelf);
        // the first level of a chapter offers no revive: back to the list with the score kept as the best
        Host.RunFrames(60);
        Assert.Equal("ChallengeList", Host.ActiveSceneName);
        // At one point per body hit, 15 hits give the kept best of 15.
        Assert.Equal(15, GameRecord.GetMaxScore(1));
    }

    [Fact]
    public void EachStagePlaysHalfItsHitsAtTheLastDifficultyAndHalfAtTheNextUpToThree()
    {
        // The stage boundary lies between 9 and 10: 9 is still stage 1, and 10 is stage 2.
        Assert.Equal(1, Reg.CalculateStage(9));
        Assert.Equal(2, Reg.CalculateStage(10));
        // Each row gives the difficulty of the first five hits and of the last five. In these rows
        // the second half is stage - 1, capped at 3, and the first half is one below it, but not
        // below 0. Stage 3 gives {1, 2}, and stage 7 gives {2, 3}, like stage 4.
        var expected = new Dictionary<int, int[]>
        {
            { 1, new[] { 0, 0 } }, { 2, new[] { 0, 1 } }, { 3, new[] { 1, 2 } }, { 4, new[] { 2, 3 } }, { 7, new[] { 2, 3 } },
        };
        foreach (var stage in expected)
        {
            var difficulties = BlockSpawner.GetStageDifficulties(stage.Key);
            Assert.Equal(Reg.HitsPerStage, difficulties.Count);
            Assert.All(difficulties.GetRange(0, 5), d => Assert.Equal(stage.Value[0], d));
            Assert.All(difficulties.GetRange(5, 5), d => Assert.Equal(stage.Value[1], d));
        }
    }
}
