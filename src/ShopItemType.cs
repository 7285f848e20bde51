/// <summary>
/// What a coin-shop cell sells it for: a purchase (Price) or a rewarded video (Video, Video_Supply).
/// </summary>
public enum ShopItemType
{
    Price,
    Video,
    Video_Supply
}
