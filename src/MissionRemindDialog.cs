/*
 * Pauses the game with a reminder that shows a count as "x N" and scales the panel in on unscaled
 * time. On close it kills that tween, resumes time and invokes the optional close action held by
 * its context.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MissionRemindDialogContext : DialogContext
{
    /// <summary>
    /// Both constructors pass null to the base; with the one-argument form ActionClose stays null,
    /// and Close then skips it.
    /// </summary>
    public MissionRemindDialogContext(int limitedNum) : base(null)
    {
        this.limitedNum = limitedNum;
    }

    public MissionRemindDialogContext(int limitedNum, System.Action actionClose) : base(null)
    {
        this.limitedNum = limitedNum;
        this.ActionClose = actionClose;
    }

    public int limitedNum { get; protected set; }

    public System.Action ActionClose { get; protected set; }
}

public class MissionRemindDialog : Dialog<MissionRemindDialogContext>
{
    [SerializeField]
    private Transform dialogContainer = null;

    [SerializeField]
    private Text limitedNum = null;

    private Sequence tweener = null;

    /// <summary>
    /// Cleared by Close, so OnDestroy restores timeScale only when the dialog is destroyed without
    /// having been closed.
    /// </summary>
    private bool resumeGameOnDestroy = true;

    public override void Show()
    {
        base.Show();

        dialogContainer.localScale = Vector3.forward;

        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        // Set on the whole sequence, so the pop-in runs while timeScale is 0.
        tweener.SetUpdate(true);

        Time.timeScale = 0.0f;

        limitedNum.text = string.Format("x {0}", dialogContext.limitedNum);
    }

    void OnDestroy()
    {
        if (resumeGameOnDestroy)
            Time.timeScale = 1.0f;
    }

    public void OnCloseClicked()
    {
        Close();
    }

    public void OnButtonClick() { Close(); }

    public override void Close()
    {
        tweener.Kill();
        tweener = null;

        Time.timeScale = 1.0f;
        resumeGameOnDestroy = false;
        base.Close();

        if (dialogContext.ActionClose != null)
        {
            dialogContext.ActionClose();
        }
    }
}
