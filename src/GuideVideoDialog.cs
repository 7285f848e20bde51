/*
 * Plays a tutorial video full screen and reports when it has finished. Start renders the video
 * into a screen-sized RenderTexture shown by a RawImage and prepares it, and the video and
 * background audio start once preparation completes. The dialog closes when the video ends or when
 * the close button is pressed. Close fades the background on unscaled time and only after the fade
 * closes the dialog and dispatches stage_guide_1_finished.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class GuideVideoDialog : Dialog 
{
	[SerializeField]
	private CanvasGroup bgCanvasGroup;
    [SerializeField]
    private RectTransform bgTransform;
    [SerializeField]
    private VideoPlayer videoPlayer;
    [SerializeField]
    private AudioSource bgAudio;
    
    private float totalTime;
	private bool isClosing = false;

    private static readonly float ShowAnimDuration = 0.25f;

    void Start()
    {
        // The third argument is the depth buffer size in bits.
        videoPlayer.targetTexture = new RenderTexture(Screen.width, Screen.height, 16);
        videoPlayer.GetComponent<RawImage>().texture = videoPlayer.targetTexture;

        videoPlayer.prepareCompleted += OnVideoPrepared;
        videoPlayer.loopPointReached += OnEndReached;
        videoPlayer.Prepare();
	}

	void OnDestroy()
	{
        videoPlayer.prepareCompleted -= OnVideoPrepared;
        videoPlayer.loopPointReached -= OnEndReached;
        Destroy(videoPlayer.targetTexture);
    }

    public override void Show()
    {
        base.Show();
    }

    void OnVideoPrepared(VideoPlayer player)
    {
		ResumePlaying();
    }

    void OnEndReached(VideoPlayer player)
    {        
        Close();
    }

	private void ResumePlaying()
	{
		videoPlayer.Play();
		bgAudio.UnPause();
		if (!bgAudio.isPlaying)
		{
			bgAudio.Play();
		}
	}

	private void PausePlaying()
	{
        videoPlayer.Pause();
        bgAudio.Pause();
    }

    public void OnCloseClicked()
    {
        Close();
    }

    public void OnPlayClicked()
    {
        if (videoPlayer.isPlaying)
        {
            PausePlaying();
        }
        else
        {
            ResumePlaying();
        }
    }

	public override void Close()
	{
		// Both the end-of-video event and the button can call Close; this guard stops a second
		// fade and a second stage_guide_1_finished dispatch.
		if (isClosing) return;

		isClosing = true;

        bgCanvasGroup.DOFade(0, 0.8f).SetUpdate(true)
			.OnComplete(() =>
			{
				base.Close();

				Reg.EventDispatcher.DispatchEvent("stage_guide_1_finished");
			});
	}
}
