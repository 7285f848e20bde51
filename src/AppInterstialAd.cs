/*
 * Tracks which interstitial positions have been requested and shows each at most once per load.
 * Showing stamps "last_interstial_time", which CPlayerPrefs.IsOverInterstialInterval measures the
 * interval from.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Interstitial ads by position: loaded on request, shown through Evledex4Unity's full-screen ad.
/// </summary>
public static class AppInterstialAd
{
    /// <summary>
    /// The positions that have been loaded and not yet shown.
    /// </summary>
    private static readonly HashSet<int> loaded = new HashSet<int>();

    public static bool isAdLoaded(int position)
    {
        return loaded.Contains(position);
    }

    public static void LoadAd(int position)
    {
        loaded.Add(position);
    }

    public static void ShowAd(int position)
    {
        // Remove is true only for a loaded position. Each LoadAd therefore allows one ShowAd, and
        // a second show without a reload does nothing.
        if (loaded.Remove(position))
        {
            CPlayerPrefs.SetInt("last_interstial_time", Utils.TimeUtil.GetCurentUnixTimeStamp());
            Evledex4Unity.Instance.AndroidFullAd(position.ToString());
        }
    }

    /// <summary>
    /// The enum overloads pass the number on, so GAMING_PAGE becomes position 2.
    /// </summary>
    public static bool isAdLoaded(AD_POSITION position)
    {
        return isAdLoaded((int)position);
    }

    public static void LoadAd(AD_POSITION position)
    {
        LoadAd((int)position);
    }

    public static void ShowAd(AD_POSITION position)
    {
        ShowAd((int)position);
    }
}
