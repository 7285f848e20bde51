using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boost button of the stage. A boost taps the stage by itself for a while (each tick adds
/// the hearts of one tap through Reg.OnBoostTrigger). A click spends a free boost when there is
/// one, else plays the Boost rewarded video. "boost_speed" (seconds, from the float pig) starts a
/// boost too. The copy in the stage guide does not boost itself: it hands the boost to the home
/// page's button through "boost_speed" and closes the guide.
/// </summary>
[RequireComponent(typeof(Button))]
public class BoosterButton : MonoBehaviour
{
    private const int BOOST_SECONDS = 30;
    private const float BOOST_TICK = 0.2f;

    [SerializeField]
    private Text timeText;
    [SerializeField]
    private Text freeTimesText;
    [SerializeField]
    private GameObject videoIcon;

    private bool isFromGuide;
    private bool isBoosting;
    private bool isWaitingVideo;
    private bool isRewarded;
    private float boostTimeLeft;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClicked);
        Reg.EventDispatcher.AddEventListener<AppEvent<int>>("boost_speed", OnBoostSpeed);
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("BoostVideoRewarded", OnVideoRewarded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("BoostVideoClosed", OnVideoClosed);
    }

    void Start()
    {
        UpdateView();
    }

    void OnDestroy()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<int>>("boost_speed", OnBoostSpeed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("BoostVideoRewarded", OnVideoRewarded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("BoostVideoClosed", OnVideoClosed);
    }

    public bool IsBoosting()
    {
        return isBoosting;
    }

    public void SetIsFromGuide(bool isFromGuide)
    {
        this.isFromGuide = isFromGuide;
    }

    private void OnClicked()
    {
        if (isBoosting || isWaitingVideo)
        {
            return;
        }
        SoundHelper.Button();
        if (CPlayerPrefs.GetFreeBoostTimes() > 0)
        {
            CPlayerPrefs.AddFreeBoostTimes(-1);
            Boost(BOOST_SECONDS);
        }
        else if (AppHintRewardAd.Boost.IsLoadedWhenShow())
        {
            isWaitingVideo = true;
            isRewarded = false;
            AppHintRewardAd.Boost.ShowAd();
        }
        else
        {
            PlatformUtils.showToastNoAds();
        }
        PlatformUtils.ReportEvent("stage", "boost", isFromGuide ? "guide" : "home");
        UpdateView();
    }

    private void Boost(int seconds)
    {
        if (isFromGuide)
        {
            Reg.EventDispatcher.DispatchEventWith<int>("boost_speed", seconds);
            Reg.OnGuideDialogClose.Invoke();
        }
        else
        {
            StartBoost(seconds);
        }
    }

    private void OnBoostSpeed(AppEvent<int> evt)
    {
        if (!isFromGuide)
        {
            StartBoost(evt.data);
        }
    }

    private void OnVideoRewarded(AppEvent<string> evt)
    {
        if (isWaitingVideo)
        {
            isRewarded = true;
            UserStrategy.RecordVideoAdWatchTimes();
        }
    }

    private void OnVideoClosed(AppEvent evt)
    {
        if (!isWaitingVideo)
        {
            return;
        }
        isWaitingVideo = false;
        if (isRewarded)
        {
            isRewarded = false;
            Boost(BOOST_SECONDS);
        }
        UpdateView();
    }

    // A running boost gets the new seconds on top.
    private void StartBoost(int seconds)
    {
        Debug.Log("+++ BoosterButton boost " + seconds + "s");
        // a boost won before the button is unlocked shows the button with its countdown
        gameObject.SetActive(true);
        boostTimeLeft += seconds;
        if (!isBoosting)
        {
            isBoosting = true;
            Reg.OnBoostTrigger.Invoke(0);
            StartCoroutine(BoostTask());
        }
        UpdateView();
    }

    private IEnumerator BoostTask()
    {
        while (boostTimeLeft > 0)
        {
            yield return new WaitForSeconds(BOOST_TICK);
            boostTimeLeft -= BOOST_TICK;
            Reg.OnBoostTrigger.Invoke(1);
            UpdateView();
        }
        boostTimeLeft = 0;
        isBoosting = false;
        UpdateView();
    }

    private void UpdateView()
    {
        int freeTimes = CPlayerPrefs.GetFreeBoostTimes();
        timeText.gameObject.SetActive(isBoosting);
        timeText.text = string.Format("{0}s", (int)System.Math.Ceiling(boostTimeLeft));
        freeTimesText.gameObject.SetActive(!isBoosting && freeTimes > 0);
        freeTimesText.text = string.Format("x{0}", freeTimes);
        videoIcon.SetActive(!isBoosting && freeTimes <= 0);
    }
}
