/*
 * Wraps the Android ad and payment Java classes in a lazily created object. On first access to
 * Instance it loads both classes, gets the current Unity activity and its window, and initialises
 * the native side. It then creates the two persistent GameObjects whose names Java uses to send
 * results back to AdVedioCallBack and AdPayCallback. The other methods forward banner, ad, video,
 * toast, share, exit and charge requests to static Java methods, checking ad-free state first
 * where needed. It also tracks the shown video icon so touches can be tested against it.
 */
using System;
using UnityEngine;

public class Evledex4Unity
{
    private static Evledex4Unity mInstance;

    private readonly string AndroidAdClassName = "com.offsdkcallabuse.UnityCallOffAbuse";
    private readonly string UnityPlayerName = "com.unity3d.player.UnityPlayer";
    private readonly string AndroidPayClassName = "paycom.payabuseoff.PayCallAbuseOff";

    /// <summary>
    /// When true, video requests are only logged and both callback components run their callbacks
    /// immediately.
    /// </summary>
    internal bool isDebug = false;

    /// <summary>
    /// Set by the two-argument Pay and used as the success payload in debug mode.
    /// </summary>
    internal string debugPayStr = "";

    public static Evledex4Unity Instance
    {
        get
        {
            // Init runs only on first access; every other method depends on the Java handles it
            // sets.
            if (mInstance == null)
            {
                mInstance = new Evledex4Unity();
                mInstance.Init();

            }
            return mInstance;
        }
    }

    public string curIconName = "";

    private AndroidJavaClass mAndroidAdClass;
    private AndroidJavaClass mAndroidPayClass;
    private AndroidJavaObject mActivity;
    private AndroidJavaObject mWindow;

    private bool isShowVideoIcon = false;

    private void Init()
    {
        if (mAndroidAdClass == null)
        {
            mAndroidAdClass = new AndroidJavaClass(AndroidAdClassName);
        }

        if (mAndroidPayClass == null)
        {
            mAndroidPayClass = new AndroidJavaClass(AndroidPayClassName);
        }

        if (mActivity == null)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass(UnityPlayerName))
            {
                // currentActivity is a static field of UnityPlayer; the using block disposes only
                // the class wrapper.
                mActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }

        if (mAndroidAdClass != null && mActivity != null)
        {
            // The native ad side needs the activity to initialise, so both must have loaded.
            mAndroidAdClass.CallStatic("init", mActivity);
        }

        if (mAndroidPayClass != null && mActivity != null)
        {
            mAndroidPayClass.CallStatic("onCreate", mActivity);
        }

        if (mWindow == null && mActivity != null)
        {
            mWindow = mActivity.Call<AndroidJavaObject>("getWindow");
        }

        GameObject callbackObj = new GameObject();
        callbackObj.name = "AdVedioCallBack";
        // Java targets callback objects by this exact name, so the GameObject name and the name
        // passed here must match.
        SetHandleName(callbackObj.name);

        // AddComponent on an active object runs Awake at once, which sets AdVedioCallBack.Instance
        // and builds the gift list.
        callbackObj.AddComponent<AdVedioCallBack>(); //添加自身

        GameObject callbackObj2 = new GameObject();
        callbackObj2.name = "PayCallback";

        if (mAndroidPayClass != null)
        {
            mAndroidPayClass.CallStatic("setHandleName", callbackObj2.name);
        }

        callbackObj2.AddComponent<AdPayCallback>(); //添加自身
    }

    private void SetHandleName(string name)
    {
        mAndroidAdClass.CallStatic("setHandleName", mActivity, name);
    }

    public void ShowBanner(String position)
    {

        // A nonzero NoAds value suppresses banners.
        if (PlayerPrefs.GetInt("NoAds", 0) != 0)
        {
            return;
        }
        Debug.Log("+++ ShowBanner: " + position);
        mAndroidAdClass.CallStatic("showBanner", mActivity, position);
    }

    public void CloseBanner()
    {
        Debug.Log("+++ CloseBanner: ");
        mAndroidAdClass.CallStatic("closeBannerAd", mActivity);
    }

    public void FbShare()
    {
        Debug.Log("+++ Share To Fb");
        mAndroidAdClass.CallStatic("shareFb", mActivity);
    }

    public void SetAdFree()
    {
        Debug.Log("+++ Ads is free now");
        PlayerPrefs.SetInt("IS_ADS_FREE", 1);
    }

    public void AndroidFullAd(String type)
    {
        // Skipped if SetAdFree has stored 1, or if GetNoAdsTimeLeft returns anything other than
        // "00:00".
        if(PlayerPrefs.GetInt("IS_ADS_FREE", 0) == 1 || !"00:00".Equals(CPlayerPrefs.GetNoAdsTimeLeft()))
        {
            Debug.Log("+++ FullAd: " + type + " is Free");
            return;
        }
        Debug.Log("+++ ShowFullScreenAd: " + type);
        mAndroidAdClass.CallStatic("showFullAd", mActivity, type);
    }

    public void ShowFullScreenAd(String type)
    {
        // Goes through the AdVedioCallBack coroutine, so AndroidFullAd runs 0.2 seconds later.
        AdVedioCallBack.Instance.showDelayFull(type);
    }

    public void ShowVideoAd(String type)
    {
        // In debug mode nothing is shown natively; the caller's callback runs through SetCallback
        // instead.
        if (isDebug)
        {
            Debug.Log("+++ [Debug]ShowVideoAd:" + type);
            return;
        }
        Debug.Log("+++ ShowVideoAd: " + type);
        mAndroidAdClass.CallStatic("showVideo", mActivity, type);
    }

    public void ExitGame()
    {
        if (mAndroidAdClass != null)
        {
            Debug.Log("+++ ExitGame: ");
            mAndroidAdClass.CallStatic("showExitDialog", mActivity, "Are you sure exit game?");
        }
    }

    public void Pay(int payid)
    {
        if (mAndroidPayClass != null)
        {
            Debug.Log("+++ pay id: " + payid);
            mAndroidPayClass.CallStatic("doCharge", payid);
        }
    }

    public void Pay(int payid, string payStr)
    {
        if (mAndroidPayClass != null)
        {
            Debug.Log("+++ pay id: " + payid);
            // Saved before charging so debug mode can return it as the payload.
            debugPayStr = payStr;
            mAndroidPayClass.CallStatic("doCharge", payid, payStr);
        }
    }

    public void ShowToast(string s)
    {
        Debug.Log("+++Show Tosat：" + s);
        mAndroidAdClass.CallStatic("toast", s);
    }

    public long getFakeServerTime()
    {
        DateTime startTime = new DateTime(1970, 1, 1);
        // Counts whole seconds from 1970-01-01 in local time: Ticks divided by TicksPerSecond
        // (10,000,000) drops fractions, so 90.7 seconds gives 90. The result follows the device
        // clock and time zone.
        return (DateTime.Now - startTime).Ticks / TimeSpan.TicksPerSecond;
    }

    public void Toast(string msg)
    {
        Debug.Log("+++ Show Toast:" + msg);
        mAndroidAdClass.CallStatic("showAlertDialog", msg);
    }

    public void ShareFB()
    {
        Debug.Log("+++ ShareFB");
        mAndroidAdClass.CallStatic("shareFb", mActivity);
    }

    public void ShowVideoRewardDlg(int gold)
    {
        string text = string.Format("Congratulations! Get a double rewards, Gold: {0}", gold);
        // Shows the text through Toast, which opens a native alert dialog rather than calling the
        // native toast.
        Toast(text);
    }

    public void ShowVideoIcon(string imgName)
    {
        // Each known name maps to a native position code and a box of x, y, w, h; any other name
        // shows nothing.
        if (imgName.Equals("getRandomGift"))
        {
            ShowVideoIcon(imgName, "18", 16, 2, 224, 70, false);
        }
        else if (imgName.Equals("unlock_icon"))
        {
            ShowVideoIcon(imgName, "19", 50, 50, 608, 400, false);
        }
        else if (imgName.Equals("title_icon"))
        {
            ShowVideoIcon(imgName, "19", 50, 35, 648, 220, false);
        }
    }

    public void ShowVideoIcon(string imgName, string position, int x, int y, int w, int h, bool animation)
    {
        // The flag and name are set before the native call so CheckInVideoIconArea and
        // AdVedioCallBack.Update can read them.
        isShowVideoIcon = true;
        curIconName = imgName;

        mAndroidAdClass.CallStatic("showVideoIcon", imgName, position, x, y, w, h, animation);
    }

    public void ShowVideoIcon()
    {
        ShowVideoIcon("doublereward_icon", "14", 70, 30, 226, 165, true);
    }

    public void HiddenVideoIcon()
    {
        Debug.Log("+++ Hide Video Icon");
        isShowVideoIcon = false;
        curIconName = "";
        mAndroidAdClass.CallStatic("hiddenVideoIcon");
    }

    public void NoCompleteHideIcon()
    {
        Debug.Log("+++ No Complete Hide Video Icon");
        // Unlike HiddenVideoIcon, this keeps curIconName.
        isShowVideoIcon = false;
        mAndroidAdClass.CallStatic("hiddenVideoIcon");
    }

    public bool CheckInVideoIconArea()
    {
        if (isShowVideoIcon == false)
            return false;

        // Only the first touch in its Began phase counts, so a held finger is tested once.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            float ptX = Input.GetTouch(0).position.x;
            float ptY = Input.GetTouch(0).position.y;

            // The hit test is done natively with screen pixel coordinates.
            bool IsInArea = mAndroidAdClass.CallStatic<bool>("checkVideoIconClick", ptX, ptY);

            Debug.Log("+++ CheckInVideoIconArea : x: " + ptX + " y: " + ptY + "flag: " + IsInArea);

            // The unlock icon hides itself when tapped; other icons stay until hidden elsewhere.
            if (IsInArea == true && curIconName.Equals("unlock_icon"))
            {
                HiddenVideoIcon();
            }

            return IsInArea;
        }

        return false;
    }

    public string dealText(string stringIn)
    {
        Debug.Log("+++ StringIn== " + stringIn + " ---StringOut== " + stringIn);
        // Returns the input unchanged.
        return stringIn;
    }

    public void LogGOsChildsName(GameObject go)
    {
        Transform[] childs = go.GetComponentsInChildren<Transform>();
        string loginfo = "+++ GameObject " + go.name + " has childs as follow: ";

        foreach (Transform child in childs)
        {
            loginfo = loginfo + "\n" + child.name;
        }

        Debug.Log(loginfo);
    }

    public void HideChildByName(GameObject go, string[] names)
    {
        // GetComponentsInChildren includes go itself and, by default, skips inactive children.
        Transform[] childs = go.GetComponentsInChildren<Transform>();
        string loginfo = "+++ GameObject " + go.name + " has childs as follow: ";

        foreach (Transform child in childs)
        {
            for (int i = 0; i < names.Length; i++)
            {
                // Names must match exactly, and a match at any depth is deactivated.
                if (names[i] == child.name)
                {
                    child.gameObject.SetActive(false);
                    Debug.Log("+++ child [" + child.name + "] has been deactivated");
                }
            }
            loginfo = loginfo + "\n" + child.name;
        }

        Debug.Log(loginfo);
    }

    public void plusLog(object obj)
    {
        Debug.Log("+++ " + obj);
    }
    
}
