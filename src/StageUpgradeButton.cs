/*
 * Shows and performs the next stage upgrade of one kind (items or stickman). SetContent fills the
 * labels and lock from an UpgradeItem. It runs again on every coin change and after every click,
 * each time with the manager's current item, so the button follows StickUpgradeManager's state.
 * OnClicked checks the lock and the coins, pays, asks the manager to upgrade and refreshes. When
 * an item level completes, it dispatches the stage's level-up event and opens the upgraded dialog.
 * In guide mode nothing is paid, and the manager's guide is stopped at the level-up or when the
 * button is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An upgrade button of the stage (items or stickman). It shows the next upgrade (item level,
/// coin cost, how many upgrades the coins afford, progress inside the item level, or the level
/// that unlocks it) and upgrades on click: it pays the coins, and when an item level is complete
/// it tells the stage ("stage_level_up_*") and shows the upgraded item. In the stage guide the
/// upgrades are free and the guide closes once the item level is complete.
/// </summary>
[RequireComponent(typeof(Button))]
public class StageUpgradeButton : MonoBehaviour
{
    /// <summary>
    /// Used only to look up the upgraded item's prefab; when null, the upgraded dialog opens
    /// without a prefab.
    /// </summary>
    public StageController stageController;

    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text costText;
    [SerializeField]
    private Text countText;
    [SerializeField]
    private Image progressImage;
    [SerializeField]
    private GameObject lockObject;
    [SerializeField]
    private Text lockText;

    private Button button;
    private UpgradeItem item;
    private StageUpgradeButtonType type;
    private bool isGuide;
    /// <summary>
    /// Stays false until the first SetContent, so a coin change before then does not read the
    /// manager with an unset type.
    /// </summary>
    private bool hasContent;

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnClicked);
        // Paired with the RemoveListener in OnDestroy; each coin change rebuilds the content from
        // the manager's current item.
        Reg.OnCoinCountChanged.AddListener(OnCoinCountChanged);
    }

    void OnDestroy()
    {
        Reg.OnCoinCountChanged.RemoveListener(OnCoinCountChanged);
        // a guide closed before its upgrades are done gives back the normal upgrade count
        if (isGuide && StickUpgradeManager.Instance != null)
        {
            StopGuide();
            // Lets the other upgrade buttons re-read the manager after the guide has stopped.
            Reg.OnRefreshUpgradeButton.Invoke();
        }
    }

    public void SetContent(UpgradeItem item, StageUpgradeButtonType type, bool isGuide = false)
    {
        this.item = item;
        this.type = type;
        this.isGuide = isGuide;
        hasContent = true;

        StickUpgradeManager manager = StickUpgradeManager.Instance;
        if (item == null)
        {
            // every upgrade of this kind is done
            levelText.text = LocalizedText.Text("max");
            costText.text = "";
            countText.gameObject.SetActive(false);
            progressImage.fillAmount = 1;
            lockObject.SetActive(false);
            button.interactable = false;
            return;
        }

        bool locked = IsLocked();
        // Hidden when the button is locked or the count is 0, but the text is still written.
        int count = type == StageUpgradeButtonType.ItemUpgrade ? manager.GetItemUpgradeCount() : manager.GetStickUpgradeCount();
        levelText.text = LocalizedText.Format("lv_0", item.NextItemLevel);
        // "0.#" keeps at most one decimal digit: 12.5 reads "12.5" and 120 reads "120".
        costText.text = isGuide ? LocalizedText.Text("free") : string.Format("{0:0.#}", item.UnlockCoins);
        countText.gameObject.SetActive(!locked && count > 0);
        countText.text = string.Format("x{0}", count);
        progressImage.fillAmount = type == StageUpgradeButtonType.ItemUpgrade ? manager.GetItemUpgradeProgress() : manager.GetStickmanUpgradeProgress();
        lockObject.SetActive(locked);
        lockText.text = LocalizedText.Format("unlock_at_level_0", item.UnlockProgress);
        button.interactable = !locked;
    }

    private bool IsLocked()
    {
        // Compares against the display level of the highest passed level: UnlockProgress 10 is
        // locked at display level 9 and unlocked at 10. In guide mode the button never locks.
        return !isGuide && item.UnlockProgress > GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel);
    }

    private UpgradeItem GetCurrentItem()
    {
        return type == StageUpgradeButtonType.ItemUpgrade
            ? StickUpgradeManager.Instance.GetCurrentUpgradeItem()
            : StickUpgradeManager.Instance.GetCurrentStickmanUpgradeItem();
    }

    private void OnCoinCountChanged()
    {
        if (hasContent && StickUpgradeManager.Instance != null)
        {
            // Uses the manager's current item rather than the stored one, since an upgrade
            // elsewhere may have moved it on.
            SetContent(GetCurrentItem(), type, isGuide);
        }
    }

    private void OnClicked()
    {
        // Re-checks the lock at click time against the current passed level.
        if (item == null || IsLocked())
        {
            return;
        }
        StickUpgradeManager manager = StickUpgradeManager.Instance;
        if (!isGuide)
        {
            // Nothing is spent when coins are short; only the toast shows.
            if (GameRecord.CoinsVolume < item.UnlockCoins)
            {
                PlatformUtils.showToastAndroid(LocalizedText.Text("not_enough_coins"));
                return;
            }
            GameRecord.CostCoins(item.UnlockCoins);
        }
        SoundHelper.Button();

        // Saved now, because the SetContent call below replaces item.
        StickUpgradeType upgradeType = item.UpgradeType;
        // Returns true when this upgrade completes an item level, which drives the guide stop, the
        // event and the dialog below.
        bool isLevelUp = manager.UpgradeItem(upgradeType);
        Debug.Log("+++ StageUpgradeButton upgrade " + upgradeType + (isLevelUp ? ", level up" : ""));
        PlatformUtils.ReportEvent("stage", "upgrade", manager.GetTotalItemUpgradeLevel() + "_" + manager.GetTotalStickmanUpgradeLevel());

        // Before the level-up, the guide's free upgrades continue.
        bool guideFinished = isGuide && isLevelUp;
        if (guideFinished)
        {
            // Stopped before the refresh and the broadcast, so both read the manager after its
            // guide has ended.
            StopGuide();
        }

        SetContent(GetCurrentItem(), type, isGuide);
        Reg.OnRefreshUpgradeButton.Invoke();

        if (isLevelUp)
        {
            Reg.EventDispatcher.DispatchEvent(StickUpgradeManager.GetUpgradeEventName(upgradeType));
            if (guideFinished)
            {
                // Closes the guide dialog after the level-up event has gone out.
                Reg.OnGuideDialogClose.Invoke();
            }
            ShowUpgradedDialog(upgradeType);
        }
    }

    private void StopGuide()
    {
        if (type == StageUpgradeButtonType.ItemUpgrade)
        {
            StickUpgradeManager.Instance.StopItemUpgradeGuide();
        }
        else
        {
            StickUpgradeManager.Instance.StopStickUpgradeGuide();
        }
    }

    private void ShowUpgradedDialog(StickUpgradeType upgradeType)
    {
        // Read after the upgrade, so the dialog shows the prefab of the new level.
        int level = StickUpgradeManager.Instance.GetItemUpgradeLevel(upgradeType);
        GameObject prefab = stageController != null ? stageController.GetItemPrefabByType(upgradeType, level) : null;
        DialogUtil.ShowDialogWithContext("StageItemUpgradedDialog", new StageItemUpgradedDialogContext(prefab, null,
            LocalizedText.Text("upgraded"), StickUpgradeManager.GetUpgradeItemName(upgradeType), null));
    }
}
