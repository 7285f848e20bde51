/*
 * Offers a replay for 200 coins and pauses the game while the dialog is open. Show pops the panel
 * in on unscaled time and sets the time scale to zero. Paying dispatches a watch_play_video event
 * carrying the context's type and then closes the dialog, while too few coins opens the shop.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static Reg;

public class WatchPlayBackDialog : Dialog<WatchPlayBackDialogContext>
{
    [SerializeField]
    Transform dialogContainer;

    Sequence tweener;
    public static bool isClosed = false;
    bool isClickVideoBtn;
    bool isRewarded;
    bool resumeGameOnDestroy = true;

    public override void Show()
    {
        base.Show();
        dialogContainer.localScale = Vector3.forward;
        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        tweener.SetUpdate(true);

        Time.timeScale = 0f;

        isClosed = false;
    }

    void OnDestroy()
    {
        // Close restores the time scale itself and clears this flag, so this restore runs only
        // when the dialog is destroyed without going through Close.
        if (resumeGameOnDestroy)
        {
            Time.timeScale = 1f;
        }
    }

    public void OnCloseClicked()
    {
        Close();
    }

    public void OnCostButtonClick()
    {
        if (GameRecord.CoinsVolume >= 200)
        {
            GameRecord.CostCoins(200);
            EventDispatcher.DispatchEventWith("watch_play_video", dialogContext.Type);
            Close();
        }
        else
        {
            ShopDialog.ShowDialog(true);
        }
    }

    public override void Close()
    {
        tweener.Kill(false);
        tweener = null;
        isClosed = true;
        Time.timeScale = 1f;
        resumeGameOnDestroy = false;
        base.Close();
    }
}
