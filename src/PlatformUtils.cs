using System;
using UnityEngine;

/// <summary>
/// The bridge to the phone. Toasts go through Evledex4Unity; what only the native side had is
/// plain and local here: analytics are logged, the notification that launched the game is read
/// from the activity's intent, remote config comes from what the phone was sent (absent: defaults).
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

    // The launching notification's kind, e.g. "reward", and its tag after a colon, e.g. "reward:coin".
    private static bool IsFromNotify(string kind)
    {
        string type = ReadNotifyExtra("notify_type");
        return type != null && kind == type.Split(':')[0];
    }

    public static string GetRewardNotifyTag()
    {
        string type = ReadNotifyExtra("notify_type");
        return type != null && type.Contains(":") ? type.Substring(type.IndexOf(':') + 1) : "";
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

    // A static call to a class of the phone's side (their stand-ins are in stubs/Android).
    private static T CallPhone<T>(string javaClass, string method, params object[] args)
    {
        using (var phone = new AndroidJavaClass(javaClass))
        {
            return phone.CallStatic<T>(method, args);
        }
    }

    // The remote config and switches this device was sent.
    private static T RemoteConfig<T>(string method, params object[] args)
    {
        return CallPhone<T>("com.unity3d.player.RemoteConfig", method, args);
    }

    public static string getConfigString()
    {
        return RemoteConfig<string>("getConfigString");
    }

    public static bool IsHideStickmanStage()
    {
        return RemoteConfig<bool>("getSwitch", "hide_stickman_stage");
    }

    public static bool IsHideFlyPigFuncOn()
    {
        return RemoteConfig<bool>("getSwitch", "hide_fly_pig");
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

    public static string GetVersionName()
    {
        return Application.version;
    }

    // The settings page shows its login panel; VIP itself (the weekly subscription) stays unpaid.
    public static bool IsShowVIPFeatures()
    {
        return true;
    }

    public static bool CheckVIP()
    {
        return IsWeeklySubscribeUnlocked();
    }

    public static void Login()
    {
        DataSyncMonitor.Instance.Login();
    }

    public static User GetUser()
    {
        return DataSyncMonitor.Instance.User;
    }

    public static bool IsNotificationOn()
    {
        return PlayerPrefs.GetInt("notification_on", 1) == 1;
    }

    public static void SetIsNotificationOn(bool on)
    {
        PlayerPrefs.SetInt("notification_on", on ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static string GetPassedImageSavePath() { return Application.persistentDataPath + "/passed_images/"; }
    public static string GetImageSavePath() { return Application.persistentDataPath + "/images/"; }
    public static string GetVideoSavePath() { return Application.persistentDataPath + "/videos/"; }
    public static string GetImageCachePath() { return Application.persistentDataPath + "/image_cache/"; }

    // Videos (a community play, the player's own recorded play) play in the game's own player dialog.
    public static void PlayVideo(string url)
    {
        DialogUtil.ShowDialogWithContext("VideoPlayerDialog", new VideoPlayerContext(url));
    }

    public static void showToastNoAds()
    {
        showToastAndroid("No video available now, please try again later");
    }

    public static void ReportRealTimeEvent(string category, string action, string label)
    {
        Debug.Log("+++ ReportRealTimeEvent: " + category + ", " + action + ", " + label);
    }

    // The welcome-back bookkeeping of the native side, kept locally: quitting from the home page
    // (back key) hands over the fans the next welcome back may give (for its notification, logged)
    // and is the quit time the welcome back counts from.
    public static void SetNextWelcomeBackMaxFans(string fans)
    {
        Record("next_welcome_back_max_fans", fans);
        PlayerPrefs.SetInt("last_quit_time", Utils.TimeUtil.GetCurentUnixTimeStamp());
        PlayerPrefs.Save();
    }

    public static long GetLastQuitTime()
    {
        return PlayerPrefs.GetInt("last_quit_time", 0);
    }

    public static void recordLoginRewardShown() { Record("login_reward_shown"); }

    // The native side's daily login reward, kept locally: the first ask of a day answers 1 star and
    // takes the day's reward, later asks that day answer 0.
    public static int getLoginRewardStar()
    {
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        if (PlayerPrefs.GetString("login_reward_day", "") == today)
        {
            return 0;
        }
        PlayerPrefs.SetString("login_reward_day", today);
        PlayerPrefs.Save();
        return 1;
    }

    // Challenge bookkeeping of the native side: whether the challenge mode was ever opened is kept
    // locally; the last play time, level-start notifications and haptics are logged.
    public static bool IsOpenChallenge() { return PlayerPrefs.GetInt("challenge_opened", 0) == 1; }

    public static void RecordOpenChallenge()
    {
        PlayerPrefs.SetInt("challenge_opened", 1);
        PlayerPrefs.Save();
    }

    public static void RecordLastPlayChallengeTime() { Record("last_play_challenge_time"); }
    public static void RequestNotificationOnLevelStart(int level) { Record("notification_on_level_start", level); }
    public static void performHapticFeedback() { Record("haptic_feedback"); }
    // The phone's notification permission request (native), logged.
    public static void RequestNotification() { Record("notification_permission_requested"); }

    // The community (a game server, not rebuilt) is the stand-in Leaderboard.CommunityServer: the plays
    // uploaded from here, kept per real level id; the signed-in player's name goes with them.
    public static string GetTopPlayListString(int realLevelId)
    {
        return Leaderboard.CommunityServer.GetTopPlayList(realLevelId);
    }

    public static void UploadVideo(string videoPath, int level, bool isWin, int usedInk, int starCount)
    {
        User user = GetUser();
        Leaderboard.CommunityServer.Upload(GameRecord.GetRealLevelId(level), isWin, user != null ? user.displayName : "Guest",
            user != null ? user.profilePhoto : "", videoPath, starCount, usedInk,
            answerId => Reg.EventDispatcher.DispatchEvent(new AppEvent("video_uploaded")));
    }

    public static void RecordVideoViewCount(int answerId)
    {
        Leaderboard.CommunityServer.RecordView(answerId);
    }

    // The community page is the native side's: here it is logged.
    public static void ShowGameCenter(bool show, int level, bool isWin, string pngPath, string mp4Path, int usedInk)
    {
        Debug.Log("+++ ShowGameCenter level " + GameRecord.GetRealLevelId(level) + (isWin ? " won" : " lost") + ", ink " + usedInk);
    }

    public static void DeleteSharedVideoFile(string path)
    {
        if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
        {
            System.IO.File.Delete(path);
        }
    }

    // The phone's screen recorder (stand-in AndroidSdk.ScreenRecorder) records a play into the file the game
    // names; stopping answers whether the recording was written.
    public static void StartRecordVideo(string path, int level)
    {
        CallPhone<object>("com.screenrecord.ScreenRecorder", "startRecord", path, GameRecord.GetRealLevelId(level));
    }

    public static bool StopRecordVideo()
    {
        return CallPhone<bool>("com.screenrecord.ScreenRecorder", "stopRecord");
    }

    // The store's rating prompt is the native side's: here it is logged.
    public static void RecordGameWinForRating() { Record("game_win_for_rating"); }
    public static void ShowRatingIfNecessary() { Record("show_rating"); }

    // Purchases go to the billing SDK through Evledex4Unity (coin packs keep the shop's pay ids 0-3).
    // Its answer comes back to AdPayCallback: a paid product goes on to PaymentController.PaymentSuccess
    // through the callback set here, an unpaid answer to PaymentController.PaymentFailure.
    public static void BuyInk(string sku)
    {
        Pay(Shop.ShopHelper.GetShopInfos().FindIndex(info => info.SkuInfo == sku), sku);
    }

    public static void PayRemoveAds() { Pay(4, "remove_ads_discount"); }
    public static void PaySuperiorBundle() { Pay(5, Controllers.PaymentController.Instance.GetSuperiouBundleSku(false)); }
    public static void PayNoAds() { Pay(6, "no_ads"); }
    public static void PayShopSuperiorBundle() { Pay(7, Controllers.PaymentController.Instance.GetSuperiouBundleSku(true)); }
    public static void PaySubscription() { Pay(8, Controllers.PaymentController.SKU_WEEKLY_CARD); }

    private static void Pay(int payId, string sku)
    {
        Evledex4Unity.Instance.Pay(payId, sku);
        AdPayCallback.Instance.SetCallback(paidSku =>
        {
            RecordPaid(paidSku);
            Controllers.PaymentController.Instance.SendMessage("PaymentSuccess", paidSku);
        });
    }

    // What the billing side keeps of a paid product, before the game hears of it: the weekly
    // subscription (VIP), ad removal, the superior bundle.
    private static void RecordPaid(string sku)
    {
        if (sku == Controllers.PaymentController.SKU_WEEKLY_CARD)
        {
            PlayerPrefs.SetInt("weekly_subscribe_unlocked", 1);
            Controllers.PaymentController.Instance.SendMessage("VIPSubscribeSuccess");
        }
        else if (sku == "no_ads" || sku == "remove_ads_discount")
        {
            Evledex4Unity.Instance.SetAdFree();
        }
        else if (sku.EndsWith("superior_bundle"))
        {
            PlayerPrefs.SetInt("superior_bundle_unlocked", 1);
        }
        PlayerPrefs.Save();
    }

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
