/*
 * Holds the video URL that the video player dialog loads.
 */
using UnityEngine;

public class VideoPlayerContext : DialogContext
{
	public VideoPlayerContext (string videoURL): base(null)
    {
        VideoURL = videoURL;
    }

    public string VideoURL { get; set; }
}
