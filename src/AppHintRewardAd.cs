/*
 * Rewarded-video placements, one static instance per tag. A caller checks IsLoadedWhenShow, then
 * calls ShowAd. The reward comes back as events named after the tag on Reg.EventDispatcher, not as
 * a return value.
 */
using System;
using UnityEngine;

/// <summary>
/// A rewarded-video placement. Its video plays through Evledex4Unity and AdVedioCallBack; the
/// placement reports "&lt;tag&gt;VideoLoaded", "&lt;tag&gt;VideoRewarded" and "&lt;tag&gt;VideoClosed".
/// </summary>
public class AppHintRewardAd
{
    /// <summary>
    /// The ad type string passed to ShowVideoAd by every placement.
    /// </summary>
    private const string VideoAdType = "18";

    public static readonly AppHintRewardAd Boost = new AppHintRewardAd("Boost");
    public static readonly AppHintRewardAd ChallengeContinue = new AppHintRewardAd("challengeContinue");
    public static readonly AppHintRewardAd ChallengeContinue2 = new AppHintRewardAd("challengeContinue2");
    public static readonly AppHintRewardAd ChallengeMode = new AppHintRewardAd("challenge");
    public static readonly AppHintRewardAd ChallengeReward = new AppHintRewardAd("challengeReward");
    public static readonly AppHintRewardAd ChapterReward = new AppHintRewardAd("chapterReward");
    public static readonly AppHintRewardAd Double = new AppHintRewardAd("double");
    public static readonly AppHintRewardAd FloatLuckySpin = new AppHintRewardAd("FLS");
    public static readonly AppHintRewardAd FreeCoins = new AppHintRewardAd("FC");
    public static readonly AppHintRewardAd GetInk = new AppHintRewardAd("getInk");
    public static readonly AppHintRewardAd Hint = new AppHintRewardAd("hint");
    public static readonly AppHintRewardAd LoginReward = new AppHintRewardAd("login");
    public static readonly AppHintRewardAd NoAds = new AppHintRewardAd("NoAds");
    public static readonly AppHintRewardAd SupplyInk = new AppHintRewardAd("supplyInk");
    public static readonly AppHintRewardAd TopHint = new AppHintRewardAd("topHint");

    /// <summary>
    /// The prefix of this placement's event names. For example, Boost reports "BoostVideoRewarded"
    /// and "BoostVideoClosed", which BoosterButton listens for.
    /// </summary>
    public readonly string tag;

    /// <summary>
    /// The constructor is private, so the static fields above are the only placements.
    /// </summary>
    private AppHintRewardAd(string tag)
    {
        this.tag = tag;
    }

    // The ad stand-in always has a video ready.
    public bool IsLoaded()
    {
        // Readiness depends only on an AdVedioCallBack instance existing.
        return AdVedioCallBack.Instance != null;
    }

    public bool IsLoadedWhenShow()
    {
        // When no video is ready, this starts a load and answers false, so the caller can tell the
        // player that no ad is available.
        if (!IsLoaded())
        {
            LoadAd();
            return false;
        }
        return true;
    }

    public void LoadAd()
    {
        // A ready placement reports "<tag>VideoLoaded" at once. Otherwise nothing is dispatched.
        if (IsLoaded())
        {
            Reg.EventDispatcher.DispatchEvent(new AppEvent(tag + "VideoLoaded"));
        }
    }

    public void ShowAd()
    {
        Debug.Log("+++ AppHintRewardAd.ShowAd: " + tag);
        Evledex4Unity.Instance.ShowVideoAd(VideoAdType);
        // The callback reports the reward (payload: the tag) before the close. Listeners such as
        // BoosterButton mark the reward on the first event and act on the second, so the order
        // matters.
        AdVedioCallBack.Instance.SetCallback(() =>
        {
            Reg.EventDispatcher.DispatchEvent(new AppEvent<string>(tag + "VideoRewarded", tag));
            Reg.EventDispatcher.DispatchEvent(new AppEvent(tag + "VideoClosed"));
        });
    }
}
