/*
 * Carries the challenge name and chapter number that ChallengeChapterCompleteDialog shows; the
 * base context receives null.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static Reg;

public class ChallengeChapterCompleteDialogContext : DialogContext
{
    public ChallengeChapterCompleteDialogContext(string challengeName, int chapter) : base(null)
    {
        this.ChallengeName = challengeName;
        this.Chapter = chapter;
    }

    public string ChallengeName { get; protected set; }
    public int Chapter { get; protected set; }
}
