/// <summary>
/// Scene themes. Saved as int; Default must stay 0 (SceneSkinManager resets the gift skin to 0).
/// </summary>
public enum SceneSkinType
{
    Default,
    Sky,
    Candy,
}
