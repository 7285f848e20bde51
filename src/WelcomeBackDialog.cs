/*
 * Shows a welcome-back coin reward that can be raised by watching the login reward video. Show
 * registers four dispatcher events and starts a pop-in tween. The video events enable the video
 * button once the ad loads and add the bonus when the video closes. Claiming or closing the video
 * both reach PlayAnim after a 0.3 s delay, and the dialog closes when the coin animation reports
 * add_coins_anim_end. The listeners are removed in OnDestroy, not in Close.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WelcomeBackDialog : Dialog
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

	private int initReward;

	private bool isRewarded;

	private bool isClickVideoBtn;

	private Sequence tweener;

	protected float duration = 0.45f;

	public override void Show()
	{
		base.Show();
		// These listeners are only removed in OnDestroy, so closing the dialog does not by itself
		// detach them.
		Reg.EventDispatcher.AddEventListener<AppEvent<string>>("loginVideoRewarded", OnVideoReward);
		Reg.EventDispatcher.AddEventListener<AppEvent>("loginVideoLoaded", OnVideoLoaded);
		Reg.EventDispatcher.AddEventListener<AppEvent>("loginVideoClosed", OnVideoClosed);
		Reg.EventDispatcher.AddEventListener<AppEvent>("add_coins_anim_end", OnAddCoinAnimEnd);
		// The login-reward entry gives a flat 100 coins. Otherwise the int overload of
		// Random.Range excludes its upper bound, so the result is 5 to 24.
		if (Reg.isFromLoginReward)
		{
			initReward = 100;
		}
		else
		{
			initReward = Random.Range(5, 25);
		}
		initCountText.text = "+" + initReward;
		// If the ad is not ready yet, the button stays disabled and shownWatchADLoading lets
		// OnVideoLoaded enable it later, once only.
		if (AppHintRewardAd.LoginReward.IsLoadedWhenShow())
		{
			watchADButtonLoading.gameObject.SetActive(false);
			videoImage.SetActive(true);
			watchADButton.interactable = true;
			AndroidAdBridge.Instance.logMsg("WelcomeBackDialog 111:");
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
		// Vector3.forward is (0,0,1), so x and y start at zero and the OutBack ease grows the
		// panel to full size over 0.5 s with a slight overshoot.
		dialogContainer.localScale = Vector3.forward;
		tweener = DOTween.Sequence();
		tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
	}

	public static void ShowDialog()
	{
		DialogUtil.ShowDialog("WelcomeBackPanel");
	}

	public void OnCloseClicked()
	{
		Close();
		PlatformUtils.ReportRealTimeEvent("welback", "dialog_close", string.Empty);
	}

	public void OnClaimClicked()
	{
		// isRewarded only blocks repeated taps on claim; it does not stop the video-close path
		// from also scheduling a payout.
		if (!isRewarded)
		{
			SoundHelper.Button();
			isRewarded = true;
			StartCoroutine(DelayExecuteTask(0.3f, initReward));
			PlatformUtils.ReportRealTimeEvent("welback", "claim", string.Empty);
		}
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
	/// Runs when the login video closes, whether or not it was watched to the end. The 200 bonus is
	/// added only if OnVideoReward fired first; for example, a base of 17 becomes 217.
	/// </summary>
	private void OnVideoClosed(AppEvent evt)
	{
		int coins = initReward;
		if (hasReward)
		{
			coins += 200;
		}
		StartCoroutine(DelayExecuteTask(0.3f, coins));
	}

	private IEnumerator DelayExecuteTask(float time, int coinNum)
	{
		yield return new WaitForSeconds(time);
		PlayAnim(coinNum);
	}

	/// <summary>
	/// isShowRewardAnim lets the first call from claim or video close win; any later call spawns
	/// nothing, so coins are shown once.
	/// </summary>
	private void PlayAnim(int coins)
	{
		if (!isShowRewardAnim)
		{
			isShowRewardAnim = true;
			AddCoinAnimation prefab = Resources.Load<AddCoinAnimation>("Dialogs/AddCoinsAnim");
			AddCoinAnimation addCoinAnimation = Object.Instantiate(prefab);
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

	public override void Close()
	{
		tweener.Kill();
		tweener = null;
		base.Close();
	}

	private void OnDestroy()
	{
		Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("loginVideoRewarded", OnVideoReward);
		Reg.EventDispatcher.RemoveEventListener<AppEvent>("loginVideoLoaded", OnVideoLoaded);
		Reg.EventDispatcher.RemoveEventListener<AppEvent>("loginVideoClosed", OnVideoClosed);
		Reg.EventDispatcher.RemoveEventListener<AppEvent>("add_coins_anim_end", OnAddCoinAnimEnd);
	}
}
