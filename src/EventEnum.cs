/// <summary>
/// Event names raised through Reg.EventDispatcher, used by their ToString(): the NoAds video
/// placement (AppHintRewardAd.NoAds) reports "NoAdsVideoLoaded", "NoAdsVideoRewarded" and
/// "NoAdsVideoClosed".
/// </summary>
public enum EventEnum
{
    NoAdsVideoLoaded,
    NoAdsVideoRewarded,
    NoAdsVideoClosed,
}
