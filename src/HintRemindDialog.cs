/*
 * Asks the player to confirm spending 200 coins on a hint, with a toggle that stores whether to
 * skip this reminder next time. Show scales the panel in on unscaled time and pauses the game.
 * OnCostButtonClick spends the coins, raises Reg.OnHintCost, marks a hint as used and closes the
 * dialog. Close restores the time scale and clears resumeGameOnDestroy so that OnDestroy does not
 * restore it again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HintRemindDialog : Dialog
{
    [SerializeField]
    private Transform dialogContainer;
    [SerializeField]
    private Image noRemindYesImage;

    private bool hasReward = false;
    private bool shownWatchADLoading = false;
    private bool isShowRewardAnim = false;
    private int multiple = 0;
    private int initReward = 0;
    private bool isRewarded;

    private bool isClickVideoBtn;
    

    protected float duration = 0.45f;
    private Sequence tweener;
    public static bool isClosed;

    private bool resumeGameOnDestroy = true;
    private bool noRemindAgain = true;
       
    public override void Show()
    {
        base.Show();

        initReward = 500;

        dialogContainer.localScale = Vector3.forward;

        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        tweener.SetUpdate(true);

        Time.timeScale = 0;
        isClosed = false;
    }

    void OnDestroy()
    {
        if (resumeGameOnDestroy)
        {
            Time.timeScale = 1;
        }
    }

    public void OnCloseClicked()
    {
        Close();
    }

    public void OnCostButtonClick()
    {
        // noRemindAgain starts true, so unless the player turns the toggle off, the
        // shown_cost_coins_for_hint flag is saved on the first confirmation.
        if (noRemindAgain)
        {
            CPlayerPrefs.SetBool("shown_cost_coins_for_hint", true);
            CPlayerPrefs.Save();
        }

        GameRecord.CostCoins(200);

        Reg.OnHintCost.Invoke();

        CPlayerPrefs.SetUsedHint(true);

        Close();
    }

    public void OnNoRemindClicked()
    {
        // Each click flips the choice, and the check image is shown or hidden to match.
        noRemindAgain = !noRemindAgain;

        noRemindYesImage.gameObject.SetActive(noRemindAgain);
    }
        
    public override void Close()
    {
        tweener.Kill(false);
        tweener = null;

        isClosed = true;
        Time.timeScale = 1;

        resumeGameOnDestroy = false;

        base.Close();
    }
}
