/*
 * A static set of rules and stored counters that decides when hints, guides, ads, bundles and
 * rewards appear. Most checks combine the current level, converted to its display number by
 * GameRecord, with the SceneNavigator challenge flag, tutorial status and ConfigController values.
 * Counters and timestamps persist in PlayerPrefs or CPlayerPrefs under string keys. Record methods
 * and the checks that read them share a key, so a key name must change on both sides. Timestamps
 * come from TimeUtil as integer Unix seconds.
 */
using UnityEngine;
using System;
using Utils;
using UnityEngine.UI;
using SimpleJSON;

public class UserStrategy {
    /// <summary>
    /// Besides gating challenge mode, this value also serves in the interstitial checks below as a
    /// 60-second wait after the last rewarded video.
    /// </summary>
    private const int CHALLENGE_UNLOCKED_LEVELS = 60;
    /// <summary>
    /// Launches counted so far, including the current one; Launch sets it.
    /// </summary>
    private static int launchCount;
    private const string PREF_KEY_LAUNCH_COUNT = "us_launch_count";
    private const string PREF_KEY_FIRST_LAUNCH_TIME = "us_first_launch_time";
    private const string PREF_KEY_FIRST_LOAD_SCREENSHOT_IMAGE = "first_load_screenshot_image";
    private const string PREF_KEY_VISIT_COMMUNITY_COUNT = "us_visit_community_count";
    private const string PREF_KEY_VISIT_COMMUNITY_TIME = "us_visit_community_time";
    private const string PREF_KEY_SHOW_HINT_GUIDE_TIME = "us_show_hint_guide_time";
    public const string PREF_KEY_RATE_BTN_CLICKED = "rate_btn_clicked";

    /// <summary>
    /// Runs Launch the first time any member of the class is used, so the stored count rises once
    /// per process. Calling Launch again counts one more launch.
    /// </summary>
    static UserStrategy() {
        Launch();
    }

    /// <summary>
    /// Determines if is first launch.
    /// </summary>
    /// <returns><c>true</c> if is first launch; otherwise, <c>false</c>.</returns>
    public static bool IsFirstLaunch() {
        // The count is 1 on the very first launch, so this is true only then, unless Launch never
        // ran.
        return launchCount <= 1;
    }

    public static void Launch() {
        // A missing key reads as 0, so the first launch yields 1. The first launch time is stored
        // as DateTime ticks in text form.
        launchCount = PlayerPrefs.GetInt(PREF_KEY_LAUNCH_COUNT) + 1;
        if (launchCount == 1) {
            PlayerPrefs.SetString(PREF_KEY_FIRST_LAUNCH_TIME, System.DateTime.Now.Ticks.ToString());
        }
        PlayerPrefs.SetInt(PREF_KEY_LAUNCH_COUNT, launchCount);

        PlayerPrefs.Save();
    }

    public static System.DateTime GetFirstLaunchTime() {
        string firstLaunchTimeStr = PlayerPrefs.GetString(PREF_KEY_FIRST_LAUNCH_TIME);
        // With no stored time, the current time is returned, so the first launch seems to be now.
        // A non-numeric stored string makes Convert.ToInt64 throw.
        if(string.IsNullOrEmpty(firstLaunchTimeStr)) {
            return System.DateTime.Now;
        }

        long ticks = Convert.ToInt64(firstLaunchTimeStr);
        return new System.DateTime(ticks);
    }

	public static void SetFreeInkGot(bool isGot) {
        // The flag is stored as 1 or 0; IsFreeInkGot treats any value other than 1 as not got.
        CPlayerPrefs.SetInt("free_ink", isGot ? 1 : 0);
	}

	public static bool IsFreeInkGot() {
        return CPlayerPrefs.GetInt("free_ink", 0) == 1;
	}

	public static void RecordUseGiftInkCount() {
        int count = CPlayerPrefs.GetInt("use_gift_ink_count", 0);

        count++;
        // Increments the stored count by one on each call, starting from 0.
        CPlayerPrefs.SetInt("use_gift_ink_count", count);

    }

	public static void RecordLastAddGiftInkTime() {
        CPlayerPrefs.SetInt("last_get_gift_ink_time", TimeUtil.GetCurentUnixTimeStamp());
    }

	public static bool IsChallengeUnlocked() {
		// Counts only levels passed beyond the tutorials. For example, with 3 tutorial levels the
		// player needs MaxPassedLevel 63 or more.
		return (GameRecord.MaxPassedLevel - GameRecord.TutorialLevelCount) >= CHALLENGE_UNLOCKED_LEVELS;
	}

    /// <summary>
    /// Gets the remaining visit community count.
    /// </summary>
    /// <returns>The remaining visit community count.</returns>
    public static int GetRemainingVisitCommunityCount() {
        // Three visits are allowed per period. If TimeUtil.IsLater says the current time is later
        // than the last stored visit, the used count is read as 0. VisitCommunity uses the same
        // test to reset the stored count. For example, 2 visits leave 1, and 3 or more leave 0.
        int totalVisitCountPerDay = 3;
        int visitedCount = PlayerPrefs.GetInt(PREF_KEY_VISIT_COMMUNITY_COUNT, 0);
        if (PlayerPrefs.HasKey(PREF_KEY_VISIT_COMMUNITY_TIME)) {
            int visitTimeStamp = PlayerPrefs.GetInt(PREF_KEY_VISIT_COMMUNITY_TIME);
            int currentTimeStamp = TimeUtil.GetCurentUnixTimeStamp();
            if (TimeUtil.IsLater(currentTimeStamp, visitTimeStamp)) {
                visitedCount = 0;
            } 
        }
        return visitedCount < totalVisitCountPerDay ? totalVisitCountPerDay - visitedCount : 0;
    }

    public static void VisitCommunity() {
        
        int currentTimeStamp = TimeUtil.GetCurentUnixTimeStamp();
        // This check must come before the timestamp is overwritten, or it would compare the time
        // with itself. A missing key reads as 0 here.
        if (TimeUtil.IsLater(currentTimeStamp, PlayerPrefs.GetInt(PREF_KEY_VISIT_COMMUNITY_TIME))) {
            PlayerPrefs.SetInt(PREF_KEY_VISIT_COMMUNITY_COUNT, 0);
        }
        PlayerPrefs.SetInt(PREF_KEY_VISIT_COMMUNITY_TIME, currentTimeStamp);
        int visitCount = PlayerPrefs.GetInt(PREF_KEY_VISIT_COMMUNITY_COUNT, 0);
        PlayerPrefs.SetInt(PREF_KEY_VISIT_COMMUNITY_COUNT, visitCount + 1);
        PlayerPrefs.Save();
    }

    public static int CalculateAnimCoins(int coins) {
        // Integer division by 50, clamped to the range 3 to 20. For example, 120 coins give 2,
        // raised to 3; 500 give 10; 2000 give 40, lowered to 20.
        return Mathf.Max(Mathf.Min(coins / 50, 20), 3);
    }

    /// <summary>
    /// 判断是否第一次加载截图图片。只会在第一次进入获取截图的界面出现一次
    /// </summary>
    /// <returns>The first load screen image.</returns>
    public static bool IsFirstLoadScreenImage() {
        // Stays true until RecordIsNotFirstLoadScreenImage stores 1.
        return PlayerPrefs.GetInt(PREF_KEY_FIRST_LOAD_SCREENSHOT_IMAGE, 0) == 0;
    }

    public static void RecordIsNotFirstLoadScreenImage() {
        PlayerPrefs.SetInt(PREF_KEY_FIRST_LOAD_SCREENSHOT_IMAGE, 1);
        PlayerPrefs.Save();
    }

    public static bool IsSuperiorBundleCoinEnabel() {
        int lastTimeStamp = CPlayerPrefs.GetLastRewardCoinGotTime();
        // Needs the superior bundle unlocked and the current time later than the last reward-coin
        // time, as TimeUtil.IsLater judges it.
        return PlatformUtils.IsSuperiorBundleUnlocked() && TimeUtil.IsLater(TimeUtil.GetCurentUnixTimeStamp(), lastTimeStamp);
    }

    public static int GetChallengeCoinReward(int levelInChapter) {
        int coin = 0;
        // Levels outside 1 to 5 keep the default of 0, the same as level 1.
        switch (levelInChapter) {
            case 1:
                coin = 0;
                break;
            case 2:
                coin = 6;
                break;
            case 3:
                coin = 12;
                break;
            case 4:
                coin = 20;
                break;
            case 5:
                coin = 30;
                break;
        }

        return coin;
    }

	/// <summary>
	/// 免费浮动笔墨
	/// </summary>
	/// <returns><c>true</c> if this instance is float hint free; otherwise, <c>false</c>.</returns>
	public static bool IsFloatHintFree() {
        // Same condition as IsHintFree: not a tutorial, not challenge mode, and display level 20
        // or lower.
        return !IsTutorialLevel(GameRecord.CurrentLevel) && !SceneNavigator.mIsChallenge
		    && GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) <= 20;
    }

	/// <summary>
	/// 免费笔墨
	/// </summary>
	/// <returns><c>true</c> if this instance is hint free; otherwise, <c>false</c>.</returns>
	public static bool IsHintFree() {
        return !IsTutorialLevel(GameRecord.CurrentLevel) && !SceneNavigator.mIsChallenge
            && GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) <= 20;
	}

	/// <summary>
	/// 无广告直接显示笔墨
	/// </summary>
	/// <returns><c>true</c> if this instance is hint directly use; otherwise, <c>false</c>.</returns>
	public static bool IsHintDirectlyUse() {
        // IsHintDirectlyUseEnable always returns true, so this gives the same result as
        // IsHintFree. SensitiveZone.RenderPath relies on it to hand zones to PhysicsLinePainter.
        return !IsTutorialLevel(GameRecord.CurrentLevel) && !SceneNavigator.mIsChallenge
            && GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) <= 20
            && IsHintDirectlyUseEnable();
    }

	public static bool IsHintDirectlyUseEnable() {
		return true;
	}

	/// <summary>
	/// 判断是否是教程关卡
	/// </summary>
	/// <returns><c>true</c> if is tutorial level; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsTutorialLevel(int level) {
		// Tutorial status depends on the real level id, not the display number. Several methods
		// below call GameRecord.IsTutorialLevel instead of this one.
		int realId = GameRecord.GetRealLevelId(level);
        if (realId == 141 || realId == 142 || realId == 143 || realId == 41
			|| realId == 51 || realId == 537 || realId == 557) {
            return true;
        }
        return false;
	}

	public static bool ShouldShowFloatHintOrHintDialog(int currentLevel) {
		// Tutorial status and the display level come from GameRecord.CurrentLevel. The
		// currentLevel argument is used only for the UserBehaviour retry lookups.
		if (IsTutorialLevel(GameRecord.CurrentLevel) || SceneNavigator.mIsChallenge) {
			return false;
		}

		int displayId = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
		int randomShowHint = UserBehaviour.Instance.GetRandomRetryIntervalForShowHint(currentLevel);
		int retryCount = UserBehaviour.Instance.GetRetryCountForShowHint(currentLevel);

		// At display level 20 or lower, the prompt shows on retries 1, 3, 5 and so on. Above 20,
		// with a random interval of 4, it shows on retries 4, 6, 8 and so on.
		return (displayId <= 20 && retryCount >= 1 && (retryCount-1) % 2 == 0) 
			|| (displayId > 20 && retryCount >= randomShowHint && (retryCount - randomShowHint) % 2 == 0);
	}

	public static bool ShouldShowFloatLuckySpin(int currentLevel) {
		if (IsTutorialLevel(GameRecord.CurrentLevel) || SceneNavigator.mIsChallenge) {
			return false;
		}
		int displayId = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
		int randomShowHint = UserBehaviour.Instance.GetRandomRetryIntervalForShowHint(currentLevel);
		int retryCount = UserBehaviour.Instance.GetRetryCountForShowHint(currentLevel);
		// Shows above display level 10 with fewer than 200 coins, when the spin button is not
		// already shown. It starts two retries before the hint threshold, so an interval of 4
		// gives retry 2 onward.
		return displayId > 10 && GameRecord.CoinsVolume < 200
			&& !UserBehaviour.Instance.IsSpinButtonShow() && retryCount >= randomShowHint - 2	;
	}

	/// <summary>
	/// 判断是否应该显示点击提示
	/// </summary>
	/// <returns><c>true</c> if this instance should show hint hand; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool ShouldShowHintHand(int level) {
		// Display levels below 2 get no hand. The real-id list holds only five of the seven
		// tutorial ids used by IsTutorialLevel.
		if (GameRecord.GetDisplayLevel(level) < 2) {
			return false;
		}
		int realId = GameRecord.GetRealLevelId(level);
        if (realId == 141 || realId == 142 || realId == 143 || realId == 41
			|| realId == 51) {
            return false;
        }
		// This compares the raw level, not the display level.
		if (level > 30) {
			return false;
		}

		// No stored time means the hand has never shown, so it shows at once.
		if (!PlayerPrefs.HasKey(PREF_KEY_SHOW_HINT_GUIDE_TIME)) {
			return true;
		}

		int timestamp = PlayerPrefs.GetInt(PREF_KEY_SHOW_HINT_GUIDE_TIME);
		DateTime showTime = TimeUtil.UnixTimeStampToDateTime(timestamp);
		// Five-minute cooldown since SetHintHandShown. For example, last shown 4 minutes ago gives
		// false, and 5 minutes ago gives true.
		if ((DateTime.Now - showTime).TotalMinutes >= 5) {
			return true;
		}

		return false;
	}

	public static void SetHintHandShown() {
		int currentTimeStamp = TimeUtil.GetCurentUnixTimeStamp();
		PlayerPrefs.SetInt(PREF_KEY_SHOW_HINT_GUIDE_TIME, currentTimeStamp);
		PlayerPrefs.Save();
	}

    /// <summary>
    /// 判断是否应该显示社区奖励按钮
    /// </summary>
    /// <returns><c>true</c> if this instance should show community; otherwise, <c>false</c>.</returns>
    public static bool ShouldShowCommunity() {
		// Shows from display level 7 on, outside challenge mode and tutorials.
		return !SceneNavigator.mIsChallenge && !GameRecord.IsTutorialLevel(GameRecord.CurrentLevel) 
			&& GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) > 6;
    }

    /// <summary>
    /// 判断是否应该显示关卡提示按钮
    /// </summary>
    /// <returns><c>true</c> if this instance should show level hint button; otherwise, <c>false</c>.</returns>
    public static bool ShouldShowLevelHintBtn() {
		return !SceneNavigator.mIsChallenge
            && !IsTutorialLevel(GameRecord.CurrentLevel)
            && GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) > 1;
    }

    /// <summary>
    /// Determines whether this instance should show free coin button.
    /// </summary>
    /// <returns><c>true</c> if this instance should show free coin button; otherwise, <c>false</c>.</returns>
    public static bool ShouldShowFreeCoinBtn() {
        return !SceneNavigator.mIsChallenge
            && !GameRecord.IsTutorialLevel(GameRecord.CurrentLevel)
            && GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) >= 5;
    }

    /// <summary>
    /// Determines whether this instance should show free coin button guide.
    /// </summary>
    /// <returns><c>true</c> if this instance should show free coin button guide; otherwise, <c>false</c>.</returns>
    public static bool ShouldShowFreeCoinBtnGuide() {
        return false;
    }

    /// <summary>
    /// Determines whether this instance should show shop guide.
    /// </summary>
    /// <returns><c>true</c> if this instance should show shop guide; otherwise, <c>false</c>.</returns>
    public static bool ShouldShowShopGuide() {
        return false;
    }

    /// <summary>
    /// 判断是否显示擦除器引导
    /// </summary>
    /// <returns><c>true</c> if this instance should show eraser guide; otherwise, <c>false</c>.</returns>
    public static bool ShouldShowEraserGuide() {
        // Only in challenge mode, and only until CPlayerPrefs records that the eraser guide has
        // been shown.
        return SceneNavigator.mIsChallenge && !CPlayerPrefs.EverShowEraserGuide();
    }

	public static bool IsStickManLevel() {
		LevelInfo info = GameRecord.GetLevelInfo(GameRecord.CurrentLevel);
		if (info == null) {
			return false;
		}

		// A level counts as a stickman level only when its info exists and has a non-empty
		// NextLevelTip.
		if (string.IsNullOrEmpty(info.NextLevelTip)) {
			return false;
		}

		return true;
	}

    public static bool IsShowSpinButton() {
        // Uses a 500-coin limit, while ShouldShowFloatLuckySpin uses 200.
        return !UserBehaviour.Instance.IsSpinButtonShow() 
			&& GameRecord.CoinsVolume < 500
			&& GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) > 10;
    }

    public static void RecordRetryTimes() {
        if (!SceneNavigator.mIsChallenge) {
            // retryCount increases only from chapter id 2 on. retryLevel is not updated on
            // tutorial levels.
            if ((GameRecord.CurrentChapter.id - 1) >= 1) {
                GameRecord.retryCount += 1;
            }

            if (!GameRecord.IsTutorialLevel(GameRecord.CurrentLevel)) {
                GameRecord.retryLevel = GameRecord.CurrentLevel;
            }
        }
    }

    public static void RecordChallengeRetryTimes() {
        if (SceneNavigator.mIsChallenge) {
            // Counts only in challenge mode; IsShowChallengeInterstialAd compares this count with
            // the config.
            GameRecord.ChallengeRetryCount += 1;
        }
    }

    public static bool IsLoadInterstialAd() {
        if (SceneNavigator.mIsChallenge) {
            return false;
        }

		// Interstitials load only from display level 6 on, outside challenge mode.
		return GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) > 5;
    }

    public static bool IsShowInterstialAd() {

        if (SceneNavigator.mIsChallenge) {
            return false;
        }

        // No interstitial within 60 seconds of the last video ad, measured from the stored
        // timestamp.
        if (Utils.TimeUtil.GetCurentUnixTimeStamp() - CPlayerPrefs.GetInt("last_watch_video_ad_time", 0) < CHALLENGE_UNLOCKED_LEVELS) {
            return false;
        }

        // The chapter index starts at 0, so chapter id 1 never gets an interstitial.
        int level = GameRecord.CurrentChapter.id - 1;
        if (level <= 0) {
            return false;
        }

        // Test mode 2 also requires the interstitial interval kept by CPlayerPrefs to have passed.
        int interstialTestMode = ConfigController.GetInterstialTestMode();
        if (interstialTestMode == 2 && !CPlayerPrefs.IsOverInterstialInterval()) {
            return false;
        }

        // Chapter ids 2, 3 and 4 use multiple[0], [1] and [2]; id 5 and up use multiple[3]. For
        // example, multiple[0] = 1.5 with level times 4 needs retryCount of 6 or more.
        float[] multiple = ConfigController.GetInterstialTimesMultiple();
        if(level == 1) {
            return GameRecord.retryCount >= multiple[0] * ConfigController.GetInterstialLevelTimes();
        } else if(level == 2) {
            return GameRecord.retryCount >= multiple[1] * ConfigController.GetInterstialLevelTimes();
        } else if(level == 3) {
            return GameRecord.retryCount >= multiple[2] * ConfigController.GetInterstialLevelTimes();
        } else if(level >= 4) {

            if (interstialTestMode == 1) {
                // In test mode 1, once rewarded views exceed the configured number, the test
                // multiple replaces multiple[3]. Otherwise the check falls through to multiple[3].
                if (CPlayerPrefs.GetRewardedAdViewCount() > ConfigController.GetRewardedViewNumForInterstialAd()) {
                    return GameRecord.retryCount >= ConfigController.GetInterstialTestMultipleTimes() * ConfigController.GetInterstialLevelTimes();
                }
            }

            return GameRecord.retryCount >= multiple[3] * ConfigController.GetInterstialLevelTimes();
        }

        return false;
    }

    public static bool IsShowInterstialAdWhenRetry() {
        // With no current chapter, no ad is shown on retry.
        if (GameRecord.CurrentChapter == null) {
            return false;
        }

        if (Utils.TimeUtil.GetCurentUnixTimeStamp() - CPlayerPrefs.GetInt("last_watch_video_ad_time", 0) < CHALLENGE_UNLOCKED_LEVELS) {
            return false;
        }

        if (!ConfigController.IsRetryShowInterstialAd()) {
            return false;
        }

        // The chapter index, meaning chapter id minus 1, must reach the configured start chapter.
        if((GameRecord.CurrentChapter.id - 1) < ConfigController.GetChapterOnRetryShowInterstialAd()) {
            return false;
        }
        return true;
    }

    public static bool IsShowChallengeInterstialAd() {
        return GameRecord.ChallengeRetryCount >= ConfigController.GetChallengeInterstialLevelTimes();
    }

    public static bool IsShowContinuePage() {
        if (!IsContinuePageEnable()) {
            return false;
        }

        // Needs the page enabled in config, the current display level at or above the configured
        // start level, and enough counted plays.
        if(GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) < GetContinuePageStartShowLevel()) {
            return false;
        }

        return GameRecord.continueRetryCount >= GetContinuePageShowInterval();
    }

    public static void RecordPlayNone3StarTimes() {
        if(GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) >= GetContinuePageStartShowLevel()) {
            // Counts only from the start level on, matching the level test in IsShowContinuePage.
            GameRecord.continueRetryCount += 1;
        }
    }

    public static bool IsContinuePageEnable() {
        // The config returns an int; only 1 means enabled.
        return ConfigController.IsContinuePageEnable() == 1;
    }

    public static int GetContinuePageStartShowLevel() {
        return ConfigController.GetContinuePageBeginLevel();
    }

    public static int GetContinuePageShowInterval() {
        return ConfigController.GetContinuePageShowInterval();
    }

    public static bool IsShouldLoadInterstialAd() {
        // While an ad is loaded and config disables loading on retry for slot 2, nothing is
        // requested. Otherwise a load is needed if interstitials are allowed at this level and
        // slot 2 is not yet loaded.
        if(UserBehaviour.Instance.IsAdLoaded() && 
			ConfigController.IsDisableLoadAdWhenRetry(2)) { // 请求插屏广告
            return false;
        }
        if(IsLoadInterstialAd() && !AppInterstialAd.isAdLoaded(2)) {
            return true;
        }
        return false;
    }

    public static bool IsShouldLoadDoubleAd() {
        if (UserBehaviour.Instance.IsAdLoaded() &&
			ConfigController.IsDisableLoadAdWhenRetry(3)) { // 请求双倍奖励广告
            return false;
        }
        // Same pattern for slot 3: load when the double-reward ad isn't loaded and GiftManager
        // wants it.
        if (!AppHintRewardAd.Double.IsLoaded() && GiftManager.Instance.IsLoadDoubleAd()) {
            return true;
        }

        return false;
    }

    public static bool IsShouldLoadHintAd() {
        if (UserBehaviour.Instance.IsAdLoaded() &&
			ConfigController.IsDisableLoadAdWhenRetry(1)) { // 请求笔墨广告
            return false;
        }
        // A hint ad is needed only on levels where hints aren't free and no top hint ad is loaded.
        if (!IsHintFree() && !AppHintRewardAd.TopHint.IsLoaded()) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Records the cur level failure times. 更新数据，每次闯关失败触发
    /// </summary>
    public static void RecordCurLevelFailureTimes(bool isClickRetry) {
        // Counts failures only on new levels above MaxPassedLevel, outside challenge mode and
        // tutorials. The retry flag is only ever set to true here.
        if (!SceneNavigator.mIsChallenge 
			&& !GameRecord.IsTutorialLevel(GameRecord.CurrentLevel)
            && GameRecord.CurrentLevel > GameRecord.MaxPassedLevel) {
            PlatformUtils.RecordCurLevelFailureTimes();
            if(isClickRetry) {
                Reg.icClickRetry = isClickRetry;
            }
        }
    }

    public static void ResetCurLevelRetryTimes() {
        PlatformUtils.ResetCurLevelRetryTimes();
    }

    /// <summary>
    /// 记录未获得三星的关卡信息
    /// </summary>
    public static void RecordNone3StarPassedLevel(bool isForceRefresh, int starCount) {
        // A forced refresh rebuilds the list from the stored stars. A first pass with fewer than 3
        // stars sends just the current level. A rise from 1 or 2 stars to 3 rebuilds the list
        // without the current level. Any other change sends nothing.
        if(isForceRefresh) {
            UpdateNone3StarPassedLevel(false, starCount);
            return;
        }

        int levelStar = GameRecord.StarInfo.GetLevelStar(GameRecord.CurrentLevel);
        if(levelStar == 0 && starCount < 3) {
            UpdateNone3StarPassedLevel(true, starCount);
            return;
        }

        if(levelStar > 0 && levelStar < 3 && starCount == 3) {
            UpdateNone3StarPassedLevel(false, starCount);
        }
    }

    private static void UpdateNone3StarPassedLevel(bool isContainCurLevel, int starCount) {
        JSONObject jsonObject = new JSONObject();

        if (isContainCurLevel) {
            jsonObject.Add(GameRecord.CurrentLevel.ToString(), GameRecord.GetDisplayLevel(GameRecord.CurrentLevel));
        }

        // Scans level indices from the star list's count down to just above the tutorial count.
        // The entries are level index strings mapped to display numbers. When isContainCurLevel is
        // true, the loop adds nothing, so only the current level is sent.
        for (int i = GameRecord.StarInfo.starNumPerLevel.Count; i > GameRecord.TutorialLevelCount; i--) {
            int levelStar = GameRecord.StarInfo.GetLevelStar(i);

            if (levelStar > 0 && levelStar < 3 && !isContainCurLevel) {
                // Skips the current level once it has 3 stars, because its stored star count may
                // still be below 3.
                if (starCount == 3 && GameRecord.CurrentLevel == i) {
                    continue;
                } 
                else {
                    jsonObject.Add(i.ToString(), GameRecord.GetDisplayLevel(i));
                }
            }
        }

        PlatformUtils.RecordNone3StarPassedLevel(jsonObject.ToString());
    }

    public static void RecordPassedLevelInfos() {
        JSONObject jsonObject = new JSONObject();

        // Sends the stars needed to unlock the next chapter, together with the current chapter's
        // star total.
        jsonObject.Add("unlockStarCount", GameRecord.CurrentChapter.unlockNextChapterStarNum);
        jsonObject.Add("star", GameRecord.CurrentChapter.Star);

        PlatformUtils.RecordPassedLevelInfos(jsonObject.ToString());
    }

    public static bool ShouldShowShopSkinBtn() {
        return GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) >= 10;
    }

	public static bool ShouldShowSuperBundleEntryInWinpage() {
		int count = CPlayerPrefs.GetInt("show_superior_bundle_entry_count", 0);
		// Shown at most once, based on the stored count, and only while the bundle is locked and
		// its guide flag is set.
		return count < 1 && !PlatformUtils.IsSuperiorBundleUnlocked() && CPlayerPrefs.IsSuperiorBundleGuideShow();
	}

	public static bool IsShowRateGuide() {
        int level = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        // Shows at display levels 33 and 63, on non-tutorial levels, until the rate button has
        // been clicked.
        return !GameRecord.IsTutorialLevel(GameRecord.CurrentLevel) && (level == 33 || level == 63) && PlayerPrefs.GetInt(PREF_KEY_RATE_BTN_CLICKED, 0) < 1;
    }

    public static void RecordRateBtnClicked() {
        PlayerPrefs.SetInt(PREF_KEY_RATE_BTN_CLICKED, 1);
        PlayerPrefs.Save();
    }

	/// <summary>
	/// 判断是否显示浮动超值礼包
	/// </summary>
	/// <returns><c>true</c> if this instance is show float super bundle; otherwise, <c>false</c>.</returns>
	public static bool IsShowFloatSuperBundle() {

        if(ConfigController.IsVIPFuncHide()) {
            return false;
        }

		int level = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
		// Shows at display levels 30, 40 and 50, unless the rate guide or the win-page video
		// button is showing. The bundle must also be locked and its guide flag set.
		return !IsShowRateGuide()
			&& !GiftManager.Instance.IsShowWinpageVideoButton() 
			&& !PlatformUtils.IsSuperiorBundleUnlocked()
            && CPlayerPrefs.IsSuperiorBundleGuideShow()
            && (level == 30 || level == 40 || level == 50);
	}

	public static bool IsRewardBtnFree(int displayLevel) {
		// Free only at display level 5, and only until the free spin reward is used.
		return !CPlayerPrefs.IsFreeSpinRewardUsed() && displayLevel == 5;
	}

	public static bool IsShowFloatCoin() {
		// Uses the highest passed level, not the current one.
		return GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel) >= 20 
			&& PlatformUtils.IsNextDay();
	}

	public static bool IsShowFloatAd() {
		int level = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
		// Display levels 20 and up that end in 3 or 8, such as 23, 28 and 33.
		return level >= 20 && ((level % 10) == 3 || (level % 10) == 8);
	}

	public static bool IsShowSuperBundleItem() {
        if (ConfigController.IsVIPFuncHide()) {
            return false;
        }

		int maxLevel = GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel);
		// Requires display level 20 or higher for the highest passed level. The superior bundle,
		// the weekly subscription and ad-free status must all be absent.
		return maxLevel >= 20 && !PlatformUtils.IsSuperiorBundleUnlocked() 
            && !PlatformUtils.IsWeeklySubscribeUnlocked() && !PlatformUtils.IsAdFreeUser();
	}

    public static bool IsShowStickmanStage() {
        return !PlatformUtils.IsHideStickmanStage();
    }

	public static string GetHomeSceneName() {
		if (IsShowStickmanStage()) {
			// The scene name depends only on whether the stickman stage is hidden.
			return "HomeNew";
		}

		return "Home";
	}

    public static void SetDoubleCoinsFuncEnable(bool isEnable) {
        CPlayerPrefs.SetBool("double_coins_func_enable", isEnable);
        CPlayerPrefs.Save();
        // Enabling also stamps the start time, which opens a 1800-second window in
        // IsDoubleCoinsFuncEnable.
        if(isEnable) {
            RecordDoubleCoinsFuncStartTime(Utils.TimeUtil.GetCurentUnixTimeStamp());
        }
    }

    public static bool IsDoubleCoinsFuncEnable() {
        bool isEnable = CPlayerPrefs.GetBool("double_coins_func_enable", false);
        if (isEnable) {
            int time = CPlayerPrefs.GetInt("double_coins_func_start_time", 0);
            // For example, enabled 1000 seconds ago gives true, and 1800 seconds ago gives false.
            if(Utils.TimeUtil.GetCurentUnixTimeStamp() - time < 1800) {
                return true;
            }
        }
        return false;
    }

    public static void RecordDoubleCoinsFuncStartTime(int time) {
        CPlayerPrefs.SetInt("double_coins_func_start_time", time);
        CPlayerPrefs.Save();
    }

    public static bool IsLuckyRewardBoost() {
        int currentLevel = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        int maxLevel = GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel);
        return currentLevel == 12 && maxLevel <= 12 && !CPlayerPrefs.GetBool("is_show_boost_reward_guide", false);
    }

    public static bool IsLuckyRewardDoubleCoins() {
        int currentLevel = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        int maxLevel = GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel);
        return currentLevel == 22 && maxLevel <= 22 && !CPlayerPrefs.GetBool("is_got_free_double_coins", false);
    }

    public static bool IsLuckyRewardStickman() {
        int currentLevel = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        int maxLevel = GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel);
        return currentLevel == 32 && maxLevel <= 32;
    }

    public static bool IsDisableRewardBoost() {
        int time = CPlayerPrefs.GetInt("double_coins_func_start_time", 0);
        // The key holds a Unix timestamp after any call to SetDoubleCoinsFuncEnable(true). So this
        // is false only while the key is unset or below 5.
        return time >= 5;
    }

    public static bool IsShowFreeFloatPig() {
        int count = CPlayerPrefs.GetInt("free_float_pig_count", 0);
        // Allows three shows in all; RecordShowFreeFloatPigTime adds one each time.
        return count < 3;
    }

    public static void RecordShowFreeFloatPigTime() {
        int count = CPlayerPrefs.GetInt("free_float_pig_count", 0);
        count++;
        CPlayerPrefs.SetInt("free_float_pig_count", count);
        CPlayerPrefs.Save();
    }

    public static bool IsShowChapterStart() {
        int currentLevel = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        int maxLevel = GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel);

        // True at display levels 11, 21, 31 and so on, when the current level is at or past the
        // highest passed display level.
        return currentLevel > 10 && (currentLevel % 10 == 1) && currentLevel >= maxLevel;
    }

    public static bool IsStickmanLevelTestMode() {
        return ConfigController.IsStickmanLevelTest() == 1;
    }

    public static bool IsSubscriptionRewardCoinsEnabel() {
        int lastTimeStamp = GetLastVIPRewardCoinsGotTime();
        // Same pattern as IsSuperiorBundleCoinEnabel, but for the weekly subscription and its own
        // reward time key.
        return PlatformUtils.IsWeeklySubscribeUnlocked() && TimeUtil.IsLater(TimeUtil.GetCurentUnixTimeStamp(), lastTimeStamp);
    }

    public static void RecordVIPRewardCoinssGotTime() {
        CPlayerPrefs.SetInt("get_vip_reward_coin_time", TimeUtil.GetCurentUnixTimeStamp());
        CPlayerPrefs.Save();
    }

    public static int GetLastVIPRewardCoinsGotTime() {
        return CPlayerPrefs.GetInt("get_vip_reward_coin_time", 0);
    }

    public static void RecordVideoAdWatchTimes() {
        // Keeps two counts: one that ResetVideoAdWatchTimes can reduce, and a lifetime total.
        int count = CPlayerPrefs.GetInt("watch_video_ad_count", 0);
        count++;
        CPlayerPrefs.SetInt("watch_video_ad_count", count);
        int totalCount = CPlayerPrefs.GetInt("watch_video_ad_total_count", 0);
        totalCount++;
        CPlayerPrefs.SetInt("watch_video_ad_total_count", totalCount);
        CPlayerPrefs.Save();
    }

    public static void ResetVideoAdWatchTimes() {
        int count = CPlayerPrefs.GetInt("watch_video_ad_count", 0);
        // Removes one batch of 5 and keeps the remainder, so 7 becomes 2. Counts below 5 are left
        // alone.
        if(count >= 5) {
            count -= 5;
            CPlayerPrefs.SetInt("watch_video_ad_count", count);
            CPlayerPrefs.Save();
        }
    }

    public static int GetVideoAdWatchTimes() {
        return CPlayerPrefs.GetInt("watch_video_ad_count", 0);
    }

    public static int GetTotalVideoAdWatchTimes() {
        return CPlayerPrefs.GetInt("watch_video_ad_total_count", 0);
    }

    public static void RecordLastMainPageVIPGuideShowTime() {
        CPlayerPrefs.SetInt("last_mp_show_vip_guide_time", TimeUtil.GetCurentUnixTimeStamp());
        CPlayerPrefs.Save();
    }

    public static int GetLastMainPageVIPGuideShowTime() {
        return CPlayerPrefs.GetInt("last_mp_show_vip_guide_time", 0);
    }

    public static bool ShouldShowVIPGuideInMainPage() {
        return false;
    }
}
