using System;

/// <summary>
/// The stickman stage's upgrade config (Resources Config/stick_upgrade_config), read by JsonUtility:
/// the stage levels, the item upgrades, the stickman upgrades and the rare stickmen.
/// </summary>
[Serializable]
public class StickUpgradeConfig
{
    public StickStageConfig stage_config;
    public StickUpgradeItem[] upgrade_items;
    public StickUpgradeItem[] upgrade_stickmen;
    public StickUpgradeItem[] unlock_stickmen;
}
