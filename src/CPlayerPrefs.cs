using UnityEngine;
using Utils;

/// <summary>
/// PlayerPrefs with booleans and the game's own counters and time stamps kept under fixed keys.
/// </summary>
public static class CPlayerPrefs
{
    public static bool GetBool(string key, bool defaultValue = false)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static void RecordRewardCoinGotTime()
    {
        SetInt("last_reward_coin_got_time", TimeUtil.GetCurentUnixTimeStamp());
        Save();
    }

    public static int GetLastRewardCoinGotTime()
    {
        return GetInt("last_reward_coin_got_time", 0);
    }

    public static void RecordRewardedAdViewCount()
    {
        SetInt("rewarded_ad_view_count", GetRewardedAdViewCount() + 1);
        Save();
    }

    public static int GetRewardedAdViewCount()
    {
        return GetInt("rewarded_ad_view_count", 0);
    }

    public static bool IsFreeSpinRewardUsed()
    {
        return GetBool("free_spin_reward_used");
    }

    public static void SetFreeSpinRewardUsed(bool used)
    {
        SetBool("free_spin_reward_used", used);
        Save();
    }

    public static void RecordSuperBundleEntryShowCount()
    {
        SetInt("super_bundle_entry_show_count", GetInt("super_bundle_entry_show_count", 0) + 1);
        Save();
    }

    // Whether the challenge list has news the player has not seen yet (until the list is opened).
    public static bool IsChallengeNewChange()
    {
        return !GetBool("challenge_new_change_read");
    }

    public static void SetChallengeNewChangeRead()
    {
        SetBool("challenge_new_change_read", true);
        Save();
    }

    // True until the player has pressed play for the first time.
    public static bool IsFirstTimePlay()
    {
        return GetBool("first_time_play", true);
    }

    public static void SetFirstTimePlay(bool isFirstTime)
    {
        SetBool("first_time_play", isFirstTime);
        Save();
    }

    // Free boosts of the stage won from the spin, scratch cards and guides.
    public static int GetFreeBoostTimes()
    {
        return GetInt("free_boost_times", 0);
    }

    public static void AddFreeBoostTimes(int times)
    {
        SetInt("free_boost_times", Mathf.Max(0, GetFreeBoostTimes() + times));
        Save();
    }

    // The float pig comes back a minute after it last showed.
    public static bool IsShowFloatPig()
    {
        return TimeUtil.GetCurentUnixTimeStamp() - GetInt("float_pig_show_time", 0) >= 60;
    }

    public static void RecordFloatPigShowTime()
    {
        SetInt("float_pig_show_time", TimeUtil.GetCurentUnixTimeStamp());
        Save();
    }

    // Cleared once the coin shop has been opened and closed.
    public static void SetFirstTimeOpenShop(bool isFirstTime)
    {
        SetBool("first_time_open_shop", isFirstTime);
        Save();
    }

    // Whether the stage's item upgrade guide has been shown (it shows once).
    public static bool IsShowStageUpgradeGuide()
    {
        return GetBool("stage_upgrade_guide_shown");
    }

    public static void SetStageGuideShow(bool shown)
    {
        SetBool("stage_upgrade_guide_shown", shown);
        Save();
    }

    public static bool EverShowEraserGuide()
    {
        return GetBool("ever_show_eraser_guide");
    }

    public static bool IsSuperiorBundleGuideShow()
    {
        return GetBool("superior_bundle_guide_show");
    }

    // Whether the player has ever paid for a hint.
    public static void SetUsedHint(bool used)
    {
        SetBool("used_hint", used);
        Save();
    }

    // The remove-ads offer: the first time it gives its time free, later by a video. Each grant
    // adds 5 minutes (NoAdsSeconds) from now, or from the end of the time still left.
    private const int NoAdsSeconds = 5 * 60;

    public static bool IsNoAdsFirstTime()
    {
        return GetBool("no_ads_first_time", true);
    }

    public static void SetNoAdsFirstTime(bool isFirstTime)
    {
        SetBool("no_ads_first_time", isFirstTime);
        Save();
    }

    public static void AddNoAdsEndTime()
    {
        int now = TimeUtil.GetCurentUnixTimeStamp();
        SetInt("no_ads_end_time", Mathf.Max(now, GetInt("no_ads_end_time", 0)) + NoAdsSeconds);
        Save();
    }

    // The no-ads time left as "mm:ss"; "00:00" once it has run out.
    public static string GetNoAdsTimeLeft()
    {
        return TimeLeft("no_ads_end_time");
    }

    // The time left until the end time kept under the key, as "mm:ss".
    private static string TimeLeft(string endTimeKey)
    {
        int left = Mathf.Max(0, GetInt(endTimeKey, 0) - TimeUtil.GetCurentUnixTimeStamp());
        return string.Format("{0:00}:{1:00}", left / 60, left % 60);
    }

    // The interstitial interval of the config has passed since the last interstitial ad.
    public static bool IsOverInterstialInterval()
    {
        return TimeUtil.GetCurentUnixTimeStamp() - GetInt("last_interstial_time", 0) >= ConfigController.GetInterstialInterval();
    }

    // FreeCoinsGiftDialog's free coins come back 10 minutes after they were taken.
    public static void AddFreeCoinsEndTime()
    {
        SetInt("free_coins_end_time", TimeUtil.GetCurentUnixTimeStamp() + 600);
        Save();
    }

    public static bool IsInFreeCoinsTime()
    {
        return GetInt("free_coins_end_time", 0) > TimeUtil.GetCurentUnixTimeStamp();
    }

    // The wait left as mm:ss.
    public static string GetFreeCoinsTimeLeft()
    {
        return TimeLeft("free_coins_end_time");
    }
}
