/*
 * A pause dialog shown when a challenge chapter is completed. Show scales the panel in on unscaled
 * time and freezes the game with Time.timeScale 0. It then fills in the icon, title and message
 * from its context. The menu and next buttons navigate first and close afterwards. Close restores
 * the time scale; if the object is destroyed without Close, OnDestroy restores it instead.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class ChallengeChapterCompleteDialog : Dialog<ChallengeChapterCompleteDialogContext>
{
	[SerializeField]
	private Transform dialogContainer;

	[SerializeField]
	private Button menuButton;

	[SerializeField]
	private Button nextButton;

    [SerializeField]
    private Image challengeIcon;

	[SerializeField]
	private Text title;

	[SerializeField]
	private Text message;

    private Sequence tweener;

    /// <summary>
    /// A static flag that is false while such a dialog is open and true once it has been closed.
    /// </summary>
    public static bool isClosed;
    private bool resumeGameOnDestroy = true;
    private bool noRemindAgain = true;

	public static void ShowWithContext(string challengeName, int chapter)
	{
        DialogUtil.ShowDialogWithContext<ChallengeChapterCompleteDialogContext> ("ChallengeChapterCompleteDialog", new ChallengeChapterCompleteDialogContext (challengeName, chapter));
	}

	public override void Show ()
	{
		base.Show ();

        // Vector3.forward is (0,0,1), so the panel starts with zero width and height and the tween
        // grows it to full size.
        dialogContainer.localScale = Vector3.forward;
        tweener = DOTween.Sequence ();
        tweener.Append (dialogContainer.DOScale (Vector3.one, 0.5f).SetEase (Ease.OutBack));
        // The tween runs on unscaled time because the game is frozen on the next line. On scaled
        // time it would never move.
        tweener.SetUpdate (true);

        Time.timeScale = 0;

        isClosed = false;

        setupUI();
	}

    private void setupUI() {
        // Without a sprite for the challenge, the icon keeps the prefab's image.
        Sprite challengeSprite = ChallengeInfos.GetChallengeSprite (dialogContext.ChallengeName);
        if (challengeSprite != null) {
            challengeIcon.sprite = challengeSprite;
        }

        title.text = dialogContext.ChallengeName;
        message.text = string.Format ("CHALLENGE {0} COMPLETE!", dialogContext.Chapter);
    }

	void OnDestroy()
	{
        if (resumeGameOnDestroy)
        {
            // This covers a dialog destroyed without Close, so the game is not left frozen.
            Time.timeScale = 1;
        }
	}

	public override void Close()
	{
		tweener.Kill ();
		tweener = null;

        isClosed = true;

        Time.timeScale = 1;

        // Close has already restored the time scale, so OnDestroy skips doing it again.
        resumeGameOnDestroy = false;

		base.Close ();
	}

	public void OnMenuBtnClick()
	{
        SceneNavigator.GotoChallengeList (false, true);
		Close ();
	}

	public void OnNextBtnClick()
	{
        // When the current level order is 1, Next leads back to the challenge list instead of
        // straight into the challenge.
        if (ChallengeInfos.Instance.currentLevelOrder == 1)
        {
            SceneNavigator.GotoChallengeList (false, true);
        }else {
            SceneNavigator.GotoChallenge (true);
        }
		Close ();
	}

}
