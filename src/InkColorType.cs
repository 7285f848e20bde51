/// <summary>
/// Ink (line) colours. Saved as int and compared as the range Black..Purple, so the order stays.
/// </summary>
public enum InkColorType
{
    Black,
    Red,
    Blue,
    Orange,
    Green,
    Purple,
}
