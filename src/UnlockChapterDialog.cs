/*
 * Shows how many stars the player still lacks for a chapter, with either a plain OK button or a
 * coin purchase button depending on the context flag. Show pops the panel in and works out the
 * coin price. The coin button either spends the coins, opens the chapter's next level, records
 * that chapter as unlocked and saves, or opens the shop when coins fall short. Close kills the
 * tween and sets the static isClosed flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UnlockChapterDialog : Dialog<UnlockChapterDialogContext>
{
    [SerializeField]
    Transform dialogContainer;

    [SerializeField]
    Button okButton;

    [SerializeField]
    Button coinButton;

    [SerializeField]
    Text missingStarText;

    [SerializeField]
    Text coinText;

    [SerializeField]
    Text messageText;

    Sequence tweener;
    int costCoin;

    public static bool isClosed = false;

    bool resumeGameOnDestroy = true;

    public override void Show()
    {
        base.Show();
        // A scale of (0,0,1) collapses the panel so the tween grows it from nothing.
        dialogContainer.localScale = Vector3.forward;

        missingStarText.text = dialogContext.MissingStarCount.ToString();
        messageText.text = string.Format("Get more stars from the chapter{0}", dialogContext.ChapterInfo.id - 1);

        okButton.gameObject.SetActive(!dialogContext.IsEnabelCostCoin);
        coinButton.gameObject.SetActive(dialogContext.IsEnabelCostCoin);

        tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        // Runs on unscaled time, so the pop-in still plays if the game's time scale is zero.
        tweener.SetUpdate(true);

        {
            int cha = dialogContext.ChapterInfo.UnlockNextChapterStarNum - dialogContext.ChapterInfo.Star;
            // The price is 400 coins per star still needed, capped at 1500. For example, 2 stars
            // short costs 800, while 4 short would be 1600 and is capped to 1500. The star count
            // here comes from the chapter data, not from MissingStarCount.
            costCoin = System.Math.Min(1500, cha * 400);
            coinText.text = costCoin.ToString();
            isClosed = false;
        }
    }

    public void OnCloseClicked()
    {
        Close();
    }

    public void OnOKButtonClick()
    {
        Close();
    }

    public void OnCoinButtonClick()
    {
        if (GameRecord.CoinsVolume >= costCoin)
        {
            GameRecord.CostCoins(costCoin);
            int level = dialogContext.ChapterInfo.GetLastLevel() + 1;

            SceneNavigator.GotoLevel(level, true);
            ChapterInfo chapterInfo = GameRecord.GetChapterByLevel(level);
            if (chapterInfo != null) 
            {
                GameRecord.StarInfo.maxUnlockedChapter = chapterInfo.id;
            }
            GameRecord.Save();
            Close();
        }
        else
        {
            ShopDialog.ShowDialog(true);
        }
    }

    public override void Close()
    {
        // Kill(false) stops the pop-in where it is, without snapping to full scale.
        tweener.Kill(false);
        tweener = null;
        isClosed = true;
        resumeGameOnDestroy = false;
        base.Close();
    }
}
