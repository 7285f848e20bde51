/// <summary>
/// Kind of a shop entry. Ball is first, so a BallInfo (which never sets the base Type) is not
/// taken for a Blank filler cell.
/// </summary>
public enum PropItemType
{
    Ball,
    Blank,
}
