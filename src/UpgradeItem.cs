/// <summary>
/// The next upgrade an upgrade button offers: which item level it completes, what it upgrades,
/// its coin cost and the display level that unlocks it.
/// </summary>
public class UpgradeItem
{
    public int NextItemLevel { get; set; }
    public StickUpgradeType UpgradeType { get; set; }
    public float UnlockCoins { get; set; }
    public int UnlockProgress { get; set; }
}
