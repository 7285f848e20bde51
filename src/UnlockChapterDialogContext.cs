/*
 * Carries the chapter, its missing star count and whether a coin unlock is offered into the unlock
 * dialog; all three are fixed at construction.
 */
using UnityEngine;

public class UnlockChapterDialogContext : DialogContext
{
    public UnlockChapterDialogContext(ChapterInfo chapterInfo, int missingStarCount, bool isEnabelCostCoin) : base(null)
    {
        ChapterInfo = chapterInfo;
        MissingStarCount = missingStarCount;
        IsEnabelCostCoin = isEnabelCostCoin;
    }

    public ChapterInfo ChapterInfo { get; private set; }

    public int MissingStarCount { get; private set; }

    public bool IsEnabelCostCoin { get; private set; }
}
