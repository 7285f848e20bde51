/*
 * Connects the game to rewarded-video and full-screen ads. A completed video reported by the
 * native side runs one pending callback, full-screen requests are delayed 0.2 seconds by
 * coroutines, and a pause ad appears after five seconds without a touch. It also holds the ball
 * types not yet marked paid in CPlayerPrefs. Tapping the "getRandomGift" icon plays video "18";
 * when it completes, extraVideoCallback unlocks a random ball from that list and hides the icon
 * once the list is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class AdVedioCallBack : MonoBehaviour
{
    public static AdVedioCallBack Instance
    {
        get
        {
            return mInstance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        Debug.Log("+++AdVedioCallBack Awake: ");
        mInstance = this;
        DontDestroyOnLoad(gameObject);

        InitList();

        // The key ends up 1 whenever it was unset or 0.
        if (PlayerPrefs.GetInt("rate_btn_clicked", 0) == 0) //默认不显示
            PlayerPrefs.SetInt("rate_btn_clicked", 1); 
    }


    //回调函数，必须是公开的s
    public void handleResult(string result)
    {
        Debug.Log("+++AdVedioCallBack handleResult: " + result);
        if (!string.IsNullOrEmpty(result))
        {
            // Only a value of exactly 1 runs the callback; int.Parse throws on text that is not a
            // number.
            if (int.Parse(result) == 1)
            {
                Debug.Log("+++AdVedioCallBack");
                if (callback != null)
                {
					callback();
                    callback = null;
                }
            }
        }
    }

    public void SetCallback(Action action)
    {
		callback = action;
        if (Evledex4Unity.Instance.isDebug)
        {
            Debug.Log("+++ [Debug]VideoAd callback");
            // In debug mode the callback runs at once and is not cleared, so a later "1" result
            // runs it again.
            callback();
        }
    }

    private IEnumerator delayNormal(string index)
    {
        yield return new WaitForSeconds(0.2f);
        Evledex4Unity.Instance.AndroidFullAd(index);
    }

    private IEnumerator delayOver()
    {
        yield return new WaitForSeconds(0.2f);
        showDelayFull("11");
    }

    public void showDelayFull(string index)
    {
        // The coroutine is started by its method name, so this string must match delayNormal.
        StartCoroutine("delayNormal", index);
    }

    public void showDelayOver()
    {
        StartCoroutine("delayOver");
    }

    public void stopPauseTimer()
    {
        Debug.Log("+++ PauseAd Timer Stoped!");
        isPause = false;
    }

    public void startPauseTimer()
    {
        Debug.Log("+++ PauseAd Timer Started!");
        // Real time is used, so changes to Time.timeScale do not affect the five-second window.
        timeAtPauseStart = Time.realtimeSinceStartup;
        isPause = true;
    }

    void Update()
    {
        // After more than 5 real seconds, ad "11" is requested once; clearing isPause stops it
        // from repeating.
        if (isPause && Time.realtimeSinceStartup - timeAtPauseStart > 5)
        {
            isPause = false;
            Evledex4Unity.Instance.AndroidFullAd("11");
        }

        // Any touch while paused restarts the five-second window.
        if (isPause && Input.touchCount > 0)
        {
            Debug.Log("+++ PauseAd Timer Restarted!");
            timeAtPauseStart = Time.realtimeSinceStartup;
        }


        // CheckInVideoIconArea is true only on the frame a touch begins inside the icon, so each
        // tap is handled once.
        if (Evledex4Unity.Instance.CheckInVideoIconArea() == true)
        {
            string curIconName = Evledex4Unity.Instance.curIconName;

            if (curIconName != null && curIconName == "getRandomGift")
            {
                Evledex4Unity.Instance.ShowVideoAd("18");
                // The callback is set after the video is requested; in debug mode SetCallback
                // grants the gift at once.
                this.SetCallback(extraVideoCallback);
            }
        }
    }

    public void InitList()
    {
        // Keys and ball types are paired by position, and a key that reads false makes that ball a
        // gift candidate. Entries are appended without clearing the list.
        string[] keys = { @"paid_ball_type_BallTypeStart", @"paid_ball_type_Ball2",
            @"paid_ball_type_Ball5", @"paid_ball_type_Ball6",@"paid_ball_type_Ball7",@"paid_ball_type_Ball8",@"paid_ball_type_Ball9" };

        if (CPlayerPrefs.GetBool(keys[0]) == false)
            list.Add(BallType.BallTypeStart);
        if (CPlayerPrefs.GetBool(keys[1]) == false)
            list.Add(BallType.Ball2);
        if (CPlayerPrefs.GetBool(keys[2]) == false)  //5
            list.Add(BallType.Ball5);
        if (CPlayerPrefs.GetBool(keys[3]) == false)
            list.Add(BallType.Ball6);
        if (CPlayerPrefs.GetBool(keys[4]) == false)
            list.Add(BallType.Ball7);
        if (CPlayerPrefs.GetBool(keys[5]) == false)
            list.Add(BallType.Ball8);
        if (CPlayerPrefs.GetBool(keys[6]) == false)
            list.Add(BallType.Ball9);

    }

    public void extraVideoCallback()
    {
        // An empty list means every candidate ball has already been given.
        if (false == HasGift())
        {
            Debug.Log("+++ Get All Free Gift!!!");
            return;
        }
            
        string listStr = "";

        foreach (BallType ballType in list)
            listStr = listStr + " " + ballType.ToString();

        Debug.Log("+++ Before List:"+listStr);

        // The integer Random.Range excludes its maximum, so with 3 entries i is 0, 1 or 2.
        int i = UnityEngine.Random.Range(0, list.Count);

        Debug.Log("+++ Random number:"+i+"\nGET BALL:"+list[i]);

        BallManager.Instance.GetBallInfo(list[i]).IsPaid = true;

        BallManager.Instance.PaidForBall(list[i]);
        BallManager.Instance.SelectBall(list[i], true);


        DialogUtil.ShowDialogWithContext<GiftRemindDialogContext>("GiftRemindDialog",
                new GiftRemindDialogContext(GiftType.GiftType_UnlockBall, list[i] , true, null));


        watchAds = true;

        // Each type is added at most once, so this removes exactly the ball just given and it
        // cannot be given twice.
        list.Remove(list[i]);

        listStr = "";
        foreach (BallType ballType in list)
            listStr = listStr + " " + ballType.ToString();

        Debug.Log("+++ Now List:" + listStr);

        // Hiding the icon after the last gift stops further taps from starting videos.
        if (!HasGift())
            Evledex4Unity.Instance.HiddenVideoIcon();

    }

    public bool HasGift()
    {
        return list.Count != 0;
    }

}
