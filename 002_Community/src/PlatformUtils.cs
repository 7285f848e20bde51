using System;
using UnityEngine;

/// <summary>
/// The bridge to the phone. Toasts go through Evledex4Unity; what only the native side had is
/// plain and local here: analytics are logged, the notification that launched the game is read
/// from the activity's intent, remote config is absent (ConfigController uses its defaults).
/// </summary>
public static class PlatformUtils
{
    private static string ReadNotifyExtra(string name)
    {
        using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            var activity = player.GetStatic<AndroidJavaObject>("currentActivity");
            var intent = activity == null ? null : activity.Call<AndroidJavaObject>("getIntent");
            return intent == null ? null : intent.Call<string>("getStringExtra", name);
        }
    }

    private static bool IsFromNotify(string kind)
    {
        return kind == ReadNotifyExtra("notify_type");
    }

    public static bool IsFromHintVideoNotify() { return IsFromNotify("hint_video"); }
    public static bool IsFromStickManNotify() { return IsFromNotify("stickman"); }
    public static bool IsFromSuperBundleNotify() { return IsFromNotify("superior_bundle"); }
    public static bool IsFromChallengeNotify() { return IsFromNotify("challenge"); }
    public static bool IsFromVideoLikeNotify() { return IsFromNotify("video_like"); }
    public static bool IsFromRewardNotify() { return IsFromNotify("reward"); }

    public static int GetVideoLikeNotifyDisplayLevel()
    {
        int level;
        return int.TryParse(ReadNotifyExtra("display_level"), out level) ? level : 0;
    }

    public static string getConfigString()
    {
        return "";
    }

    public static bool IsHideStickmanStage()
    {
        return false;
    }

    // True from the day after the first launch on.
    public static bool IsNextDay()
    {
        return DateTime.Now.Date > UserStrategy.GetFirstLaunchTime().Date;
    }

    public static bool IsAdFreeUser()
    {
        return PlayerPrefs.GetInt("IS_ADS_FREE", 0) == 1;
    }

    public static bool IsSuperiorBundleUnlocked()
    {
        return PlayerPrefs.GetInt("superior_bundle_unlocked", 0) == 1;
    }

    public static bool IsWeeklySubscribeUnlocked()
    {
        return PlayerPrefs.GetInt("weekly_subscribe_unlocked", 0) == 1;
    }

    public static string GetPassedImageSavePath() { return Application.persistentDataPath + "/passed_images/"; }
    public static string GetImageSavePath() { return Application.persistentDataPath + "/images/"; }
    public static string GetVideoSavePath() { return Application.persistentDataPath + "/videos/"; }
    public static string GetImageCachePath() { return Application.persistentDataPath + "/image_cache/"; }

    public static void showToastAndroid(string msg)
    {
        Evledex4Unity.Instance.ShowToast(msg);
    }

    public static void ReportEvent(string category, string action, string label)
    {
        Debug.Log("+++ ReportEvent: " + category + ", " + action + ", " + label);
    }

    private static void Record(string what, object value = null)
    {
        Debug.Log("+++ Analytics " + what + (value == null ? "" : ": " + value));
    }

    public static void RecordCoinVolume(int coins) { Record("coin_volume", coins); }
    public static void RecordCostCoin() { Record("cost_coin"); }
    public static void RecordCurLevelFailureTimes() { Record("cur_level_failure"); }
    public static void ResetCurLevelRetryTimes() { Record("reset_cur_level_retry"); }
    public static void RecordMaxLevelCount(int count) { Record("max_level_count", count); }
    public static void RecordMaxPassedLevel(int level) { Record("max_passed_level", level); }
    public static void RecordNone3StarPassedLevel(string levels) { Record("none_3star_passed_levels", levels); }
    public static void RecordPassedLevelInfos(string infos) { Record("passed_level_infos", infos); }
    public static void RecordUseNewBall() { Record("use_new_ball"); }
    public static void SetPassAllChallengeLevel() { Record("pass_all_challenge_level"); }
}
