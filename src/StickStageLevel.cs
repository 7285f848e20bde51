using System;

/// <summary>
/// One stage level: the heart total that reaches it. The level number is set from its place in the
/// config when the config is read.
/// </summary>
[Serializable]
public class StickStageLevel
{
    public int level;
    public long hearts;
}
