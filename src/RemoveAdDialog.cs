/*
 * Offers time without ads in exchange for a rewarded video, plus a one-time paid removal. Show
 * scales the dialog in, preloads the NoAds video and picks a layout from the first-time flag: a
 * first visit gets a 758-tall panel, a disabled close button and a guide hand on the watch button;
 * later visits get a 1358-tall panel with the paid offer and a pulsing watch button. A first-visit
 * click grants time without a video and then guides the player to the close button; later clicks
 * play a video, and the rewarded and closed events together add the time. Update rebuilds the time
 * text every frame, and the ad listeners added in Show are removed in OnDestroy.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class RemoveAdDialog : Dialog
{
    [SerializeField] protected RectTransform dialogContainer;
    [SerializeField] private Button watchADButton;
    [SerializeField] private Image watchADButtonLoading;
    [SerializeField] private Image watchADButtonIcon;
    [SerializeField] private Text watchADButtonText;
    [SerializeField] private Text timeText;
    [SerializeField] private Text msgText;
    [SerializeField] private Image clockImage;
    [SerializeField] private Image guideMaskImage;

    /// <summary>
    /// Active only for returning visitors, together with the taller 1358 panel height.
    /// </summary>
    [SerializeField] private GameObject noAdForever;//第九十轮迭代、一块钱去广告弹框

    [SerializeField] private Image guideCloseMaskImage;
    [SerializeField] private Button closeBtn;
    [SerializeField] private Sprite closeIconGray;
    [SerializeField] private Sprite closeIconOrange;

    /// <summary>
    /// Set by the first-visit free click; once true, SetupButton keeps the watch button disabled
    /// for the rest of this dialog's life.
    /// </summary>
    bool isFreeRewarded;
    /// <summary>
    /// Set by the rewarded event and cleared by the closed event, so each rewarded view adds time
    /// once.
    /// </summary>
    bool isAdRewarded;
    Sequence tweener;
    Sequence videoBtnAnim;
    /// <summary>
    /// Shared by both guides; the close-button guide overwrites the reference left by the
    /// watch-button guide, which HideFreeBtnGuide has already destroyed.
    /// </summary>
    GameObject guideHand;

    public override void Show()
    {
        base.Show();

        dialogContainer.localScale = Vector3.forward;
        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));

        LoadAd();

        // Negated check: this branch is for players who already used the free first grant.
        if (!CPlayerPrefs.IsNoAdsFirstTime()) 
        {
            PlayVideoButtonAnim(watchADButton);

            noAdForever.SetActive(true);
            dialogContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1358);

            closeBtn.GetComponent<Image>().sprite = closeIconOrange;
        }
        else 
        {
            noAdForever.SetActive(false);
            dialogContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 758);
            closeBtn.GetComponent<Image>().sprite = closeIconGray;
            // On a first visit the close button cannot be used until ShowCloseBtnGuide turns it
            // back on.
            closeBtn.interactable = false;
            closeBtn.enabled = false;
        }

        // Listeners are added before SetupUI, so a video that loads while the UI is being built
        // still refreshes the button.
        RegisterAdCallbacks();
        SetupUI();

    }

    void Update()
    {
        // Runs every frame so the remaining-time label counts down while the dialog is open.
        RefreshTimeLeft();
    }

    #region Animation
    private void PlayAddTimeAnim()
    {
        if(clockImage != null)
        {
            // Four 179-degree steps of 0.2 s each, after a 0.5 s wait, turn the clock 716 degrees
            // in 1.3 s in total.
            Vector3 eulerAngles = new Vector3(0f, 0f, 179f);
            Vector3 eulerAngles2 = new Vector3(0f, 0f, 358f);
            Vector3 eulerAngles3 = new Vector3(0f, 0f, 537f);
            Vector3 eulerAngles4 = new Vector3(0f, 0f, 716f);
            RectTransform clockRectTransform = clockImage.GetComponent<RectTransform>();
            clockRectTransform.rotation = Quaternion.Euler(0f, 0f, 0f);

            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(0.5f);
            sequence.Append(clockRectTransform.DORotate(eulerAngles, 0.2f));
            sequence.Append(clockRectTransform.DORotate(eulerAngles2, 0.2f));
            sequence.Append(clockRectTransform.DORotate(eulerAngles3, 0.2f));
            sequence.Append(clockRectTransform.DORotate(eulerAngles4, 0.2f));
            sequence.OnComplete(() => PlayTimeTextAnim());
            // The end time is added from OnKill, which DOTween calls whether the sequence
            // completes and is auto-killed or is killed early.
            sequence.OnKill(() => CPlayerPrefs.AddNoAdsEndTime());
        }
        else
        {
            // With no clock image the time is granted at once and only the text pulse plays.
            CPlayerPrefs.AddNoAdsEndTime();
            PlayTimeTextAnim();
        }
    }

    private void PlayTimeTextAnim()
    {
        if(timeText != null)
        {
            // The text appears after 0.3 s, when the pulse below starts: 1 to 1.1 and back twice,
            // about 1.2 s in all.
            Timer.Schedule(0.3f, () =>
            {
                timeText.gameObject.SetActive(true);
            }, this);

            Sequence timeTextAnim = DOTween.Sequence();
            timeTextAnim.AppendInterval(0.3f);
            timeTextAnim.Append(timeText.GetComponent<RectTransform>().DOScale(1.1f, 0.2f));
            timeTextAnim.Append(timeText.GetComponent<RectTransform>().DOScale(1f, 0.2f));
            timeTextAnim.AppendInterval(0.1f);
            timeTextAnim.Append(timeText.GetComponent<RectTransform>().DOScale(1.1f, 0.2f));
            timeTextAnim.Append(timeText.GetComponent<RectTransform>().DOScale(1f, 0.2f));
        }
    }

    private void PlayVideoButtonAnim(Button buttonObject)
    {
        buttonObject.gameObject.transform.localScale = Vector3.one;
        // One loop lasts 0.8 + 0.4 + 0.1 + 0.4 + 0.1 = 1.8 s, and SetLoops(2) plays it twice,
        // about 3.6 s on scaled time.
        videoBtnAnim = DOTween.Sequence();
        videoBtnAnim.AppendInterval(0.8f);
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1.1f, 0.2f));
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1f, 0.2f));
        videoBtnAnim.AppendInterval(0.1f);
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1.1f, 0.2f));
        videoBtnAnim.Append(buttonObject.gameObject.transform.DOScale(1f, 0.2f));
        videoBtnAnim.AppendInterval(0.1f);
        videoBtnAnim.SetLoops(2);
    }

    private void StopVideoButtonAnim(Button buttonObject)
    {
        // Does nothing when no button animation is running; the button argument is not read.
        if (videoBtnAnim != null)
        {
            videoBtnAnim.Kill();
            videoBtnAnim = null;
        }
    }

    private void ShowFreeBtnGuide()
    {
        // After a real-time 0.5 s the mask fades to 0.8 alpha over 0.8 s; only then is the hand
        // placed under the watch button, 100 units higher.
        Timer.ScheduleRealtime(0.5f, () =>
        {
            UnityUtil.SetAlpha(guideMaskImage, 0f);
            guideMaskImage.gameObject.SetActive(true);
            Sequence tweener2 = DOTween.Sequence();
            tweener2.Append(guideMaskImage.DOFade(0.8f, 0.8f));
            tweener2.Play();
            tweener2.OnComplete(() =>
            {
                GameObject handObj = Resources.Load<GameObject>("Prefabs/Guides/HintGuideHand");
                guideHand = Instantiate(handObj, watchADButton.transform);
                if (guideHand)
                {
                    Vector3 pos = guideHand.GetComponent<RectTransform>().anchoredPosition;
                    pos.y += 100;
                    guideHand.GetComponent<RectTransform>().anchoredPosition = pos;
                }
            });
            tweener2.SetUpdate(true);
        }, this);
    }

    private void HideFreeBtnGuide()
    {
        // The first-time flag is cleared before the time grant, so SetupText and SetupUI treat
        // later refreshes as a returning visit.
        CPlayerPrefs.SetNoAdsFirstTime(false);
        PlayAddTimeAnim();
        guideMaskImage.gameObject.SetActive(false);
        if(guideHand != null)
        {
            guideHand.gameObject.SetActive(false);
            Destroy(guideHand);
            guideHand = null;
        }

        // isFreeRewarded is already true here, so SetupButton just leaves the watch button
        // disabled.
        SetupButton();
    }

    private void ShowCloseBtnGuide()
    {
        // Re-enables the close button that Show disabled on a first visit.
        closeBtn.interactable = true;
        closeBtn.enabled = true;
        closeBtn.GetComponent<Image>().sprite = closeIconOrange;
        UnityUtil.SetAlpha(guideCloseMaskImage, 0f);
        // Expects a child named "WhiteBg" with an Image, which fades in to full alpha alongside
        // the mask.
        Image whiteBg = guideCloseMaskImage.transform.Find("WhiteBg").GetComponent<Image>();
        UnityUtil.SetAlpha(whiteBg, 0f);
        guideCloseMaskImage.gameObject.SetActive(true);
        Sequence tweener2 = DOTween.Sequence();
        tweener2.Append(guideCloseMaskImage.DOFade(0.8f, 0.8f));
        tweener2.Join(whiteBg.DOFade(1f, 0.8f));
        tweener2.Play();
        tweener2.OnComplete(() =>
        {
            GameObject handObj = Resources.Load<GameObject>("Prefabs/Guides/HintGuideHand");
            // The hand sits under the close button, shifted 15 right and 80 up.
            guideHand = Instantiate(handObj, closeBtn.transform);
            if (guideHand)
            {
                Vector3 pos = guideHand.GetComponent<RectTransform>().anchoredPosition;
                pos.x += 15;
                pos.y += 80;
                guideHand.GetComponent<RectTransform>().anchoredPosition = pos;
            }
        });
        tweener2.SetUpdate(true);
    }
    #endregion

    public void OnCloseBtnClicked()
    {
        Close();
    }

    public void OnPayBtnClicked()
    {
        // The purchase is only requested; the dialog closes without waiting for its result.
        Controllers.PaymentController.Instance.PayRemoveAds();//购买一块弹窗
        Close();
    }

    public override void Close()
    {
        // Removes any guide hand and stops both tweens before the base close.
        if(guideHand != null)
        {
            guideHand.gameObject.SetActive(false);
            Destroy(guideHand);
            guideHand = null;
        }
        StopVideoButtonAnim(watchADButton);
        tweener.Kill();
        tweener = null;
        base.Close();
    }

    void OnDestroy()
    {
        // Listeners are removed only on destroy, so they stay active between Close and
        // destruction.
        UnregisterAdCallbacks();
    }

    #region Ad Methods
    private void RegisterAdCallbacks()
    {
        Reg.EventDispatcher.AddEventListener<AppEvent>(EventEnum.NoAdsVideoLoaded.ToString(), OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>(EventEnum.NoAdsVideoRewarded.ToString(), OnVideoRewarded);
        Reg.EventDispatcher.AddEventListener<AppEvent>(EventEnum.NoAdsVideoClosed.ToString(), OnVideoClosed);
    }

    private void UnregisterAdCallbacks()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent>(EventEnum.NoAdsVideoLoaded.ToString(), OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>(EventEnum.NoAdsVideoRewarded.ToString(), OnVideoRewarded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>(EventEnum.NoAdsVideoClosed.ToString(), OnVideoClosed);
    }

    private void SetupUI()
    {
        // Called from Show and after every video close, so the guide mask state and the texts
        // follow the current first-time flag.
        if (CPlayerPrefs.IsNoAdsFirstTime())
        {
            ShowFreeBtnGuide();
        }
        else
        {
            guideMaskImage.gameObject.SetActive(false);
        }

        SetupText();
        SetupButton();
    }

    private void SetupText()
    {
        bool isShowTime = false;
        string timeLeft = CPlayerPrefs.GetNoAdsTimeLeft();
        // The time is hidden on a first visit or when no time is left ("00:00"); otherwise it is
        // shown, and the message switches to the "add more time" text.
        if (CPlayerPrefs.IsNoAdsFirstTime() || "00:00".Equals(timeLeft))
        {
            timeText.gameObject.SetActive(false);
        }
        else
        {
            isShowTime = true;
            timeText.gameObject.SetActive(true);
            timeText.text = LocalizedText.Text("limited") + " " + timeLeft;
        }

        msgText.text = !isShowTime
                          ? (LocalizedText.Text("remove_ad_5_min"))
                         : (LocalizedText.Text("remove_ad_5_min_add"));
    }

    private void SetupButton()
    {
        // After the free grant the button stays disabled, whatever the ad state.
        if (isFreeRewarded)
        {
            watchADButton.interactable = false;
            return;
        }

        // A first visit needs no ad, so the button is enabled without icon or spinner and its text
        // is centered; otherwise the video icon or the loading spinner shows, depending on whether
        // the ad is loaded, and the text moves 40 units right.
        if (CPlayerPrefs.IsNoAdsFirstTime())
        {
            watchADButton.interactable = true;
            watchADButtonIcon.gameObject.SetActive(false);
            watchADButtonLoading.gameObject.SetActive(false);
            MoveWatchButtonTxtPosition(true);
        }
        else
        {
            if (AppHintRewardAd.NoAds.IsLoadedWhenShow())
            {
                watchADButton.interactable = true;
                watchADButtonIcon.gameObject.SetActive(true);
                watchADButtonLoading.gameObject.SetActive(false);
            }
            else
            {
                watchADButton.interactable = false;
                watchADButtonIcon.gameObject.SetActive(false);
                watchADButtonLoading.gameObject.SetActive(true);
            }

            MoveWatchButtonTxtPosition(false);
        }
    }

    private void MoveWatchButtonTxtPosition(bool isMove)
    {
        Vector2 textPosition = watchADButtonText.rectTransform.anchoredPosition;
        textPosition.x = isMove ? 0 : 40;
        watchADButtonText.rectTransform.anchoredPosition = textPosition;
    }

    private void RefreshTimeLeft()
    {
        SetupText();
    }

    private void LoadAd()
    {
        AppHintRewardAd.NoAds.LoadAd();
    }

    /// <summary>
    /// Re-checks ad availability so the spinner gives way to the video icon once the ad is loaded.
    /// </summary>
    private void OnVideoLoaded(AppEvent evt)
    {
        SetupButton();
    }

    private void OnVideoRewarded(AppEvent<string> evt)
    {
        isAdRewarded = true;
    }

    private void OnVideoClosed(AppEvent evt)
    {
        // Time is added only when the rewarded event came before the close; the UI is refreshed
        // either way.
        if (isAdRewarded)
        {
            isAdRewarded = false;
            PlayAddTimeAnim();
        }
        SetupUI();
    }

    public void OnVideoBtnClicked()
    {
        // Hidden so PlayTimeTextAnim can show it again with its pulse.
        timeText.gameObject.SetActive(false);
        SoundHelper.Button();
        watchADButton.interactable = false;
        if (CPlayerPrefs.IsNoAdsFirstTime())
        {
            isFreeRewarded = true;
            HideFreeBtnGuide();
            // The close-button guide appears 1.5 s of real time after the free grant, once the
            // clock spin has mostly played.
            Timer.ScheduleRealtime(1.5f, () =>
            {
                ShowCloseBtnGuide();
            }, this);
        }
        else
        {
            VideoController.Instance.TryLookVideo(AppHintRewardAd.NoAds);
        }
    }
    #endregion
}
