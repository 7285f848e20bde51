using SimpleJSON;

/// <summary>
/// One level of the level config: its id, the ink that still earns three or two stars, and the
/// tip that leads to the next level.
/// </summary>
public class LevelInfo
{
    public int Id { get; private set; }
    public int ThreeStarInk { get; private set; }
    public int TwoStarInk { get; private set; }
    public string NextLevelTip { get; private set; }

    public static LevelInfo ParseLevelInfo(JSONNode node)
    {
        if (node == null || node["id"].AsInt <= 0)
        {
            return null;
        }
        var info = new LevelInfo();
        info.Id = node["id"].AsInt;
        info.ThreeStarInk = node["three_star_ink"].AsInt;
        info.TwoStarInk = node["two_star_ink"].AsInt;
        info.NextLevelTip = node["next_level_tip"].Value;
        return info;
    }

    // Stars earned for the ink used: 3 within the three-star ink, 2 within the two-star ink, else 1.
    public int GetStarCount(int inkUsed)
    {
        if (inkUsed <= ThreeStarInk)
        {
            return 3;
        }
        return inkUsed <= TwoStarInk ? 2 : 1;
    }
}
