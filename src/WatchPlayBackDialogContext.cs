/*
 * Carries the community event type that the replay dialog passes on when the player pays to watch.
 */
using UnityEngine;

public class WatchPlayBackDialogContext : DialogContext
{

    public WatchPlayBackDialogContext(WatchCommunityEventType type,string from = null) : base(from)
    {
        Type = type;
    }

    public WatchCommunityEventType Type { get; protected set; }
}
