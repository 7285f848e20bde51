using System;

/// <summary>
/// The stage part of the stickman upgrade config: the stage levels in order.
/// </summary>
[Serializable]
public class StickStageConfig
{
    public StickStageLevel[] levels;
}
