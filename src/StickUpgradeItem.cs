using System;

/// <summary>
/// One entry of the stickman stage upgrade config (upgrade_items, upgrade_stickmen,
/// unlock_stickmen), read by JsonUtility.
/// </summary>
[Serializable]
public class StickUpgradeItem
{
    public int id;
    public string name;
    public StickUpgradeType type;
    public int level;
    public int unlock_progress;
}
