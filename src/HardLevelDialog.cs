/*
 * Shows a short warning that a level is hard and then closes itself; the subtitle shows the pass
 * rate from HardLevelDialogContext. Show builds one unscaled-time sequence that opens the panel,
 * slides the image and title in, holds, slides them out, collapses the panel and then calls Close.
 * Time.timeScale stays 0 for the whole animation, and both Close and OnDestroy set it back to 1.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HardLevelDialogContext : DialogContext
{
    public HardLevelDialogContext(float passRate) : base(null)
    {
        PassRate = passRate;
    }

    public float PassRate { get; protected set; }
}

public class HardLevelDialog : Dialog<HardLevelDialogContext>
{
    [SerializeField]
    private Transform dialogContainer;
    [SerializeField]
    private Image bgImage;
    [SerializeField]
    private Image image;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text subTitle;

    private Sequence tweener;

    public override void Show()
    {
        base.Show();

        subTitle.text = LocalizedText.Format("only_0_passed", dialogContext.PassRate);

        var scale = dialogContainer.localScale;
        scale.y = 0.6f;

        dialogContainer.localScale = scale;

        tweener = DOTween.Sequence();

        tweener.Append(dialogContainer.DOScaleY(1, 0.25f).SetEase(Ease.OutBack));
        tweener.AppendInterval(0.1f);
        tweener.Join(image.rectTransform.DOAnchorPosX(-256, 0.18f, true).SetEase(Ease.InOutFlash));
        tweener.Join(title.rectTransform.DOAnchorPosX(120, 0.18f, true).SetEase(Ease.InOutFlash));
        tweener.AppendInterval(2.5f);
        tweener.Append(image.rectTransform.DOAnchorPosX(660, 0.25f, true).SetEase(Ease.InOutFlash));
        tweener.Join(title.rectTransform.DOAnchorPosX(-900, 0.25f, true).SetEase(Ease.InOutFlash));
        tweener.AppendInterval(0.15f);
        tweener.Join(dialogContainer.DOScaleY(0, 0.25f).SetEase(Ease.OutBack));
        tweener.AppendCallback(() =>
        {
            // Close kills the sequence that is running this callback; by this point the sequence
            // has already reached its end.
            Close();
        });
        tweener.SetUpdate(true);

        Time.timeScale = 0;
    }

    void OnDestroy()
    {
        Time.timeScale = 1;
    }

    public override void Close()
    {
        base.Close();

        // Kill(false) leaves the tweened values where they are instead of jumping to the end.
        tweener.Kill(false);
        tweener = null;

        Time.timeScale = 1;
    }
}
