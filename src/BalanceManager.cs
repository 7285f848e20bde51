/*
 * Keeps a star balance, loaded from PlayerPrefs when the class is first used and saved on every
 * AddStars call.
 */
using UnityEngine;

public class BalanceManager
{
    static BalanceManager()
    {
        StarCount = PlayerPrefs.GetInt("balance_star_count");
    }

    public static int StarCount { get; private set; }

    public static void AddStars(int stars)
    {
        StarCount += stars;
        PlayerPrefs.SetInt("balance_star_count", StarCount);
        PlayerPrefs.Save();
    }
}
