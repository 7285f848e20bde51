using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenge's timer bar: while playing, the time left runs down (game time) and the bar's fill
/// follows it, turning to the warning colour at the warning time; OnTimeChanged reports the time
/// left each frame it runs, the last time with 0.
/// </summary>
public class TimerProgress : MonoBehaviour
{
    [SerializeField]
    private Image fillImage;
    [SerializeField]
    private Color normalColor = Color.white;
    [SerializeField]
    private Color warningColor = new Color(0.89f, 0.3f, 0.3f);

    public event Action<float> OnTimeChanged;

    private float maxTime;
    private float time;
    private float warningTime;
    private bool isPlaying;

    /// <summary>
    /// Sets the full time, the time left and the warning time; the timer waits for Play.
    /// </summary>
    public void Init(float max, float current, float warning)
    {
        maxTime = max;
        time = current;
        warningTime = warning;
        isPlaying = false;
        UpdateBar();
    }

    public void Play()
    {
        isPlaying = time > 0;
    }

    public void Pause()
    {
        isPlaying = false;
    }

    /// <summary>
    /// Stops the timer and fills the bar again.
    /// </summary>
    public void Stop()
    {
        isPlaying = false;
        time = maxTime;
        UpdateBar();
    }

    private void Update()
    {
        if (!isPlaying)
        {
            return;
        }

        time = Mathf.Max(0, time - Time.deltaTime);
        if (time <= 0)
        {
            isPlaying = false;
        }
        UpdateBar();
        if (OnTimeChanged != null)
        {
            OnTimeChanged(time);
        }
    }

    private void UpdateBar()
    {
        fillImage.fillAmount = maxTime > 0 ? time / maxTime : 0;
        fillImage.color = time <= warningTime ? warningColor : normalColor;
    }
}
