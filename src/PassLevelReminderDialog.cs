/*
 * Shows a reminder popup that scales in on unscaled time and freezes gameplay with timeScale 0
 * while open. On destruction it either dispatches "go_next_level" or returns to the level list at
 * the current level. Close kills the tween, restores time, sets the static isClosed flag and
 * clears resumeGameOnDestroy, so OnDestroy does not reset timeScale a second time.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PassLevelReminderDialog : Dialog
{
    [SerializeField] private Transform dialogContainer;
    [SerializeField] private Text clockText;

    private Sequence tweener;
    private bool isGoNextLevel = false;
    public static bool isClosed = false; //记录关闭弹窗的时候、是否回到单个单一关卡界面。

    private bool resumeGameOnDestroy = true;

    /// <summary>
    /// 显示弹窗
    /// </summary>
    public override void Show()
    {
        base.Show();
        // Vector3.forward is (0,0,1), so the panel starts collapsed on x and y and the tween below
        // grows it to full size.
        dialogContainer.localScale = Vector3.forward;
        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        // Runs the scale tween on unscaled time; without this it would stall because timeScale is
        // set to 0 two lines later.
        tweener.SetUpdate(true);
        RefreshClockText();
        Time.timeScale = 0;
        isClosed = false;
    }

    void Update()
    {
        RefreshClockText();
    }

    private void RefreshClockText()
    {
    }

    private void OnDestroy()
    {
        if (resumeGameOnDestroy)
        {
            Time.timeScale = 1;
        }
        if (isGoNextLevel)
        {
            Reg.EventDispatcher.DispatchEvent(new AppEvent("go_next_level"));
        }
        else
        {
            SceneNavigator.GotoLevelList(false, GameRecord.CurrentLevel);
        }
    }

    /// <summary>
    /// 关闭按钮
    /// </summary>
    public void OnCloseClicked()
    {
        Close();
    }

    /// <summary>
    /// 关闭弹窗
    /// </summary>
    public override void Close()
    {
        tweener.Kill();
        tweener = null;
        isClosed = true;
        Time.timeScale = 1;
        resumeGameOnDestroy = false;
        base.Close();
    }
}
