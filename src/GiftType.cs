/// <summary>
/// Gift and prize kinds of the win page, gift reminders, spins and scratch cards. None (the
/// default) means "not chosen yet".
/// </summary>
public enum GiftType
{
    None,
    Coin_50,
    Coin_100,
    Coin_150,
    Coin_200,
    Coin_240,
    Coin_250,
    Coin_300,
    Coin_500,
    Coin_50_200,
    Coin_200_300,
    Coin_300_500,
    Coin_400_600,
    Coin_800_1200,
    Hint,
    DoubleCoins,
    NoAd,
    Ball,
    EffectBall,
    Ball_RandomCoin,
    InkColor,
    Ink_RandomCoin,
    Skin,
    SpinReward,
    SpinReward_Box,
    ScratchCard,
    Stickman,
    Boost1,
    Boost2,
    NoReward,
    GiftType_UnlockBall,
}
