/// <summary>
/// What an upgrade button of the stage upgrades: the stage items or the stickman.
/// </summary>
public enum StageUpgradeButtonType
{
    ItemUpgrade,
    StickmanUpgrade
}
