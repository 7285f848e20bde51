/*
 * Runs the settings page. On Start it fills in the version and language texts, sets the sound,
 * music and notification switches from GameOptions, slides the page in and subscribes to language,
 * payment, connect and record-sync events. Start subscribes and OnDestroy unsubscribes the same
 * five handlers, so none of them keeps running after the page is gone. The save and load buttons
 * pass work to DataSyncMonitor only when it reports a connection. Results come back through
 * OnUploadRecordComplete and OnLoadRecordComplete.
 */
using DG.Tweening;
using static Reg;
using Controllers;
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : BasePageController
{
    [SerializeField] private Text versionText;
    [SerializeField] private Switch soundSwitch;
    [SerializeField] private Switch musicSwitch;
    [SerializeField] private Switch notificationSwitch;
    [SerializeField] private Text langText;

    [SerializeField] private Button saveButton;
    [SerializeField] private Button loadButton;
    [SerializeField] private GameObject fbConnectObject;
	/// <summary>
	/// Shown only when PlatformUtils does not report VIP features; loginObj is shown in the
	/// opposite case.
	/// </summary>
	[SerializeField] [Header("FeaturesControll")] private GameObject logoObj;
	[SerializeField] private GameObject loginObj;

    // Use this for initialization
    private void Start()
    {
        versionText.text = PlatformUtils.GetVersionName();
        langText.text = LanguageManager.Instance.GetDisplayLang();

        soundSwitch.GetComponent<Button>().onClick.AddListener(OnSoundSwitchClicked);
        // Reset puts each switch in line with the saved option before the user can click it.
        soundSwitch.Reset(GameOptions.Instance.IsSoundOn);
		musicSwitch.GetComponent<Button>().onClick.AddListener(OnMusicSwitchClicked);
		musicSwitch.Reset(GameOptions.Instance.IsMusicOn);
		notificationSwitch.GetComponent<Button>().onClick.AddListener(OnNotificationSwitchClicked);
		notificationSwitch.Reset(GameOptions.Instance.IsNotificationOn);

        SlideIn();

        Reg.OnLanguageChanged.AddListener(OnLanguageChanged);
        EventDispatcher.AddEventListener<AppEvent<string>>("payment_successed", OnPaySuccess);
        Reg.OnFBConnected.AddListener(OnFBConnected);
        Reg.OnUploadRecordComplete.AddListener(OnUploadRecordComplete);
        Reg.OnLoadRecordComplete.AddListener(OnLoadRecordComplete);
        CheckFBConnect();

		// ShowVIPFeatures runs before the hiding call below, which acts on the children of
		// loginObj's parent.
		ShowVIPFeatures ();
		Evledex4Unity.Instance.LogGOsChildsName(loginObj.transform.parent.gameObject);
		string[] keepGo = {"Hello","Stars"};
		// keepGo holds the two child names that are passed along with that parent object.
		Evledex4Unity.Instance.HideChildByName (loginObj.transform.parent.gameObject, keepGo);
    }

    /// <summary>
    /// Removes exactly the listeners that Start added, so no callback reaches this page after it is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        Reg.OnLanguageChanged.RemoveListener(OnLanguageChanged);
        EventDispatcher.RemoveEventListener<AppEvent<string>>("payment_successed", OnPaySuccess);
        Reg.OnFBConnected.RemoveListener(OnFBConnected);
        Reg.OnUploadRecordComplete.RemoveListener(OnUploadRecordComplete);
        Reg.OnLoadRecordComplete.RemoveListener(OnLoadRecordComplete);
    }

    /// <summary>
    /// With a screen 1080 wide, distance is -1080, so the panel jumps 1080 to the right and then
    /// tweens back to where it started. The mask tweens 1080 to the left at the same time. The
    /// transition canvas is destroyed when that tween ends. If the transition canvas or its mask is
    /// missing, the method returns before the panel is moved.
    /// </summary>
    private void SlideIn()
    {
        Debug.Log("+++SettingsController_SlideIn");
        float distance = -Screen.width;
        GameObject panelObj = GameObject.Find("Canvas/Panel");
        GameObject transitionObject = GameObject.Find("TransitionCanvas(Clone)");
        if (transitionObject == null)
        {
            return;
        }
        RawImage mask = transitionObject.transform.Find("RawImage").GetComponent<RawImage>();
        if (mask == null)
        {
            return;
        }
        if (panelObj != null)
        {
            Vector2 pos = panelObj.transform.position;
            pos.x += -distance;
            panelObj.transform.position = pos;
            panelObj.transform.DOMoveX(pos.x + distance, TransitionHelper.PageTransitionDuration);
        }
        mask.transform.DOMoveX(mask.transform.position.x + distance, TransitionHelper.PageTransitionDuration).OnComplete
            (() => { Destroy(transitionObject); });
    }

    private void OnPaySuccess(AppEvent<string> appEvent)
    {
        Debug.Log("+++SettingsController_OnPaySuccess");
        // Only the shop superior bundle shows the 500-coin dialog and records the reward time. The
        // non-shop "superior_bundle" sku is ignored here.
        if (appEvent.data == PaymentController.Instance.GetSuperiouBundleSku(true))
        {
            DialogUtil.ShowDialogWithContext("DailyRewardCoinsDialog", new DailyRewardCoinsDialogContext(500));
            CPlayerPrefs.RecordRewardCoinGotTime();
        }
    }

    private void OnLanguageChanged()
    {
        Debug.Log("+++SettingsController_OnLanguageChanged");
        langText.text = LanguageManager.Instance.GetDisplayLang();
    }

    private void OnSoundSwitchClicked()
    {
        Debug.Log("+++SettingsController_OnSoundSwitchClicked");
        soundSwitch.Toggle();
        // Sound and music flip the switch and the option separately, so both stay in step only
        // because Start set the switch from the option.
        GameOptions.Instance.ToggleSound();
    }

	private void OnMusicSwitchClicked()
	{
		Debug.Log("+++SettingsController_OnMusicSwitchClicked");
		musicSwitch.Toggle();
		GameOptions.Instance.ToggleMusic();
	}

    private void OnNotificationSwitchClicked()
    {
        Debug.Log("+++SettingsController_OnNotificationSwitchClicked");
        notificationSwitch.Toggle();
        // Here the option is copied from the switch after it is toggled, not toggled on its own.
        GameOptions.Instance.IsNotificationOn = notificationSwitch.IsOn;
    }

    public void OnLangClicked()
    {
        Debug.Log("+++SettingsController_OnLangClicked");
        DialogUtil.ShowDialog("LangDialog");
    }

    public void OnRestoreClicked()
    {
        Debug.Log("+++SettingsController_OnRestoreClicked");
        PaymentController.Instance.RestorePurchases();
    }

    public void OnFBConnectClicked()
    {
        Debug.Log("+++SettingsController_OnFBConnectClicked");
    }


    public void OnSaveDataClicked()
    {
        Debug.Log("+++SettingsController_OnSaveDataClicked");
        // Without a connection the click does nothing, and no event is reported.
        if(DataSyncMonitor.Instance.IsFBConnected())
        {
            DataSyncMonitor.Instance.UploadRecordData();
            PlatformUtils.ReportEvent("sync","save","click");
        }
    }

    public void OnLoadDataClicked()
    {
        Debug.Log("+++SettingsController_OnLoadDataClicked");
        if(DataSyncMonitor.Instance.IsFBConnected())
        {
            DataSyncMonitor.Instance.LoadRecordData();
            PlatformUtils.ReportEvent("sync","load","click");
        }
    }

    public void OnContactClicked()
    {
        Debug.Log("+++SettingsController_OnContactClicked");
    }

    public void OnRateClicked()
    {
        Debug.Log("+++SettingsController_OnRateClicked");
    }

    public void OnShareClicked()
    {
        Debug.Log("+++SettingsController_OnShareClicked");
    }

    public void OnBackClicked()
    {
        Debug.Log("+++SettingsController_OnBackClicked");
        SceneNavigator.GoHome();
    }

    /// <summary>
    /// Hides the connect object and both sync buttons every time it is called, including when
    /// OnFBConnected calls it.
    /// </summary>
    private void CheckFBConnect()
    {
        Debug.Log("+++SettingsController_CheckFBConnect");
        fbConnectObject.SetActive(false);
        saveButton.gameObject.SetActive(false);
        loadButton.gameObject.SetActive(false);
    }

    private void OnFBConnected()
    {
        Debug.Log("+++SettingsController_OnFBConnected");
        CheckFBConnect();
    }

    private void OnUploadRecordComplete(bool success)
    {
        Debug.Log("+++SettingsController_OnUploadRecordComplete");
        // The toast and the reported event both depend on the upload's success flag.
        PlatformUtils.showToastAndroid( success ? "Upload successful" : "Upload failed");
        PlatformUtils.ReportEvent("sync","save",success ? "success" : "failed");
    }

    private void OnLoadRecordComplete(string recordJson)
    {
        Debug.Log("+++SettingsController_OnLoadRecordComplete");
        // Hands the downloaded JSON straight to GameRecord to restore; this page does no checking
        // of its own.
        GameRecord.RestoreRecordData(recordJson);
    }

	private void ShowVIPFeatures()
	{
		Debug.Log ("+++SettingsController_ShowVIPFeatures");
		bool isVIP = PlatformUtils.IsShowVIPFeatures ();
		logoObj.SetActive (!isVIP);
		loginObj.SetActive (isVIP);
	}
}
