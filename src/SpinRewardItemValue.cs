/// <summary>
/// One lucky-spin slot: its prize kind, the prize amount (coins, boosts, or the ball/colour id) and
/// its weight in the draw. A struct: the dialogs copy it out, change it and store it back.
/// </summary>
public struct SpinRewardItemValue
{
    public SpinRewardItemType itemType;
    public int itemValue;
    public float chance;
}
