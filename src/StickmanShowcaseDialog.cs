/*
 * The stage's stickmen, one cell each: an unlocked one shows its sprite and can be chosen, which
 * selects it for the stage (saved) and tells the stage to show it; a locked one shows its shade and
 * a lock. Opened with a rare stickman just won, it shows that one on top.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StickmanShowcaseDialog : Dialog<StickmanShowcaseDialogContext>
{
    [SerializeField]
    private RectTransform dialogContainer;
    [SerializeField]
    private GameObject rareStickman;
    [SerializeField]
    private Image rareStickmanImage;
    [SerializeField]
    private Text rareStickmanText;
    [SerializeField]
    private Transform contentTransform;
    [SerializeField]
    private Button itemPrefab;
    [SerializeField]
    private Button closeButton;

    private Sequence tweener;

    public override void Show()
    {
        base.Show();
        closeButton.onClick.AddListener(Close);

        StickUpgradeManager manager = StickUpgradeManager.Instance;
        rareStickman.SetActive(dialogContext != null);
        if (dialogContext != null)
        {
            rareStickmanImage.sprite = manager.GetStickmanSprite(dialogContext.StickmanItem);
            rareStickmanText.text = dialogContext.StickmanItem.name;
        }

        List<StickUpgradeItem> items = manager.GetStickmanLevelItems();
        for (int i = 0; i < items.Count; i++)
        {
            StickUpgradeItem item = items[i];
            if (item.type != StickUpgradeType.Stickman)
            {
                continue;
            }
            // the upgrade stickmen come first, one per five upgrades; the rare ones are unlocked by id
            bool isRare = System.Array.IndexOf(manager.GetRareStickmanItems(), item) >= 0;
            bool unlocked = isRare ? manager.IsStickmanUnlocked(item.id) : i < manager.GetCurrentStickmanUpgradeLevel();

            Button cell = Instantiate(itemPrefab, contentTransform);
            cell.name = item.name;
            cell.GetComponent<Image>().sprite = unlocked ? manager.GetStickmanSprite(item) : manager.GetStickmanShade(item);
            cell.GetComponentInChildren<Text>().text = item.name;
            cell.transform.Find("lockImage").gameObject.SetActive(!unlocked);
            cell.interactable = unlocked;
            cell.onClick.AddListener(() => OnStickmanClicked(item, isRare));
        }

        dialogContainer.localScale = Vector3.forward;
        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        tweener.SetUpdate(true);
    }

    private void OnStickmanClicked(StickUpgradeItem item, bool isRare)
    {
        Debug.Log("+++ StickmanShowcaseDialog_OnStickmanClicked " + item.name);
        SoundHelper.Button();
        if (isRare)
        {
            StickUpgradeManager.Instance.SelectStickmanWithId(item.id);
        }
        else
        {
            StickUpgradeManager.Instance.SelectStickmanWithLevel(item.level);
        }
        Reg.OnStageStickmanChanged.Invoke(StickUpgradeManager.Instance.GetCurrentStickmanLevel());
        Close();
    }

    public override void Close()
    {
        tweener.Kill();
        tweener = null;
        base.Close();
    }
}
