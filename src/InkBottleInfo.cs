/// <summary>
/// Shop entry pairing an ink colour with prop data.
/// </summary>
public class InkBottleInfo : PropItem
{
    public InkColorType ColorType { get; set; }
}
