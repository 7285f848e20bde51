/// <summary>
/// What an upgrade of the stickman stage raises: the stickmen, the dancers, the stereo or the lights.
/// </summary>
public enum StickUpgradeType
{
    Stickman,
    Dancer,
    Stereo,
    Light
}
