/*
 * Shows a heart ("Fans") reward for time spent away from the game, paused over gameplay, with an
 * optional video that doubles it. Static helpers decide whether to show it: they skip the first
 * check ever made, compute hearts from the last quit time, open the dialog after a 2.5 s timer and
 * remember which quit it was shown for. While open, the dialog sets Time.timeScale to 0, so every
 * tween it runs uses unscaled time. Claiming or closing the video credits the hearts through
 * GameRecord.AddHearts once, then plays a rise-and-fade animation that ends in Close. OnDestroy
 * detaches the listeners and may resume time.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Utils;

/// <summary>
/// Carries the heart amount computed in ShowDialog into the dialog instance.
/// </summary>
public class WelcomeBackStageDialogContext : DialogContext
{
	public float heartsCount;

	public WelcomeBackStageDialogContext(float heartsCount) : base(null)
	{
		this.heartsCount = heartsCount;
	}
}

public class WelcomeBackStageDialog : Dialog<WelcomeBackStageDialogContext>
{
	[SerializeField]
	protected RectTransform dialogContainer;

	[SerializeField]
	private Button watchADButton;

	[SerializeField]
	private Image watchADButtonLoading;

	[SerializeField]
	private GameObject starImage;

	[SerializeField]
	private GameObject videoImage;

	[SerializeField]
	private GameObject hearts;

	[SerializeField]
	private GameObject bigStarImage;

	[SerializeField]
	private GameObject animEndTarget;

	[SerializeField]
	private Text watchAdDiamondText;

	[SerializeField]
	private Text initCountText;

	[SerializeField]
	private Text multipleText;

	private bool hasReward;

	private bool shownWatchADLoading;

	private bool isShowRewardAnim;

	private int multiple;

	private float initReward;

	private bool isRewarded;

	private bool isClickVideoBtn;

	private bool resumeTimeOnClose;

	private Sequence tweener;

	protected float duration = 0.45f;

	public override void Show()
	{
		base.Show();
		Reg.EventDispatcher.AddEventListener<AppEvent<string>>("loginVideoRewarded", OnVideoReward);
		Reg.EventDispatcher.AddEventListener<AppEvent>("loginVideoLoaded", OnVideoLoaded);
		Reg.EventDispatcher.AddEventListener<AppEvent>("loginVideoClosed", OnVideoClosed);
		Reg.EventDispatcher.AddEventListener<AppEvent>("add_coins_anim_end", OnAddCoinAnimEnd);
		// Time only resumes on destroy if it was running here. If something else had already
		// paused it, resuming is left to the no-dialog-showing check.
		if (Time.timeScale > 0.1f)
		{
			resumeTimeOnClose = true;
		}
		Time.timeScale = 0f;
		initReward = dialogContext.heartsCount;
		SetHeartsText(initReward, true);
		if (AppHintRewardAd.LoginReward.IsLoadedWhenShow())
		{
			watchADButtonLoading.gameObject.SetActive(false);
			videoImage.SetActive(true);
			watchADButton.interactable = true;
		}
		else
		{
			watchADButtonLoading.gameObject.SetActive(true);
			videoImage.SetActive(false);
			watchADButton.interactable = false;
			shownWatchADLoading = true;
		}
		PlatformUtils.recordLoginRewardShown();
		PlatformUtils.ReportRealTimeEvent("welback", "show", string.Empty);
		dialogContainer.localScale = Vector3.forward;
		tweener = DOTween.Sequence();
		tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
		// SetUpdate(true) makes the sequence run on unscaled time; with timeScale at 0 the pop-in
		// would otherwise never advance.
		tweener.SetUpdate(true);
	}

	/// <summary>
	/// Away time counts only when a quit time is recorded and at least 600 s have passed, and it is
	/// capped at 3600 s. For example, 1800 s away at 2 hearts per tap gives 1800 * 2 / 10 = 360
	/// hearts. Returns 0 when there is no quit time or the player was away for less than 600 s.
	/// </summary>
	public static float GetWelcomeBackRewardHearts()
	{
		int maxAwaySeconds = 3600;
		int minAwaySeconds = 600;
		long now = TimeUtil.GetCurentUnixTimeStamp();
		long lastQuitTime = PlatformUtils.GetLastQuitTime();
		if (lastQuitTime > 0 && now - lastQuitTime >= minAwaySeconds)
		{
			long awaySeconds = now - lastQuitTime;
			if (awaySeconds > maxAwaySeconds)
			{
				awaySeconds = maxAwaySeconds;
			}
			return (float)awaySeconds * StickUpgradeManager.Instance.GetHeartCountPerTap() / 10f;
		}
		return 0f;
	}

	/// <summary>
	/// Applies the same formula at the 3600 s cap, which is the upper bound of
	/// GetWelcomeBackRewardHearts for the current per-tap value.
	/// </summary>
	public static float GetWelcomeBackMaxRewardHearts()
	{
		int maxAwaySeconds = 3600;
		return (float)maxAwaySeconds * StickUpgradeManager.Instance.GetHeartCountPerTap() / 10f;
	}

	/// <summary>
	/// Amounts above 1e9 are shown in millions with an M, so 2.5e9 gives "2,500M". Amounts above
	/// 1e6 are shown in thousands with a K, so 3,450,000 gives "3,450K". Anything smaller is a
	/// whole number with group separators from the current culture.
	/// </summary>
	public static string ConvertHeartsAmountToString(float heartsCount)
	{
		string result;
		if (heartsCount > 1E+09f)
		{
			result = $"{heartsCount / 1E+06f:#,##0.#}M";
		}
		else if (heartsCount > 1000000f)
		{
			result = $"{heartsCount / 1000f:#,##0.#}K";
		}
		else
		{
			result = $"{heartsCount:n0}";
		}
		return result;
	}

	private void SetHeartsText(float heartsCount, bool isSetAdNum)
	{
		initCountText.text = ConvertHeartsAmountToString(heartsCount) + " Fans";
	}

	/// <summary>
	/// Returns true only when the dialog has been scheduled. The first call ever just clears the
	/// stored flag, so the first session gets no welcome back. Comparing the quit time with the
	/// last shown time stops one quit from showing the dialog twice.
	/// </summary>
	public static bool ShowDialog(MonoBehaviour monoBehaviour)
	{
		if (CPlayerPrefs.GetBool("welcome_back_first_time", true))
		{
			CPlayerPrefs.SetBool("welcome_back_first_time", false);
			return false;
		}
		long lastQuitTime = PlatformUtils.GetLastQuitTime();
		long lastShowTime = GetLastShowTime();
		if (lastQuitTime != lastShowTime)
		{
			float welcomeBackRewardHearts = GetWelcomeBackRewardHearts();
			if (welcomeBackRewardHearts > 0f)
			{
				// The shown time is recorded only when the timer fires, so if the dialog never
				// opens, the same quit can qualify again.
				Timer.Schedule(2.5f, delegate
				{
					DialogUtil.ShowDialogWithContext("WelcomeBackStageDialog", new WelcomeBackStageDialogContext(welcomeBackRewardHearts));
					SetLastShowTime(lastQuitTime);
				}, monoBehaviour);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stores the quit timestamp the dialog was last shown for; GetLastShowTime returns 0 when
	/// nothing is stored yet.
	/// </summary>
	public static void SetLastShowTime(long time)
	{
		CPlayerPrefs.SetInt("welcome_back_show_time", Convert.ToInt32(time));
	}

	public static int GetLastShowTime()
	{
		return CPlayerPrefs.GetInt("welcome_back_show_time", 0);
	}

	public void OnCloseClicked()
	{
		Close();
		PlatformUtils.ReportRealTimeEvent("welback", "dialog_close", string.Empty);
	}

	public void OnClaimClicked()
	{
		// isRewarded is shared with OnVideoClosed, so hearts are credited at most once between the
		// claim path and the video path.
		if (!isRewarded)
		{
			SoundHelper.Button();
			isRewarded = true;
			GameRecord.AddHearts(initReward);
			PlatformUtils.ReportRealTimeEvent("welback", "claim", string.Empty);
			ClaimWithAnim(initReward);
		}
	}

	/// <summary>
	/// The hearts object rises 500 units over 1.3 s and scales to 1.2 within the first 0.2 s. At
	/// 0.6 s a 0.7 s fade starts, which ends at 1.3 s and calls Close. All of it runs on unscaled
	/// time because the game is paused.
	/// </summary>
	private void ClaimWithAnim(float finalNum)
	{
		SetHeartsText(finalNum, false);
		CanvasGroup canvasGroup = dialogContainer.GetComponent<CanvasGroup>();
		Sequence s = DOTween.Sequence();
		s.SetUpdate(true);
		s.Append(hearts.transform.DOLocalMoveY(500f, 1.3f));
		s.Join(hearts.transform.DOScale(1.2f, 0.2f).SetEase(Ease.OutBack));
		s.InsertCallback(0.6f, delegate
		{
			Sequence sequence = DOTween.Sequence();
			sequence.SetUpdate(true);
			sequence.Append(hearts.GetComponent<CanvasGroup>().DOFade(0f, 0.7f));
			sequence.OnComplete(delegate
			{
				Close();
			});
		});
	}

	public void OnVideoClicked()
	{
		if (!isClickVideoBtn)
		{
			SoundHelper.Button();
			isClickVideoBtn = true;
			VideoController.Instance.TryLookVideo(AppHintRewardAd.LoginReward);
			PlatformUtils.ReportRealTimeEvent("welback", "video_click", string.Empty);
		}
	}

	/// <summary>
	/// Does nothing if the player already claimed. A completed view doubles the reward, so 360
	/// becomes 720; closing the video early still credits the base 360.
	/// </summary>
	private void OnVideoClosed(AppEvent evt)
	{
		if (isRewarded)
		{
			return;
		}
		isRewarded = true;
		float reward = initReward;
		if (hasReward)
		{
			reward += initReward;
		}
		GameRecord.AddHearts(reward);
		ClaimWithAnim(reward);
	}

	private IEnumerator DelayExecuteTask(float time, int coinNum)
	{
		yield return new WaitForSeconds(time);
		PlayAnim(coinNum);
	}

	private void PlayAnim(int coins)
	{
		if (!isShowRewardAnim)
		{
			isShowRewardAnim = true;
			AddCoinAnimation prefab = Resources.Load<AddCoinAnimation>("Dialogs/AddCoinsAnim");
			AddCoinAnimation addCoinAnimation = UnityEngine.Object.Instantiate(prefab);
			addCoinAnimation.gameObject.SetActive(true);
			addCoinAnimation.AddCoins = coins;
			addCoinAnimation.isPositionCenter = false;
		}
	}

	public void OnAddCoinAnimEnd(AppEvent evt)
	{
		Close();
	}

	private void OnVideoReward(AppEvent<string> evt)
	{
		hasReward = true;
		UserStrategy.RecordVideoAdWatchTimes();
	}

	private void OnVideoLoaded(AppEvent evt)
	{
		if (shownWatchADLoading)
		{
			watchADButton.interactable = true;
			videoImage.SetActive(true);
			watchADButtonLoading.gameObject.SetActive(false);
			shownWatchADLoading = false;
		}
	}

	/// <summary>
	/// Game time is restored in OnDestroy, not here. The float pig callback runs after the base
	/// close.
	/// </summary>
	public override void Close()
	{
		tweener.Kill();
		tweener = null;
		base.Close();
		Reg.OnShowFloatPig.Invoke();
	}

	private void OnDestroy()
	{
		Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("loginVideoRewarded", OnVideoReward);
		Reg.EventDispatcher.RemoveEventListener<AppEvent>("loginVideoLoaded", OnVideoLoaded);
		Reg.EventDispatcher.RemoveEventListener<AppEvent>("loginVideoClosed", OnVideoClosed);
		Reg.EventDispatcher.RemoveEventListener<AppEvent>("add_coins_anim_end", OnAddCoinAnimEnd);
		// Time resumes when no other dialog is showing, or when this dialog was the one that
		// paused running time.
		if (!Dialog.HasDialogShowing() || resumeTimeOnClose)
		{
			Time.timeScale = 1f;
		}
	}
}
