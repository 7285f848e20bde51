/*
 * Pops up a challenge guide that scales in while game time is paused, records in PlayerPrefs that
 * the guide was shown, and then either just closes or sends the player to the challenge list. Show
 * sets Time.timeScale to 0, and the tween runs on unscaled time so that it still animates. Close
 * and OnDestroy both restore the time scale, and a flag makes sure only one of them does it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeGuideDialog : Dialog
{
    [SerializeField]
    private Transform dialogContainer;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button cancelButton;

    private Sequence tweener;

    public static bool isClosed = false;

    private bool resumeGameOnDestroy = true;

    public override void Show() {
        base.Show();
        // Scale (0,0,1) makes the container invisible, so the tween grows it from nothing to full
        // size.
        dialogContainer.localScale = Vector3.forward;
        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutCubic));
        // Unscaled update is needed here, because the zero time scale set next would otherwise
        // freeze the tween at scale zero.
        tweener.SetUpdate(true);
        Time.timeScale = 0;

        isClosed = false;

        // Display level 41 sets the second guide flag; any other level sets the first.
        if (GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) == 41) {
            PlayerPrefs.SetInt("show_challenge_guide_2", 1);
        } else {
            PlayerPrefs.SetInt("show_challenge_guide_1", 1);
        }
    }

    private void OnDestroy() {
        if (resumeGameOnDestroy) {
            Time.timeScale = 1;
        }
    }

    //关闭按钮
    public void OnCloseClicked() {
        Close();
        Reg.OnChallengeGuideDialogClose.Invoke();
    }

    //展示挑战按钮
    public void OnOKButtonClick() {
        // The name is read before CurrentLevel is advanced below, so the event reports the level
        // the guide appeared on.
        string levelName = GameRecord.GetLevelName(GameRecord.CurrentLevel);
        Close();
        ClearAllDialogs();

        GameRecord.CurrentLevel++;
        SceneNavigator.GotoChallengeList(true, true);

        PlatformUtils.ReportEvent("ch_entry", "guide_dialog", levelName);
    }

    public override void Close() {
        tweener.Kill();
        tweener = null;
        isClosed = true;

        Time.timeScale = 1;

        // Cleared so that OnDestroy, which runs after base.Close destroys the object, does not set
        // the time scale a second time.
        resumeGameOnDestroy = false;
        base.Close();
    }
}
