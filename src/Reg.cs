/*
 * Static app-wide state: screen extents, stage arithmetic, one shared event dispatcher,
 * UnityEvents used as global signals, save paths, and flags passed between screens. Nothing here
 * resets the flags, so they keep their values until some other code changes them.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Non-generic subclasses are needed because Unity serializes only concrete UnityEvent types.
/// </summary>
[System.Serializable]
public class UnityBoolEvent : UnityEvent<bool> { }
[System.Serializable]
public class UnityStringEvent : UnityEvent<string> { }
[System.Serializable]
public class UnityIntEvent : UnityEvent<int> { }

public static class Reg
{
    /// <summary>
    /// Written by ResizeCamera as the camera's half-width and half-height in world units, and read
    /// by Spawner.
    /// </summary>
    public static Vector2 ScreenSize;

    public static List<int> CurrentStageDifficulties;

    public const int HitsPerStage = 10;

    /// <summary>
    /// A negative argument means use HitHead; stages are 1-based with 10 hits each, so 0–9 gives 1,
    /// 10 gives 2 and 25 gives 3.
    /// </summary>
    public static int CalculateStage(int hitHead = -1)
    {
        if (hitHead < 0)
        {
            hitHead = HitHead;
        }
        return hitHead / HitsPerStage + 1;
    }

    /// <summary>
    /// Created once when the type initializes; listeners stay attached until they are removed.
    /// </summary>
    public static readonly AppEventDispatcher EventDispatcher = new AppEventDispatcher();
    public static readonly UnityEvent OnStarCountChanged = new UnityEvent();
    public static readonly UnityEvent OnCoinCountChanged = new UnityEvent();
    public static readonly UnityEvent OnHeartCountChanged = new UnityEvent();
    public static readonly UnityEvent OnBottleColorChanged = new UnityEvent();
    public static readonly UnityEvent OnBallSpriteChanged = new UnityEvent();
    public static readonly UnityEvent OnHintCost = new UnityEvent();
    public static readonly UnityEvent OnLanguageChanged = new UnityEvent();
	/// <summary>
	/// Raised by PhysicsLinePainter on the first stroke it starts, as OnDrawWhenNoMorePens and
	/// OnDrawWhenNoMoreInk are on refused starts and OnDrawEnded and OnStickGuideStop are at stroke
	/// end.
	/// </summary>
	public static readonly UnityEvent OnLevelStartPainting = new UnityEvent();
    public static readonly UnityEvent OnChallengeGuideDialogClose = new UnityEvent();
    public static readonly UnityEvent OnDrawWhenNoMorePens = new UnityEvent();
    public static readonly UnityEvent OnDrawWhenNoMoreInk = new UnityEvent();
    public static readonly UnityEvent OnDrawEnded = new UnityEvent();
    public static readonly UnityEvent OnStickGuideStop = new UnityEvent();
    public static readonly UnityEvent OnGuideDialogClose = new UnityEvent();
    public static readonly UnityEvent OnRefreshUpgradeButton = new UnityEvent();
    public static readonly UnityEvent OnShowFloatPig = new UnityEvent();
    public static readonly UnityEvent OnFBConnected = new UnityEvent();
    public static readonly UnityBoolEvent OnUploadRecordComplete = new UnityBoolEvent();
    public static readonly UnityStringEvent OnLoadRecordComplete = new UnityStringEvent();
    public static readonly UnityIntEvent OnBoostTrigger = new UnityIntEvent();
    public static readonly UnityIntEvent OnStageStickmanChanged = new UnityIntEvent();
    public static readonly UnityEvent OnBoostCountDownTrigger = new UnityEvent();

    public static bool mIsLogin = false;

    public static bool isWin = false;

    /// <summary>
    /// Used by CalculateStage when no hit count is passed.
    /// </summary>
    public static int HitHead = 0;

    public static int HitHeadOffsetForTimeCalc = 0;

    /// <summary>
    /// These paths are computed once, during static initialization of Reg.
    /// </summary>
    public static string passedImgSavedPath = PlatformUtils.GetPassedImageSavePath();
	public static string imgSavedPath = PlatformUtils.GetImageSavePath();
	public static string videoSavedPath = PlatformUtils.GetVideoSavePath();
	public static string imgCachePath = PlatformUtils.GetImageCachePath();

	public static bool videoRecordStatus = false;
	public static bool icClickRetry = false;
	public static bool isFromHintNotify = false;
	public static bool isFromSuperBundleNotify = false;
	public static bool isFromStickManNotify = false;
	public static bool isFromLoginReward = false;
    public static bool isFromChallengeNotify = false;
    public static bool isFromVideoCommentNotify = false;
    public static bool isFromRewardNotify = false;
    public static bool isFromNewLevelNotify = false;
    public static bool isLoadScreenshotImages = false;

    public static bool isShowNewChapterInfo = false;
    public static bool isShowUnlockChapterDialog = false;
    public static bool isShowNewChallenge = false;
    public static bool isShowShopEntryInGamePage = false;
    public static bool isShowBoostGuide = false;
    public static bool isShowStickmanShowcaseDialog = false;

    public static bool isLaunchHomePage = false;

    public static StickUpgradeItem rareStickmanItem = null;
    public static int lastStickLevel = 0;

    public static bool isRecordUserBehavior = false;
}
