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

    public static bool EverShowEraserGuide()
    {
        return GetBool("ever_show_eraser_guide");
    }

    public static bool IsSuperiorBundleGuideShow()
    {
        return GetBool("superior_bundle_guide_show");
    }

    // The interstitial interval of the config has passed since the last interstitial ad.
    public static bool IsOverInterstialInterval()
    {
        return TimeUtil.GetCurentUnixTimeStamp() - GetInt("last_interstial_time", 0) >= ConfigController.GetInterstialInterval();
    }
}
