/// <summary>
/// Shared numeric constants (the challenge's "Perfect" streak that sets the ball on fire).
/// </summary>
public static class ConstantKey
{
    public const int NUM_THREE = 3;
}
