/*
 * Announces a gift the player has received and lets them claim it, use it or multiply it.
 * GiftRemindDialogContext carries the gift type, an amount in TypeValue, and flags for where the
 * dialog came from and whether to move on to the next level afterwards. Show picks the sprite and
 * texts by gift type. When the dialog comes from the float lucky spin, Show also wires a video
 * button that multiplies coin gifts. The claim, close and video paths grant coins or dispatch app
 * events, and Close dispatches go_next_level when the context asks for it. Video listeners added
 * in Show are removed in OnDestroy under the same IsFromFloatLuckySpin condition.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GiftRemindDialogContext : DialogContext
{
	/// <summary>
	/// Used for lucky-spin gifts; IsGoNextLevel and IsFromNotify stay false.
	/// </summary>
	public GiftRemindDialogContext(GiftType type, int typeValue,bool isFromFloatLuckySpin, string from = null) : base(from) {
		TypeValue = typeValue;
		Type = type;
		IsFromFloatLuckySpin = isFromFloatLuckySpin;
    }

	/// <summary>
	/// The bool parameters come after typeValue here but before it in the next overload; the
	/// position of the int is what tells the two apart.
	/// </summary>
	public GiftRemindDialogContext(GiftType type, int typeValue, bool goNextLevel,bool isFromNotify, string from = null) : base(from) {
		TypeValue = typeValue;
		Type = type;
		IsGoNextLevel = goNextLevel;
		IsFromNotify = isFromNotify;
	}

	public GiftRemindDialogContext(GiftType type, bool goNextLevel, int typeValue, string from = null) : base(from) {
		TypeValue = typeValue;
		Type = type;
		IsGoNextLevel = goNextLevel;
	}

	/// <summary>
	/// TypeValue stays 0, so a coin gift built this way claims 0 coins.
	/// </summary>
	public GiftRemindDialogContext(GiftType type, bool goNextLevel, string from = null) : base(from) {
		Type = type;
		IsGoNextLevel = goNextLevel;
    }

	public GiftRemindDialogContext(GiftType type, string from = null) : base(from)
	{
		Type = type;
		IsGoNextLevel = false;
    }

    /// <summary>
    /// The only overload that sets BallType; all others leave it at its default value.
    /// </summary>
    public GiftRemindDialogContext(GiftType type, BallType ballType, bool isFromNotify, string from = null) : base(from)
    {
        Type = type;
        IsGoNextLevel = false;
        BallType = ballType;
        IsFromNotify = isFromNotify;
    }

	public GiftType Type { get; protected set; }
	public bool IsGoNextLevel { get; protected set; }
	public bool IsFromFloatLuckySpin { get; protected set; }
	public bool IsFromNotify { get; protected set; }
	public int TypeValue { get; protected set; }
    public BallType BallType { get; protected set; }
}

public class GiftRemindDialog : Dialog<GiftRemindDialogContext>
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private Text remindText;
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private Text btnText;
    [SerializeField]
    private Transform dialogContainer;
    [SerializeField]
    public Button watchVideoBtn;
	[SerializeField]
	public Text watchVideoText;
	[SerializeField]
	public Button claimBtn;
	[SerializeField]
    public GameObject ballEffectContainer;

	private Sequence tweener;
	private RewardImageAnim rewardImageAnim;
	private bool isRewarded;
	private int multiple = 1;

	public override void Show()
	{
		base.Show();

		dialogContainer.localScale = Vector3.forward;

		tweener = DOTween.Sequence();
		tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
		tweener.SetUpdate(true);

		bool isAdLoaded = AppHintRewardAd.FloatLuckySpin.IsLoadedWhenShow();

		if (dialogContext.Type == GiftType.Ball || dialogContext.Type == GiftType.EffectBall || dialogContext.Type == GiftType.Ball_RandomCoin || dialogContext.Type == GiftType.GiftType_UnlockBall)
		{
            // A specific ball is shown only when the gift came from a notification and names a
            // non-Normal ball; otherwise the currently selected ball is shown.
            var ballType = dialogContext.BallType == BallType.Normal || !dialogContext.IsFromNotify ? BallManager.Instance.CurrentBallType : dialogContext.BallType;

            image.sprite = BallManager.Instance.GetBallSprite(ballType);
			remindText.text = "You've got this ball";
			messageText.text = "Limit: 24 hours";
			if (dialogContext.IsFromNotify && dialogContext.BallType != BallType.Normal)
			{
				btnText.text = "USE NOW";
			}
			else
			{
				btnText.text ="Ok";
			}

			if (dialogContext.Type == GiftType.EffectBall)
			{
				image.gameObject.SetActive(false);
				// For an effect ball the static image stays hidden and the animated effect appears
				// half a second after Show.
				Timer.Schedule(0.5f, () => 
				{
					ShowEffectBall(ballType);
				}, this);
			}
			else
			{
				image.gameObject.SetActive(true);
			}
		}
		else if (dialogContext.Type == GiftType.InkColor || dialogContext.Type == GiftType.Ink_RandomCoin)
		{
			image.sprite = BottleShopItem.GetBottleSprite(InkColorManager.Instance.CurrentColorType);
			remindText.text = "You've got this color";
			messageText.text = "Limit: 24 hours";
		}
		else if (dialogContext.Type == GiftType.NoAd)
		{
			image.sprite = Resources.Load<Sprite>("Images/ic_small_no_ad");

			RectTransform imageRect = image.gameObject.GetComponent<RectTransform>();
			// The no-ad icon gets a fixed size of 160 by 120 instead of the size set on the image.
			imageRect.sizeDelta = new Vector2(160.0f, 120.0f);

			remindText.text = "You've got AD free time";
			messageText.text = "Limit: 5 mins";
		}
		else if (dialogContext.Type == GiftType.Coin_100 || dialogContext.Type == GiftType.Coin_50 ||
                 dialogContext.Type == GiftType.Coin_250 || 
                 dialogContext.Type == GiftType.Coin_150 || dialogContext.Type == GiftType.Coin_300 ||
                 dialogContext.Type == GiftType.Coin_500 || dialogContext.Type == GiftType.Coin_200)
        {
			image.sprite = Resources.Load<Sprite>("Images/ic_coins_p4");
			remindText.text = "You've got Free coins";
			// The amount comes from the context, not the type name: a Coin_100 gift built with
			// TypeValue 100 reads +100.
			messageText.text = "+" + dialogContext.TypeValue;
			btnText.text = "Claim";
		}
		else if (dialogContext.Type == GiftType.Hint)
		{
			remindText.text = "You've got free hint";
			messageText.gameObject.SetActive(false);
			image.sprite = Resources.Load<Sprite>("Images/ic_hints");
		}
        else if (dialogContext.Type == GiftType.DoubleCoins) {
			remindText.text = "You'll get double coins after each level in the next 30 minutes";
            messageText.text = "200%";
			image.sprite = Resources.Load<Sprite>("Images/ic_coins_p4");
        }
  
		rewardImageAnim = image.GetComponent<RewardImageAnim>();

		// Only lucky-spin gifts get the video flow; for a Hint the video button is relabelled USE
		// NOW and uses the hint directly instead of playing an ad.
		if (dialogContext.IsFromFloatLuckySpin)
		{
            
			if (dialogContext.Type != GiftType.Hint)
			{
				// If no ad is loaded yet, the buttons stay as laid out, and a later FLSVideoLoaded
				// event can switch to the video button.
				if (isAdLoaded)
				{
					UpdateVideoButton(true);
				}
				watchVideoBtn.onClick.AddListener(OnVideoClicked);

				Reg.EventDispatcher.AddEventListener<AppEvent>("FLSVideoLoaded", OnVideoLoaded);
				Reg.EventDispatcher.AddEventListener<AppEvent<string>>("FLSVideoRewarded", OnVideoReward);
				Reg.EventDispatcher.AddEventListener<AppEvent>("FLSVideoClosed", OnVideoClosed);
			}
			else
			{
				watchVideoText.text = "USE NOW";
				claimBtn.gameObject.SetActive(false);
				watchVideoBtn.gameObject.SetActive(true);
				watchVideoBtn.onClick.AddListener(OnVideoClicked);
			}
		}
	}

	private void UpdateVideoButton(bool isAdLoaded)
	{
		// Only Coin_100, Coin_50 and Coin_200 set a multiplier (3, 4 and 2); other types keep the
		// current multiple, which starts at 1. A 50-coin gift, for example, shows GET 4X WITH
		// VIDEO and pays 200.
		if (isAdLoaded)
		{
			if (dialogContext.Type == GiftType.Coin_100)
			{
				multiple = 3;
			}
			else if (dialogContext.Type == GiftType.Coin_50)
			{
				multiple = 4;
			}
            else if (dialogContext.Type == GiftType.Coin_200)
            {
                multiple = 2;
            }

			watchVideoText.text = $"GET {multiple}X WITH VIDEO";
		}

		// Exactly one of the claim and video buttons is visible at a time.
		claimBtn.gameObject.SetActive(!isAdLoaded);
		watchVideoBtn.gameObject.SetActive(isAdLoaded);
	}

	void Update()
	{
	}

	public void OnCloseClicked()
	{
		// Closing still pays a coin gift unless it came from a notification; closing a Hint gift
		// dispatches get_free_hint instead.
		if (dialogContext.Type == GiftType.Coin_100 ||
            dialogContext.Type == GiftType.Coin_50 ||
            dialogContext.Type == GiftType.Coin_250 ||
            dialogContext.Type == GiftType.Coin_150 || dialogContext.Type == GiftType.Coin_300 ||
            dialogContext.Type == GiftType.Coin_500 || dialogContext.Type == GiftType.Coin_200)
		{
			if (!dialogContext.IsFromNotify)
				AddCoinsAnimation.AddCoins(dialogContext.TypeValue, image.transform.position);
		}
		else if (dialogContext.Type == GiftType.Hint) {
			Reg.EventDispatcher.DispatchEvent(new AppEvent("get_free_hint"));
        }

		if (dialogContext.IsFromFloatLuckySpin)
			Reg.EventDispatcher.DispatchEvent(new AppEvent("close_dialog"));

		Close();
	}

	public void OnPositiveButtonClick()
	{
		if (dialogContext.Type == GiftType.Coin_100 ||
            dialogContext.Type == GiftType.Coin_50 || 
            dialogContext.Type == GiftType.Coin_250 ||
            dialogContext.Type == GiftType.Coin_150 || dialogContext.Type == GiftType.Coin_300 ||
            dialogContext.Type == GiftType.Coin_500 || dialogContext.Type == GiftType.Coin_200)
		{
			AddCoinsAnimation.AddCoins(dialogContext.TypeValue, image.transform.position);
			
			if (dialogContext.IsFromFloatLuckySpin)
				Reg.EventDispatcher.DispatchEvent(new AppEvent("close_dialog"));
		}
		else if (dialogContext.IsFromNotify && (dialogContext.Type == GiftType.Ball || dialogContext.Type == GiftType.EffectBall || dialogContext.Type == GiftType.Ball_RandomCoin) && dialogContext.BallType != BallType.Normal)
		{
			BallManager.Instance.SelectBall(dialogContext.BallType);
			Reg.EventDispatcher.DispatchEvent(new AppEvent("start_game"));
		}

		Close();
	}

	public override void Close()
	{
		// base.Close runs first and go_next_level is dispatched after it, so dialogContext is
		// still read once the base close has run.
		base.Close();

		if (dialogContext.IsGoNextLevel)
		{
			Reg.EventDispatcher.DispatchEvent(new AppEvent("go_next_level"));
		}
	}

	void OnDestroy()
	{
		tweener.Kill();

		// Unity's overloaded bool test also treats a destroyed component as false.
		if (rewardImageAnim)
		{
			rewardImageAnim.StopAnim();
		}

		if (dialogContext.IsFromFloatLuckySpin)
		{
			Reg.EventDispatcher.RemoveEventListener<AppEvent>("FLSVideoLoaded", OnVideoLoaded);
			Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("FLSVideoRewarded", OnVideoReward);
			Reg.EventDispatcher.RemoveEventListener<AppEvent>("FLSVideoClosed", OnVideoClosed);
		}
    }

	public void OnVideoClicked()
	{
		// A Hint is used at once; any other gift plays the lucky-spin ad, and its reward arrives
		// through the FLS events.
		if (dialogContext.Type == GiftType.Hint)
		{
			Reg.EventDispatcher.DispatchEvent(new AppEvent("use_hint"));
			Reg.EventDispatcher.DispatchEvent(new AppEvent("close_dialog"));
			Close();
        }
		else
		{
			AppHintRewardAd.FloatLuckySpin.ShowAd();
        }
	}

	private void OnVideoLoaded(AppEvent evt)
	{
		// Ignored unless the video button is currently visible.
		if (dialogContext.IsFromFloatLuckySpin && watchVideoBtn.gameObject.activeSelf)
		{
			watchVideoBtn.interactable = true;
			UpdateVideoButton(AppHintRewardAd.FloatLuckySpin.IsLoadedWhenShow());
		}
	}

	private void OnVideoReward(AppEvent<string> evt)
	{
		isRewarded = true;
	}

	private void OnVideoClosed(AppEvent evt)
	{
		if (isRewarded)
		{
			// For example, TypeValue 100 with multiple 3 grants 300 coins. Clearing isRewarded
			// stops a repeated close event from paying twice.
			AddCoinsAnimation.AddCoins(dialogContext.TypeValue * multiple, image.transform.position);
			Reg.EventDispatcher.DispatchEvent(new AppEvent("close_dialog"));
			isRewarded = false;
			Close();
		}
	}

	/// <summary>
	/// The container starts at scale zero and grows to full size in 0.2 seconds; this tween has no
	/// SetUpdate(true), so it runs on scaled time.
	/// </summary>
	private void ShowEffectBall(BallType ballType)
	{
		ballEffectContainer.GetComponent<BallEffectContainer>().AddEffect(ballType);
		ballEffectContainer.transform.localScale = Vector3.zero;
        ballEffectContainer.transform.DOScale(Vector3.one , 0.2f);
	}
}
