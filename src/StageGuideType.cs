/// <summary>
/// The stage guide steps: the play button (first, second, third time), the item and stickman
/// upgrade buttons and the boost button.
/// </summary>
public enum StageGuideType
{
    Play,
    SecondPlay,
    ThirdPlay,
    ItemUpgrade,
    StickmanUpgrade,
    Boost
}
