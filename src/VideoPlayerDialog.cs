/*
 * Plays a video from a URL inside a dialog that slides up from below and has top and bottom
 * control bars. Start renders the video into a screen-sized texture and begins preparing it. When
 * preparation finishes, the loading indicator is removed, the video's duration becomes the slider
 * range and playback starts. While the video plays, LateUpdate copies the playback time into the
 * clock text and the slider, and slider edits seek the player. Reaching the end or pressing close
 * slides the dialog down before the base close runs.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Video;
using UnityEngine.UI;

public class VideoPlayerDialog : Dialog<VideoPlayerContext>
{
    static readonly float ShowAnimDuration = 0.25f;
    static readonly float SwitchAnimDuration = 0.2f;

    [SerializeField]
    CanvasGroup bgCanvasGroup;

    [SerializeField]
    RectTransform bgTransform;

    [SerializeField]
    RectTransform topTransform;

    [SerializeField]
    RectTransform bottomTransform;

    [SerializeField]
    VideoPlayer videoPlayer;

    [SerializeField]
    Slider slider;

    [SerializeField]
    Button playButton;

    [SerializeField]
    Text timeText;

    [SerializeField]
    Button bigPlayButton;

    [SerializeField]
    GameObject loadingObject;

    [SerializeField]
    Sprite playSprite;

    [SerializeField]
    Sprite pauseSprite;

    float totalTime;
    bool isClosing;
    bool barsAreHidden;

	void Start () 
    {
        bigPlayButton.gameObject.SetActive(false);
        playButton.interactable = false;
        slider.interactable = false;
        HideBars(false);

        // The texture has a 16-bit depth buffer, and the RawImage on the player object displays
        // it.
        videoPlayer.targetTexture = new RenderTexture(Screen.width, Screen.height, 16);
        videoPlayer.GetComponent<RawImage>().texture = videoPlayer.targetTexture;
        videoPlayer.url = dialogContext.VideoURL;
        // Handlers are attached before Prepare so completion is not missed, and they are detached
        // in OnDestroy.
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

    void LateUpdate()
    {
        if (videoPlayer.isPlaying)
        {
            // Times are cut to whole seconds, so 125.7 seconds of a 300-second video shows as
            // "02:05 / 05:00".
            int time = (int)videoPlayer.time;
            int total = (int)totalTime;
            timeText.text = string.Format("{0:D2}:{1:D2} / {2:D2}:{3:D2}", time / 60, time % 60, total / 60, total % 60);
            slider.value = (float)videoPlayer.time;
        }
    }

    public override void Show()
    {
        base.Show();
        bgCanvasGroup.alpha = 0f;
        bgCanvasGroup.DOFade(1f, ShowAnimDuration);
        bgTransform.anchoredPosition = new Vector2(0f, -Screen.height);
        bgTransform.DOAnchorPosY(0f, ShowAnimDuration);
    }

    void OnVideoPrepared(VideoPlayer player)
    {
        Destroy(loadingObject);
        loadingObject = null;

        // Duration comes from frames divided by rate, so 3000 frames at 30 fps gives 100 seconds
        // of slider range.
        totalTime = (float)videoPlayer.frameCount / videoPlayer.frameRate;
        slider.maxValue = totalTime;
        slider.interactable = true;
        playButton.interactable = true;
        ResumePlaying();
    }

    void OnEndReached(VideoPlayer player)
    {
        Close();
    }

    void ResumePlaying()
    {
        videoPlayer.Play();
        playButton.image.sprite = pauseSprite;
        bigPlayButton.gameObject.SetActive(false);
    }

    void PausePlaying()
    {
        videoPlayer.Pause();
        playButton.image.sprite = playSprite;
        bigPlayButton.gameObject.SetActive(true);
    }

    public void OnSliderValueChanged()
    {
        // Slider moves are ignored until the video is prepared, because seeking needs a loaded
        // clip.
        if (videoPlayer.isPrepared)
        {
            videoPlayer.time = slider.value;
        }
    }

    public void OnBackgroundClicked()
    {
        if (barsAreHidden)
        {
            ShowBars(true);
        }
        else
        {
            HideBars(true);
        }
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
        // Stops a second close, such as the end being reached during the slide-out, from starting
        // another slide-out and calling base.Close twice.
        if (isClosing)
        {
            return;
        }
        isClosing = true;
        bgCanvasGroup.DOFade(0f, ShowAnimDuration);
        // base.Close waits until the slide-out finishes, so the dialog stays visible while it
        // animates away.
        bgTransform.DOAnchorPosY(-Screen.height, ShowAnimDuration).OnComplete(() => base.Close());
    }

    void HideBars(bool animated)
    {
        barsAreHidden = true;
        // An offset of 260 units pushes the bars off screen. A duration of zero, used in Start,
        // places them at once.
        topTransform.DOAnchorPosY(260f, animated ? SwitchAnimDuration : 0f);
        bottomTransform.DOAnchorPosY(-260f, animated ? SwitchAnimDuration : 0f);
    }

    void ShowBars(bool animated)
    {
        barsAreHidden = false;
        topTransform.DOAnchorPosY(0f, animated ? SwitchAnimDuration : 0f);
        bottomTransform.DOAnchorPosY(0f, animated ? SwitchAnimDuration : 0f);
    }
}
