/*
 * Static navigation between the game's scenes: home, chapter and level lists, settings, levels and
 * challenge mode. Each entry point returns without effect while TransitionHelper is still
 * animating. Otherwise it records where the player is going in static fields, which outlive scene
 * loads, and either runs an animated transition or loads the scene directly by name. Level scenes
 * are named "Level" plus an id, taken from GameRecord.GetRealLevelId in normal play and from
 * ChallengeInfos in challenge mode. GoBack picks the previous menu from the active scene's name
 * and mIsChallenge.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneNavigator
{

    /// <summary>
    /// Shared navigation state; being static, these values survive scene loads and are set here
    /// before each transition.
    /// </summary>
    public static int mTargetLevel = 1;
    public static bool mIsRefresh;
    public static bool mIsForward;
    public static bool mShowHint = false;

    //关卡挑战模式相关运用
    public static bool mIsChallenge = false;
    /// <summary>
    /// -1 marks a fresh challenge run, set by GotoChallenge; RefreshChallenge stores the caller's
    /// reborn index instead.
    /// </summary>
    public static int mChallengeRebornIndex = -1;

    public static void GoHome() {
        Debug.Log("+++ SceneNavigator_GoHome");
        // The banner and ad calls run before the animation guard, so they happen even when the
        // navigation is then dropped.
        Evledex4Unity.Instance.CloseBanner();
        Evledex4Unity.Instance.AndroidFullAd("10");
        if (TransitionHelper.Instance.IsTransitionAnimating()) {
            return;
        }

        mIsForward = false;
        TransitionHelper.Instance.DoTransition(UserStrategy.GetHomeSceneName(), false);

        if (Evledex4Unity.Instance.curIconName != "") {
            Evledex4Unity.Instance.ShowVideoIcon(Evledex4Unity.Instance.curIconName);
        }
    }

	public static void GotoLevelList(bool forward, int targetLevel) {
        Debug.Log ("+++ SceneNavigator_GotoLevelList");
        Evledex4Unity.Instance.CloseBanner();

        if (TransitionHelper.Instance.IsTransitionAnimating()) {
            return;
        }

        // Stores the level before delegating; the three-argument overload is always asked to
        // animate from here.
        GameRecord.CurrentLevel = targetLevel;
        GotoLevelList(forward, targetLevel, true);
    }

    public static void GotoLevelList(bool forward, int targetLevel, bool isAnim)
    {
        Debug.Log("+++ SceneNavigator_GotoLevelList");

        if (TransitionHelper.Instance.IsTransitionAnimating())
        {
            return;
        }

        mIsForward = forward;
        mTargetLevel = targetLevel;

        // Entering the level list always leaves challenge mode.
        mIsChallenge = false;

        if (isAnim) {
            TransitionHelper.Instance.DoTransition("LevelList", forward);
        } else {
            SceneManager.LoadScene("LevelList");
        }
    }

	public static void GotoChapterList(bool forward) {
        Debug.Log ("+++ SceneNavigator_GotoChapterList");

        if (TransitionHelper.Instance.IsTransitionAnimating()) {
            return;
        }

        GotoChapterList(forward, true);
    }

    public static void GotoChapterList(bool forward, bool isAnim)
    {
        Debug.Log("+++ SceneNavigator_GotoChapterList");

        if (TransitionHelper.Instance.IsTransitionAnimating())
        {
            return;
        }

        mIsForward = forward;
        if (isAnim)
        {
            TransitionHelper.Instance.DoTransition("ChapterList", forward);
        } else
        {
            SceneManager.LoadScene("ChapterList");
        }
    }

	public static void GotoSettings(bool forward = true) {
        Debug.Log ("+++ SceneNavigator_GotoSettings");
        Evledex4Unity.Instance.NoCompleteHideIcon();
        if (TransitionHelper.Instance.IsTransitionAnimating()) {
            return;
        }      
        TransitionHelper.Instance.DoTransition("Settings", forward);
    }

    public static void GotoLevel(int level, bool animated = true) {
        Debug.Log ("+++ SceneNavigator_GotoLevel");

        Evledex4Unity.Instance.HiddenVideoIcon();
        if (TransitionHelper.Instance.IsTransitionAnimating()) {
            return;
        }

        mIsForward = true;

        // Out-of-range levels fall back to level 1 rather than being clamped: with 0 or
        // MaxLevelCount + 1 the player goes to level 1.
        if (level > GameRecord.MaxLevelCount || level < 1)
        {
            level = 1;
        }
        GameRecord.CurrentLevel = level;
        // Saves the chosen level before the scene changes.
        GameRecord.Save();

        if (animated) {
            TransitionHelper.Instance.DoTransition("Level" + GameRecord.GetRealLevelId(level), true);
        } else {
            SceneManager.LoadScene("Level" + GameRecord.GetRealLevelId(level));
        }
    }

    public static void RefreshLevel(int level, bool refreshWithShowHint) {
        Debug.Log ("+++ SceneNavigator_RefreshLevel");
        Evledex4Unity.Instance.CloseBanner();

        if (TransitionHelper.Instance.IsTransitionAnimating()) {
            return;
        }

        mIsForward = true;
		mShowHint = refreshWithShowHint;

        // Unlike GotoLevel, this neither range-checks nor saves the level, and it always animates.
        TransitionHelper.Instance.DoTransition("Level" + GameRecord.GetRealLevelId(level), true);
    }

    //返回到关卡同级菜单
    public static void GoBack()
    {
        Debug.Log("+++ SceneNavigator_GoBack");
        if (TransitionHelper.Instance.IsTransitionAnimating())
        {
            return;
        }

        // Set before branching, so every move below, including the nested calls that receive
        // mIsForward, runs as a backward transition.
        mIsForward = false;
        Scene scene = SceneManager.GetActiveScene();
        if (scene.name.Equals("LevelList"))
        {
            if (mIsChallenge)
            {
                GoHome();
            }
            else
            {
                GotoChapterList(mIsForward);
            }
        }
        else if (scene.name.Equals("ChapterList") || scene.name.Equals("Settings"))
        {
            GoHome();
        }
        else
        {
            // Any other scene is treated as a level: the video recording flag is cleared, then
            // challenge runs return home and normal levels return to the list at
            // GameRecord.CurrentLevel.
            Reg.videoRecordStatus = false;

            if (mIsChallenge)
            {
                GoHome();
            }
            else
            {
                GotoLevelList(mIsForward, GameRecord.CurrentLevel);
            }
        }

    }

    //挑战模式选单列表
    public static void GotoChallengeList(bool forward = true, bool animated = true)
    {
        Debug.Log("+++ SceneNavigator_GotoChanllengeList");
        Evledex4Unity.Instance.HiddenVideoIcon();
        if (TransitionHelper.Instance.IsTransitionAnimating())
        {
            return;
        }

        mIsChallenge = true;
        mIsForward = forward;

        if (animated)
        {
            TransitionHelper.Instance.DoTransition("ChallengeList", forward);
        }
        else
        {
            SceneManager.LoadScene("ChallengeList");
        }
    }

    //开始挑战
    public static void StartChallenge(int challengeId, bool animated = true)
    {
        Debug.Log("+++ SceneNavigator_StartChallenge");
        if (TransitionHelper.Instance.IsTransitionAnimating())
        {
            return;
        }

        // Resets the remaining count and starts the challenge before GotoChallenge, which takes
        // its scene from ChallengeInfos.Instance.currentLevelId.
        GameRecord.ResetRemainingCount(challengeId);
        ChallengeInfos.Instance.StartChallenge(challengeId);

        GotoChallenge(animated);
    }

    //重新开始挑战
    public static void ReStartChallenge(bool animated = true)
    {
        Debug.Log("+++ SceneNavigator_ReStartChallenge");
        if (TransitionHelper.Instance.IsTransitionAnimating())
        {
            return;
        }

        ChallengeInfos.Instance.Restart();

        GotoChallenge(animated);
    }

    //挑战逻辑
    public static void GotoChallenge(bool animated = true)
    {
        Debug.Log("+++ SceneNavigator_GotoChallenge");
        if (TransitionHelper.Instance.IsTransitionAnimating())
        {
            return;
        }

        // Clears the per-run Reg counters and recomputes the stage difficulties before loading the
        // level.
        Reg.HitHead = 0;
        Reg.HitHeadOffsetForTimeCalc = 0;
        Reg.CurrentStageDifficulties = BlockSpawner.GetStageDifficulties(Reg.CalculateStage(-1));

        mIsChallenge = true;
        mIsForward = true;
        // Marks this as a fresh run, unlike RefreshChallenge, which keeps the given reborn index.
        mChallengeRebornIndex = -1;

        int levelId = ChallengeInfos.Instance.currentLevelId;
        if (animated)
        {
            TransitionHelper.Instance.DoTransition("Level" + levelId, true);
        }
        else
        {
            SceneManager.LoadScene("Level" + levelId);
        }
    }

    //继续挑战
    public static void RefreshChallenge(int levelId, int rebornIndex, bool animated = true)
    {
        Debug.Log("+++ SceneNavigator_RefreshChallenge");
        if (TransitionHelper.Instance.IsTransitionAnimating())
        {
            return;
        }

        mIsChallenge = true;
        // Stores the caller's reborn index; unlike GotoChallenge, no Reg counters or difficulties
        // are reset here.
        mChallengeRebornIndex = rebornIndex;

        mIsForward = true;

        if (animated)
        {
            TransitionHelper.Instance.DoTransition("Level" + levelId, true);
        }
        else
        {
            SceneManager.LoadScene("Level" + levelId);
        }
    }
}
