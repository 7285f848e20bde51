/*
 * Shows a dialog that pops in, pauses the game while open and fills two scratcher cards from the
 * gift manager's list. Show starts the scale tween, sets Time.timeScale to 0, clears the static
 * isClosed flag and subscribes to "go_next_level" and "close_dialog". Either event, or the close
 * button, runs Close, which kills the tween, restores time, sets isClosed and clears
 * resumeGameOnDestroy. OnDestroy removes both subscriptions and restores time only when the dialog
 * is destroyed without going through Close.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ScratcherDialogContext : DialogContext
{
    public ScratcherDialogContext(bool disableSpinToBall, bool isFree, string from = null) : base(from)
    {
        this.DisableSpinToBall = disableSpinToBall;
        this.IsRewardFree = isFree;
    }

    public bool DisableSpinToBall { get; protected set; }

    public bool IsRewardFree { get; protected set; }
}

public class ScratcherDialog : Dialog<ScratcherDialogContext>
{
    [SerializeField] private RectTransform dialogContainer;

    [SerializeField] private ScratcherCardItem cashCardItem;

    [SerializeField] private ScratcherCardItem luckyCardItem;

    [SerializeField] private ScratcherCardItem dreamCardItem;
    private bool resumeGameOnDestroy = true;

    private Sequence tweener;

    public static bool isClosed = false;

    public override void Show()
    {
        base.Show();

        this.dialogContainer.localScale = Vector3.forward;
        this.tweener = DOTween.Sequence();
        this.tweener.Append(this.dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        // The tween runs on unscaled time; without this it would freeze, because the next line
        // sets Time.timeScale to 0.
        this.tweener.SetUpdate(true);
        Time.timeScale = 0.0f;

        isClosed = false;

        GiftType[] scratcherGiftTypeList = GiftManager.Instance.GetScratcherGiftTypeList();
        // Reads indices 0 and 1, so the list must hold at least two gift types.
        this.luckyCardItem.SetCardInfo(scratcherGiftTypeList[0], false);
        // The second argument is true only when the context says the reward is not free.
        this.dreamCardItem.SetCardInfo(scratcherGiftTypeList[1], !this.dialogContext.IsRewardFree);


        Reg.EventDispatcher.AddEventListener<AppEvent>("go_next_level", this.OnGoNextLevel);
        Reg.EventDispatcher.AddEventListener<AppEvent>("close_dialog", this.OnCloseDialog);

        
    }
    // 在继续游戏时被回调
    private void OnGoNextLevel(AppEvent evt) {
        Close();
    }

    void Start() {
        // A width-to-height ratio of 0.7 or more shrinks the container by 420 units and hides the
        // dream card. For example, 1080x1440 gives 0.75 and takes that path, while 1080x1920 gives
        // 0.5625 and keeps the full layout.
        if ((float)Screen.width/Screen.height >= 0.7f) {
            this.dialogContainer.sizeDelta = new Vector2(this.dialogContainer.sizeDelta.x, this.dialogContainer.sizeDelta.y - 420);
            this.dreamCardItem.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (this.resumeGameOnDestroy)
            Time.timeScale = 1.0f;

        Reg.EventDispatcher.RemoveEventListener<AppEvent>("go_next_level", this.OnGoNextLevel);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("close_dialog", this.OnCloseDialog);
    }

    private void OnCloseDialog(AppEvent evt)
    {
        Close();
    }

    public void OnCloseClicked()
    {
        Close();
    }

    public override void Close()
    {
        this.tweener.Kill();
        this.tweener = null;

        isClosed = true;

        Time.timeScale = 1.0f;
        this.resumeGameOnDestroy = false;

        base.Close();
    }
}
