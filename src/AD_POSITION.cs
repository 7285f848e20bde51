/// <summary>
/// Interstitial ad positions; the value is the position number AppInterstialAd hands to the ad SDK.
/// The gaming page is the page a level or challenge is played on, position 2 as in
/// UserStrategy.IsShouldLoadInterstialAd.
/// </summary>
public enum AD_POSITION
{
    GAMING_PAGE = 2,
}
