/// <summary>
/// The smaller level cell of the limited level list; it shows and answers taps as LevelElement does.
/// </summary>
public class LevelElementSmall : LevelElement
{
}
