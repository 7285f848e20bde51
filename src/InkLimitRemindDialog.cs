/*
 * Pauses the game behind a warning that shows the ink limit in millilitres, and scales the panel
 * in on unscaled time. Either button closes it, which restores Time.timeScale and then runs the
 * context's ActionClose.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InkLimitRemindDialog : Dialog<InkLimitRemindDialogContext>
{
    [SerializeField]
    private Transform dialogContainer = null;

    [SerializeField]
    private Text limitedNum = null;

    private bool resumeGameOnDestroy = true;

    public override void Show()
    {
        base.Show();

        // Vector3.forward zeroes x and y, so the panel grows from nothing, and SetUpdate(true)
        // lets it animate while timeScale is 0.
        dialogContainer.localScale = Vector3.forward;
        dialogContainer.DOScale(Vector3.one, 0.5f)
        .SetEase(Ease.OutBack)
        .SetUpdate(true);

        Time.timeScale = 0.0f;

        limitedNum.text = string.Format("{0}ml", dialogContext.limitedNum);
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

    public void OnPlayClicked() { Close(); }

    public override void Close()
    {
        Time.timeScale = 1.0f;
        resumeGameOnDestroy = false;
        base.Close();

        if (dialogContext.ActionClose != null)
        {
            dialogContext.ActionClose();
        }
    }
}
