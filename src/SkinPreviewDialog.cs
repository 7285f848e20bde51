/*
 * Shows a paused dialog that pops in and lets the player pick one of two scene skins. Either theme
 * button records the choice in isSelectTheme1 and runs OnSelectTheme, which applies the Sky or
 * Candy skin, sets Reg.isShowShopEntryInGamePage, closes the dialog and dispatches
 * "go_next_level". The video handlers take the same path: a close after a reward applies the
 * stored choice, while a close without one only closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SkinPreviewDialog : Dialog
{
	[SerializeField] private Transform dialogContainer;
	[SerializeField] public Button watchVideoBtn1;
	[SerializeField] public Image videoImage1;
	[SerializeField] public Image watchVideoLoading1;
	[SerializeField] public Button watchVideoBtn2;
	[SerializeField] public Image videoImage2;
	[SerializeField] public Image watchVideoLoading2;

	private bool hasReward = false;
	private bool shownWatchADLoading = false;
	private bool isRewarded = false;
	private bool isClickVideoBtn = false;
	private Sequence tweener;

	private bool isSelectTheme1;

	/// <summary>
	/// Cleared by Close, so OnDestroy restores time only when the dialog goes away without Close.
	/// </summary>
	private bool resumeGameOnDestroy = true;

	public override void Show()
	{
		base.Show();

		// Vector3.forward is (0, 0, 1), so X and Y start at zero and the tween grows the container
		// to full size in 0.5 seconds with an OutBack overshoot, on unscaled time.
		this.dialogContainer.localScale = Vector3.forward;
		this.tweener = DOTween.Sequence();
		this.tweener.Append(this.dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
		this.tweener.SetUpdate(true);
		Time.timeScale = 0.0f;
	}

	private void OnDestroy()
	{
		if (this.resumeGameOnDestroy)
			Time.timeScale = 1.0f;
	}

	public void OnCloseClicked()
	{
		this.Close();
	}

	public void OnTheme1Clicked()
	{
		this.isSelectTheme1 = true;
		this.OnSelectTheme();
	}

	public void OnTheme2Clicked()
	{
		this.isSelectTheme1 = false;
		this.OnSelectTheme();
	}

	public override void Close()
	{
		this.tweener.Kill();
		this.tweener = null;

		Time.timeScale = 1.0f;

		this.resumeGameOnDestroy = false;

		base.Close();
	}

	private void UpdateVideoButtonStatus(bool isLoaded)
	{
		// Both buttons stay visible; the loading image shows while the video is not loaded, and
		// the video icon shows once it is.
		bool shownLoading = !isLoaded;

		this.watchVideoBtn1.gameObject.SetActive(true);
		this.watchVideoLoading1.gameObject.SetActive(shownLoading);
		this.videoImage1.gameObject.SetActive(!shownLoading);

		this.watchVideoBtn2.gameObject.SetActive(true);
		this.watchVideoLoading2.gameObject.SetActive(shownLoading);
		this.videoImage2.gameObject.SetActive(!shownLoading);
	}

	private void OnVideoLoaded(AppEvent evt)
	{
		this.UpdateVideoButtonStatus(AppHintRewardAd.Double.IsLoadedWhenShow());
	}

	private void OnVideoReward(AppEvent<string> evt)
	{
		this.isRewarded = true;
	}

	private void OnVideoClosed(AppEvent evt)
	{
		if (this.isRewarded)
		{
			this.isRewarded = false;
			this.OnSelectTheme();
		}
		else
		{
			this.Close();
		}
	}

	private void OnSelectTheme()
	{
		if (this.isSelectTheme1)
		{
			//实时事件 skin
			PlatformUtils.ReportRealTimeEvent("skin", "sky", "");
			SceneSkinManager.Instance.SelectSkin(SceneSkinType.Sky, true);
		}
		else
		{
			//实时事件 skin
			PlatformUtils.ReportRealTimeEvent("skin", "candy", "");
			SceneSkinManager.Instance.SelectSkin(SceneSkinType.Candy, true);
		}

		Reg.isShowShopEntryInGamePage = true;

		// Close runs before the dispatch, so time is already restored and this dialog is closing
		// when "go_next_level" listeners react.
		this.Close();
		Reg.EventDispatcher.DispatchEvent<AppEvent>(new AppEvent("go_next_level"));
	}
}
