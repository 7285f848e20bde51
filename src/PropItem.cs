/// <summary>
/// A shop entry (ball, ink bottle or blank filler cell). The paid flag here is the entry's view
/// of ownership; BallManager and InkColorManager read and write the saved flags.
/// </summary>
public class PropItem
{
    public PropItemType Type { get; set; }
    public bool IsPaid { get; set; }
    public int CostCoin { get; set; }

    public void SetPaid(bool isPaid)
    {
        IsPaid = isPaid;
    }
}
