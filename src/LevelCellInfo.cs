/// <summary>
/// One cell of the level list: the level's order (from 1) and whether it is locked.
/// </summary>
public class LevelCellInfo
{
    public int Level;
    public bool IsLocked;
}
