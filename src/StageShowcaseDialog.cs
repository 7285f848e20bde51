/*
 * The stickman stage's status: the current stage, and the next one with the fans it takes to reach
 * it (no next stage once the last is reached).
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StageShowcaseDialog : Dialog
{
    [SerializeField]
    private RectTransform dialogContainer;
    [SerializeField]
    private Text currentStageText;
    [SerializeField]
    private GameObject nextStage;
    [SerializeField]
    private Text nextStageText;
    [SerializeField]
    private Text nextStageHeartsText;
    [SerializeField]
    private Button closeButton;

    private Sequence tweener;

    public override void Show()
    {
        base.Show();
        closeButton.onClick.AddListener(Close);

        int level = StickUpgradeManager.Instance.GetStageLevel();
        currentStageText.text = LocalizedText.Format("stage_level_0", level);
        // With five stage levels configured, level 5 hides the next-stage panel, while level 4
        // shows level 5 and its fan target.
        bool hasNext = level < StickUpgradeManager.Instance.GetStageLevels().Length;
        nextStage.SetActive(hasNext);
        if (hasNext)
        {
            long hearts = StickUpgradeManager.Instance.GetStageUpgradeHearts(level + 1);
            nextStageText.text = LocalizedText.Format("stage_level_0", level + 1);
            // Pairs the current heart count with the next level's target; both are formatted by
            // WelcomeBackStageDialog's converter.
            nextStageHeartsText.text = WelcomeBackStageDialog.ConvertHeartsAmountToString(GameRecord.HeartCount) + " / "
                + WelcomeBackStageDialog.ConvertHeartsAmountToString(hearts) + " Fans";
        }

        // Vector3.forward is (0,0,1), so the container starts with no width or height and pops to
        // full size. SetUpdate(true) runs the tween on unscaled time, so it plays even while the
        // game is paused.
        dialogContainer.localScale = Vector3.forward;
        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        tweener.SetUpdate(true);
    }

    public override void Close()
    {
        // Stops the pop tween, so it no longer scales the container after the dialog closes.
        tweener.Kill();
        tweener = null;
        base.Close();
    }
}
