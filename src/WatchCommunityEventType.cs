/// <summary>
/// What the player paid for in WatchPlayBackDialog, handed back with the watch_play_video event:
/// watching a leaderboard play, or going to the community page.
/// </summary>
public enum WatchCommunityEventType
{
    PlayVideo,
    GoToCommunity,
}
