/*
 * Shows a short animated banner for the mode being entered (boss, chapter, challenge or infinite
 * stage), then closes itself. Show picks the title text and sprites from the context's Type. It
 * then runs a DOTween sequence that grows the panel, slides the icon and title in, holds, slides
 * them out, collapses the panel and calls Close when it completes. Unless the context sets
 * IgnoreTimeScale, the game is paused through Time.timeScale while the banner plays, and the pause
 * is lifted in Close or OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public enum ArcadeModeType
{
	Boss,
	Chapter,
	Challenge,
	InfiniteMode,
}

/// <summary>
/// Carries the mode type plus extra data that only the InfiniteMode case reads (ChallengeName,
/// Stage). Setting IgnoreTimeScale to true keeps the game running under the banner.
/// </summary>
public class ArcadeModeDialogContext : DialogContext
{
	public string ChallengeName;
	public int Stage;
	public bool IgnoreTimeScale;
    public ArcadeModeDialogContext(ArcadeModeType type, string from = null) : base(from)
    {
		Type = type;
    }

	public ArcadeModeType Type { get; protected set;}
}


public class ArcadeModeDialog : Dialog<ArcadeModeDialogContext>
{
	[SerializeField] private Transform dialogContainer;
	[SerializeField] private Image bgImage;
	[SerializeField] private Image image;
	[SerializeField] private Text title;
	private Sequence tweener;
	/// <summary>
	/// Copied from the context in Show, so Close and OnDestroy restore the time scale only when
	/// Show paused it.
	/// </summary>
	private bool ignoreTimeScale;
	
	public override void Show()
	{
		base.Show ();

		ignoreTimeScale = dialogContext.IgnoreTimeScale;

		// The panel starts squashed to 60% height, so the sequence's first step can scale it up to
		// full height.
		Vector3 scale = dialogContainer.localScale;
		scale.y = 0.6f;
		dialogContainer.localScale = scale;
		
		// This local RectTransform shadows the image field; this.image is still the Image
		// component.
		RectTransform image = this.image.GetComponent<RectTransform>();
		// Target x for the icon's slide-in; the Chapter case uses -240 instead.
		int initialX = -300;
		
		switch (dialogContext.Type)
		{
			case ArcadeModeType.Boss: 
				title.text = "ARCADE MODE";
				bgImage.sprite = Resources.Load<Sprite> ("Images/arcade_mode_bg");
				this.image.sprite = Resources.Load<Sprite> ("Images/ic_arcade_mode");
				image.sizeDelta = new Vector2 (93, 153);
				break;
			case ArcadeModeType.Chapter:
				{
					// Shows the current chapter id minus one, e.g. id 3 is displayed as chapter 2.
					title.text = LocalizedText.Text("chapter") + " " + (GameRecord.CurrentChapter.id - 1);
					this.image.sprite = Resources.Load<Sprite> ("Images/ic_levels");
					image.sizeDelta = new Vector2 (102, 101);
					initialX = -240;
					break;
				}
			case ArcadeModeType.Challenge:
				{
					title.text = LocalizedText.Text("challenge") + " " + ChallengeInfos.Instance.GetCurrentChapter ();

					bgImage.sprite = Resources.Load<Sprite> ("Images/new_chapter_mode_bg");

					// Falls back to the portal image when no sprite is found for the current
					// challenge name.
					Sprite icon = ChallengeInfos.GetChallengeSprite (ChallengeInfos.Instance.GetCurrentChallengeName ());

					if (icon != null) {
						this.image.sprite = icon;
					} else {
						this.image.sprite = Resources.Load<Sprite> ("Images/portal");
					}

					image.sizeDelta = new Vector2 (102, 101);
					break; 
				}
			case ArcadeModeType.InfiniteMode:
				title.text = LocalizedText.Text("challenge") + " " + dialogContext.Stage;

				bgImage.sprite = Resources.Load<Sprite> ("Images/new_chapter_mode_bg");

				Sprite icon2 = ChallengeInfos.GetChallengeSprite (dialogContext.ChallengeName);
				
				if (icon2 != null) {
					this.image.sprite = icon2;
				} else {
					this.image.sprite = Resources.Load<Sprite> ("Images/hit_head");
				}

				image.sizeDelta = new Vector2 (102, 101);
				break;
		}
		
		// The scale-up runs 0–0.25s. The 0.18s slide-ins are joined to the 0.1s interval, so they
		// run 0.25–0.43s. The hold lasts until 2.03s and the slide-out until 2.28s. The collapse,
		// joined to the 0.15s interval, runs 2.28–2.53s, and then Close is called.
		this.tweener = DOTween.Sequence ();

		this.tweener.Append (dialogContainer.DOScaleY (1, 0.25f).SetEase (Ease.OutBack))
		.AppendInterval(0.1f)
		.Join (this.image.rectTransform.DOAnchorPosX (initialX, 0.18f, true).SetEase (Ease.InOutFlash))
		.Join (this.title.rectTransform.DOAnchorPosX (60, 0.18f, true).SetEase (Ease.InOutFlash))
		.AppendInterval (1.6f)
		.Append (this.image.rectTransform.DOAnchorPosX (660, 0.25f, true).SetEase (Ease.InOutFlash))
		.Join (this.title.rectTransform.DOAnchorPosX (-900, 0.25f, true).SetEase (Ease.InOutFlash))
		.AppendInterval (0.15f)
		.Join (dialogContainer.DOScaleY (0, 0.25f).SetEase (Ease.OutBack)).OnComplete (() => {
			Close();
		}
		)
		.SetUpdate(true);

		// The sequence was set to unscaled time with SetUpdate(true), so it keeps running after
		// timeScale is set to 0 here.
		if(!ignoreTimeScale)
			Time.timeScale = 0f;
	}
	
	/// <summary>
	/// Restores the time scale if the dialog is destroyed without Close having run.
	/// </summary>
	void OnDestroy()
	{
		if(!ignoreTimeScale)
			Time.timeScale = 1f;

	}
	
	public override void Close()
	{
		// Killing the sequence without completing it keeps its OnComplete from calling Close a
		// second time when Close is triggered from elsewhere.
		this.tweener.Kill ();
		this.tweener = null;
		base.Close();

		if(!ignoreTimeScale)
			Time.timeScale = 1f;

		// Listeners of close_arcade_dialog are notified only after the pause has been lifted.
		Reg.EventDispatcher.DispatchEvent ("close_arcade_dialog");
	}
}
