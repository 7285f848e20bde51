using UnityEngine;

/// <summary>
/// Plays a placement's rewarded video when the player asks for one. The placement reports
/// "&lt;tag&gt;VideoRewarded" and "&lt;tag&gt;VideoClosed" when it has played (AppHintRewardAd.ShowAd), and
/// "&lt;tag&gt;VideoLoaded" when it is loaded; with no video ready it is loaded and the player told so.
/// </summary>
public class VideoController
{
    private static VideoController instance;

    public static VideoController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new VideoController();
            }
            return instance;
        }
    }

    public void TryLookVideo(AppHintRewardAd ad)
    {
        Debug.Log("+++ VideoController.TryLookVideo: " + ad.tag);
        if (ad.IsLoadedWhenShow())
        {
            ad.ShowAd();
        }
        else
        {
            PlatformUtils.showToastNoAds();
        }
    }
}
