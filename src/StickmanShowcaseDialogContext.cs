/// <summary>
/// The context of the stickman showcase dialog: the rare stickman to show.
/// </summary>
public class StickmanShowcaseDialogContext : DialogContext
{
    public StickmanShowcaseDialogContext(StickUpgradeItem stickmanItem, string from = null) : base(from)
    {
        StickmanItem = stickmanItem;
    }

    public StickUpgradeItem StickmanItem { get; private set; }
}
