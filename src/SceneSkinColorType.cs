/// <summary>
/// Which obstacle colour of the current scene skin an object takes.
/// </summary>
public enum SceneSkinColorType
{
    StaticObstacle,
    DynamicObstacle,
}
