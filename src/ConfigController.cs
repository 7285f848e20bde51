/*
 * Reads game tuning values from a JSON config string supplied by PlatformUtils. GetTrigger parses
 * the whole string on every call and returns the node under one top-level key. Each getter then
 * either reads a field of that node or the node itself as a number, falling back to a fixed
 * default when GetTrigger returns null.
 */
using UnityEngine;
using SimpleJSON;

public class ConfigController
{
	public static JSONNode GetServerTrigger (string key)
	{
		return GetTrigger (key);
	}

	/// <summary>
	/// Returns null when the config string is empty or missing. Any parse or lookup exception is
	/// swallowed, and whatever trigger held at that moment is returned, which is null if parsing
	/// itself failed.
	/// </summary>
	public static JSONNode GetTrigger (string key)
	{
		JSONNode trigger = null;
		string config = PlatformUtils.getConfigString ();
		try {
			if(string.IsNullOrEmpty(config) == true){
				return null;
			}
			trigger = JSON.Parse(config);
			trigger = trigger [key];
		}
		catch {
		}
		return trigger;
	}

	public static int GetFreeWatchCommunityLevel () {
		JSONNode trigger = GetTrigger ("community");
		if (trigger != null){
			return trigger["freeWatchLevel"].AsInt;
		}
		return 20;
	}

	public static int GetContinuePageShowInterval () {
		JSONNode trigger = GetTrigger ("continue_page");
		if (trigger != null){
			return trigger["interval"].AsInt;
		}
		return 1;
	}

	public static int IsContinuePageEnable () {
		JSONNode trigger = GetTrigger ("continue_page");
		if (trigger != null) {
			return trigger["enable"].AsInt;
		}
		return 1;
	}

	public static int GetContinuePageBeginLevel () {
		JSONNode trigger = GetTrigger ("continue_page");
		if (trigger != null){
			return trigger["beginLevel"].AsInt;
		}
		return 20;
	}

	public static int GetContinuePageStyle () {
		JSONNode trigger = GetTrigger ("continue_page");
		if (trigger != null){
			return trigger["style"].AsInt;
		}
		return 0;
	}

	public static int GetInterstialTestMode () {
		JSONNode trigger = GetTrigger ("interstial");
		if (trigger != null){
			return trigger["test_mode"].AsInt;
		}
		return 0;
	}

	public static int GetInterstialTestMultipleTimes () {
		JSONNode trigger = GetTrigger ("interstial");
		if (trigger != null){
			return trigger["test_multiple"].AsInt;
		}
		return 2;
	}

	public static int GetInterstialInterval()
	{
		JSONNode trigger = GetTrigger ("interstial");
		if (trigger != null){
			return trigger["interval"].AsInt;
		}
		return 60;
	}

	public static int GetRewardedViewNumForInterstialAd () 
	{
		JSONNode trigger = GetTrigger ("interstial");
		if (trigger != null){
			return trigger["rewardAdNum"].AsInt;
		}
		return 3;
	}

    public static int GetInterstialLevelTimes()
    {
        JSONNode trigger = GetTrigger("interstial");
        if (trigger != null)
        {
            return trigger["level_times"].AsInt;
        }
        return 1;
    }

    public static int GetChallengeInterstialLevelTimes()
    {
        JSONNode trigger = GetTrigger("interstial");
        if (trigger != null)
        {
            return trigger["challenge_retry_times"].AsInt;
        }
        return 10;
    }

	/// <summary>
	/// Starts from four multipliers of 1.0 and overwrites them in order from the "multiple" array,
	/// ignoring entries past the fourth. For example, [2, 3] gives {2, 3, 1, 1}.
	/// </summary>
	public static float[] GetInterstialTimesMultiple()
	{
		float[] config = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
		JSONNode trigger = GetTrigger ("interstial");
		if (trigger != null){
			JSONArray array = trigger["multiple"].AsArray;
			for (int i = 0; i < array.Count; i++) {
				if(i < config.Length){
					config[i] = (float)array[i];
				}
			}
		}
		return config;
	}

	public static int GetInitInkVolume()
	{
		JSONNode trigger = GetTrigger ("ink");
		if (trigger != null) {
			return trigger["init"].AsInt;
		}
		return 5000;
	}

	public static int GetInkVolumeLeftForSupply()
	{
		JSONNode trigger = GetTrigger ("ink");
		if (trigger != null){
			return trigger["supply"].AsInt;
		}
		return 2500;
	}

	/// <summary>
	/// Returns {max reward, max multiple, min multiple}. Each slot is replaced only when its own
	/// field is present, so a partial config keeps the defaults for the rest.
	/// </summary>
	public static float[] GetWinPageRewardParam()
	{
		float[] param = new float[]{ 500.0f, 1.5f, 1.1f };
		JSONNode trigger = GetTrigger ("winpage");
		if (trigger != null) {
			if(trigger["max_reward"] != null){
				param[0] = trigger["max_reward"].AsFloat;
			}
			if(trigger["max_multiple"] != null){
				param[1] = trigger["max_multiple"].AsFloat;
			}
			if(trigger["min_multiple"] != null){
				param[2] = trigger["min_multiple"].AsFloat;
			}
		}
		return param;
	}

	public static int GetFloatHintTestStyle () {
		JSONNode trigger = GetTrigger ("float_hint");
		if (trigger != null){
			return trigger["style"].AsInt;
		}
		return 1;
	}

	public static int GetVerifyIAPEnabled () {
		JSONNode trigger = GetTrigger ("verify_iap");
		if (trigger != null){
			// Here the top-level value itself is the number, not a field inside it; the same holds
			// for level_test, stickman_level_new, disable_vip and disableLoadAdWhenRetry.
			return trigger.AsInt;
		}
		return 0;
	}

	public static int GetLevelTestMode()
	{
		JSONNode trigger = GetTrigger ("level_test");
		if (trigger != null){
			return trigger.AsInt;
		}
		return 0;
	}

	public static int IsStickmanLevelTest()
	{
		JSONNode trigger = GetTrigger ("stickman_level_new");
		if (trigger != null){
			return trigger.AsInt;
		}
		return 0;
	}

	/// <summary>
	/// Returns true only when reward_free equals exactly 1. Any other value, or no config, gives
	/// false.
	/// </summary>
	public static bool IsRewardBtnFreeEnable () {
		JSONNode trigger = GetTrigger ("winpage");
		if (trigger != null){
			if(trigger["reward_free"].AsInt == 1){
				return true;
			}
		}
		return false;
	}

	public static bool IsVIPFuncHide () 
	{
		JSONNode trigger = GetTrigger ("disable_vip");
		if (trigger != null) {

			if(trigger.AsInt == 1){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The result depends only on the config key; place is not read.
	/// </summary>
	public static bool IsDisableLoadAdWhenRetry(int place)
	{
		JSONNode trigger = GetTrigger ("disableLoadAdWhenRetry");
		if (trigger != null) {
			
			if(trigger.AsInt == 1){
				return true;
			}
		}
		return false;
	}

	public static bool IsRetryShowInterstialAd()
	{
		JSONNode trigger = GetTrigger ("interstial");
		if (trigger != null){
			if(trigger["isRetryShowAd"].AsInt == 1){
				return true;
			}
		}
		return false;
	}

	public static int GetChapterOnRetryShowInterstialAd()
	{
		JSONNode trigger = GetTrigger ("interstial");
		if (trigger != null){
			return trigger["retryShowAdChapter"].AsInt;
		}
		return 3;
	}

}
