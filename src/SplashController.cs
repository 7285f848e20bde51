/*
 * Runs first, from the splash scene. Awake closes the banner and constructs a GameRecord before
 * Start runs. Start turns off multi-touch and then calls HandleNotification. If no notification
 * sent the player somewhere else, Start loads the home scene. HandleNotification tests the
 * notification kinds in a fixed order. The first match wins and picks the scene.
 */
using static Reg;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashController : MonoBehaviour
{
    // Use this for initialization
    private void Awake()
    {
        Debug.Log("+++ SplashController.Awake");
        Evledex4Unity.Instance.CloseBanner();
        new GameRecord();
    }

    // Use this for initialization
    private void Start()
    {
        Input.multiTouchEnabled = false; //disable multi-touch
        if (!HandleNotification())
        {
            SceneManager.LoadScene(UserStrategy.GetHomeSceneName());
        }
    }

    public bool HandleNotification()
    {
        bool handled = false;
        // A notification type is skipped when its Reg flag is already set. Hint and stick-man
        // notifications open the level list at the next unbeaten level. For example, with
        // MaxPassedLevel 12 the list opens at level 13.
        if (!Reg.isFromHintNotify && PlatformUtils.IsFromHintVideoNotify())
        {
            SceneNavigator.GotoLevelList(true, GameRecord.MaxPassedLevel + 1, false);
            handled = true;
        }
        else if (!Reg.isFromStickManNotify && PlatformUtils.IsFromStickManNotify())
        {
            SceneNavigator.GotoLevelList(true, GameRecord.MaxPassedLevel + 1, false);
            handled = true;
        }
        else if (!Reg.isFromSuperBundleNotify && PlatformUtils.IsFromSuperBundleNotify())
        {
            SceneManager.LoadScene(UserStrategy.GetHomeSceneName());
            handled = true;
        }
        else if (!Reg.isFromChallengeNotify && PlatformUtils.IsFromChallengeNotify())
        {
            // The level name is read before navigating and is used only as the label of the
            // reported entry event.
            string levelName = GameRecord.GetLevelName(GameRecord.CurrentLevel);
            // The challenge flag is set before GotoChallengeList is called, so the challenge flow
            // sees it.
            SceneNavigator.mIsChallenge = true;
            SceneNavigator.GotoChallengeList(false, true);
            PlatformUtils.ReportEvent("ch_entry", "notify", levelName);
            handled = true;
        }
        else if (!Reg.isFromVideoCommentNotify && PlatformUtils.IsFromVideoLikeNotify())
        {
            int videoLikeNotifyDisplayLevel = PlatformUtils.GetVideoLikeNotifyDisplayLevel();
            // A display level of 0 sends the player home. Any other value is treated as a level id
            // and turned into a list position with GetOrderById.
            if (videoLikeNotifyDisplayLevel == 0)
            {
                SceneManager.LoadScene(UserStrategy.GetHomeSceneName());
            }
            else
            {
                int orderById = GameRecord.GetOrderById(videoLikeNotifyDisplayLevel);
                SceneNavigator.GotoLevelList(true, orderById, false);
            }
            handled = true;
        }
        else if (!Reg.isFromRewardNotify && PlatformUtils.IsFromRewardNotify())
        {
            SceneManager.LoadScene(UserStrategy.GetHomeSceneName());
            handled = true;
        }
        // Start loads the home scene itself only when this returns false.
        return handled;
    }
}
