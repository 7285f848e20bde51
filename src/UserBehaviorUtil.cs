using UnityEngine;

/// <summary>
/// Tracks what a new player taps, page by page: only while Reg.isRecordUserBehavior is set (from
/// the first start on the home page), logged, with the current level when asked.
/// </summary>
public static class UserBehaviorUtil
{
    public static void TrackUserBehavior(string page, string action, bool addLevelInfo = false)
    {
        if (!Reg.isRecordUserBehavior)
        {
            return;
        }
        string level = addLevelInfo ? " level " + GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) : "";
        Debug.Log("+++ UserBehavior: " + page + " " + action + level);
    }
}
