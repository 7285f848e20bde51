/*
 * Shows a modal tutorial overlay for one StageGuideType and pauses the game until it closes.
 * StageGuideDialogContext carries the guide type and the StageController that the two upgrade
 * buttons receive. Show points the StageGuide animation at the button for that type, activates
 * only the matching buttons, prepares upgrade guides in StickUpgradeManager and slides the tip in.
 * Closing dispatches a finished event for the two upgrade types, and OnShowDialog replaces this
 * dialog with a new one of another type.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Assertions;

public class StageGuideDialogContext : DialogContext {
    public StageGuideDialogContext(StageGuideType type, StageController stageController, string from = null) : base(from) {
        Type = type;
        this.StageController = stageController;
    }
    public StageGuideType Type { get; private set;  }

    public StageController StageController;
}

public class StageGuideDialog : Dialog<StageGuideDialogContext> {

    [SerializeField]
    protected Image guideImage;
    
    [SerializeField]
    private StageUpgradeButton itemUpgradeButton;
    [SerializeField]
    private StageUpgradeButton stickmanUpgradeButton;
    [SerializeField]
    private BoosterButton boosterButton;

    [SerializeField]
    private GameObject thinkBox;
    [SerializeField]
    private Image thinkItemImage;
    [SerializeField]
    private Image thinkAccessoryImage;
    
    [SerializeField]
    private RectTransform tipTransform;
    [SerializeField]
    private Button playButton;
    [SerializeField]
    private Text playLevel;
    [SerializeField]
    private RectTransform panel;

    private StageGuide stageGuide;

    public override void Show() {
        base.Show();

        itemUpgradeButton.stageController = this.dialogContext.StageController;
        stickmanUpgradeButton.stageController = this.dialogContext.StageController;
        
        stageGuide = guideImage.GetComponent<StageGuide>();
        
        // The guide animation runs only if guideImage carries a StageGuide component.
        if (stageGuide) {
            var locator = this.playButton.transform;
            // Play and any type without its own case, such as SecondPlay or ThirdPlay, keep the
            // play button as the target.
            switch (dialogContext.Type) {
                case StageGuideType.Play:
                    locator = this.playButton.transform;
                    break;
                case StageGuideType.ItemUpgrade:
                    locator = this.itemUpgradeButton.transform;
                    break;
                case StageGuideType.StickmanUpgrade:
                    locator = this.stickmanUpgradeButton.transform;
                    break;
                case StageGuideType.Boost:
                    locator = this.boosterButton.transform;
                    break;
                default:
                    break;
            }
            stageGuide.SetGuideType(dialogContext.Type, locator);
            stageGuide.StartAnim();
        }

        playLevel.text = string.Format("{0}", GameRecord.GetDisplayLevel(GameRecord.CurrentLevel));

        // The play button shows for the three play types; each other button shows only for its own
        // type.
        playButton.gameObject.SetActive(dialogContext.Type == StageGuideType.Play || dialogContext.Type == StageGuideType.SecondPlay || dialogContext.Type == StageGuideType.ThirdPlay);
        itemUpgradeButton.gameObject.SetActive(dialogContext.Type == StageGuideType.ItemUpgrade);
        stickmanUpgradeButton.gameObject.SetActive(dialogContext.Type == StageGuideType.StickmanUpgrade);
        boosterButton.gameObject.SetActive(dialogContext.Type == StageGuideType.Boost);
        
        playButton.onClick.AddListener(OnPlayClicked);

        // The tip is hidden except for ItemUpgrade, though its slide-in runs for every type.
        tipTransform.gameObject.SetActive(false);
        if (dialogContext.Type == StageGuideType.ItemUpgrade) {
            var itemUpgradeItem = StickUpgradeManager.Instance.GetCurrentUpgradeItem();
            StickUpgradeManager.Instance.StartItemUpgradeGuide(5);
            itemUpgradeButton.SetContent(itemUpgradeItem, StageUpgradeButtonType.ItemUpgrade, true);
            tipTransform.gameObject.SetActive(true);
            thinkBox.SetActive(true);
            thinkItemImage.gameObject.SetActive(true);
        }

        if (dialogContext.Type == StageGuideType.StickmanUpgrade) {
            var stickmanUpgradeItem = StickUpgradeManager.Instance.GetCurrentStickmanUpgradeItem();
            StickUpgradeManager.Instance.StartStickUpgradeGuide(5);
            stickmanUpgradeButton.SetContent(stickmanUpgradeItem, StageUpgradeButtonType.StickmanUpgrade, true);
            thinkBox.SetActive(true);
            thinkAccessoryImage.gameObject.SetActive(true);
        }
        
        if (dialogContext.Type == StageGuideType.Boost) {
            boosterButton.SetIsFromGuide(true);
        }

        // Shifted 1080 units left, then tweened to x = 0 over 0.25 s on unscaled time, so it moves
        // while the game is paused.
        tipTransform.anchoredPosition -= new Vector2(1080, 0);

        DG.Tweening.Sequence tipAnim = DOTween.Sequence();
        tipAnim.Append(tipTransform.DOAnchorPosX(0, 0.25f));
        tipAnim.SetUpdate(true);

        Time.timeScale = 0;

        // A global guide-close event can close the dialog from elsewhere; OnDestroy removes this
        // listener and sets timeScale back to 1.
        Reg.OnGuideDialogClose.AddListener(Close);
    }

    private void OnPlayClicked() {
        Reg.EventDispatcher.DispatchEvent("start_game");
        SoundHelper.Button();
        Close();
    }

    private void OnDestroy() {
        Time.timeScale = 1;
        if (stageGuide) {
            stageGuide.StopAnim();
        }
        Reg.OnGuideDialogClose.RemoveListener(Close);
    }

    public override void Close() {
        base.Close();
        // Finished events are sent after base.Close, and only for the two upgrade guides.
        if (dialogContext.Type == StageGuideType.ItemUpgrade) {
            Reg.EventDispatcher.DispatchEvent("stage_guide_item_upgrade_finished");
        } else if (dialogContext.Type == StageGuideType.StickmanUpgrade) {
            Reg.EventDispatcher.DispatchEvent("stage_guide_stickman_upgrade_finished");
        }
    }

    /// <summary>
    /// Closes this guide and, half a second later, opens a new one of the event's type with the
    /// same StageController; the timer is scheduled on StickUpgradeManager.Instance rather than on
    /// this closing dialog.
    /// </summary>
    public void OnShowDialog(AppEvent<StageGuideType> evt) {
        this.Close();
        Timer.Schedule(0.5f, () => {
            DialogUtil.ShowDialogWithContext<StageGuideDialogContext>("StageGuideDialog", new StageGuideDialogContext(evt.data, this.dialogContext.StageController, null));
        }, StickUpgradeManager.Instance);
    }
    
}
