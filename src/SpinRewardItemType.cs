/// <summary>
/// The prize kinds of a lucky-spin slot (SpinRewardDialog, SmallSpinRewardDialog).
/// </summary>
public enum SpinRewardItemType
{
    Ball,
    InkColor,
    Hint,
    CoinPack50,
    CoinPack150,
    CoinPack250,
    CoinPackSmall,
    CoinPackMedium,
    CoinPack300,
    CoinPack500,
    RemoveAds,
    Random,
    Empty,
    Booster1,
    Booster2,
    Stickman,
    DoubleCoins
}
