/*
 * Carries a VIP reward's coin amount and whether it is the first reward, which the dialog shows in
 * its multiple-reward layout.
 */
using UnityEngine;

public class VIPDailyRewardDialogContext : DialogContext
{
    public VIPDailyRewardDialogContext(bool isFirstReward, int coin, string from = null) : base(from)
    {
        Coin = coin;
        IsFirstReward = isFirstReward;
    }

    public int Coin { get; protected set; }

    public bool IsFirstReward { get; protected set; }
}
