/*
 * Shows a coin reward that scales in while game time is paused, then pays the coins from the coin
 * icon when the player collects or closes. Both buttons pay the same context amount, so closing
 * does not forfeit the reward. Close restores the time scale and clears a flag so that OnDestroy
 * does not restore it again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardCoinsDialogContext : DialogContext
{
    public DailyRewardCoinsDialogContext(int coin, string from = null) 
        : base(from)
    {
        Coin = coin;
    }

    public int Coin { get; protected set; }
}

public class DailyRewardCoinsDialog : Dialog<DailyRewardCoinsDialogContext> {
    [SerializeField]
    private Transform dialogContainer;

    [SerializeField]
    private Text coinsAmount;

    [SerializeField]
    private Image coins;

    [SerializeField]
    private ParticleSystem particleSystem;

    private Sequence tweener;

    private bool resumeGameOnDestroy = true;

    private bool noRemindAgain = true;

    public override void Show() {
        base.Show();
        // Scale (0,0,1) hides the container so the tween grows it in from nothing.
        dialogContainer.localScale = Vector3.forward;
        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutCubic));
        // Runs on unscaled time; otherwise the zero time scale set below would stop the grow-in.
        tweener.SetUpdate(true);

        if (particleSystem) {
            particleSystem.gameObject.SetActive(true);
            particleSystem.Play();
        }
        Time.timeScale = 0;

        // The amount comes from the context: Coin 100 shows "+100".
        coinsAmount.text = string.Format("+{0}", dialogContext.Coin);
    }

    private void OnDestroy() {
        if (resumeGameOnDestroy) {
            Time.timeScale = 1;
        }

        if (particleSystem) {
            Destroy(particleSystem);
        }
    }

    public void OnCloseClicked() {
        AddCoinsAnimation.AddCoins(dialogContext.Coin, coins.transform.position, true);

        Close();
    }

    public void OnCollectButtonClick() {
        AddCoinsAnimation.AddCoins(dialogContext.Coin, coins.transform.position, true);

        Close();
    }

    public override void Close() {
        tweener.Kill();
        tweener = null;
        Time.timeScale = 1;
        // Set false so the later OnDestroy leaves the time scale alone.
        resumeGameOnDestroy = false;
        base.Close();
    }
}
