/*
 * Holds the result of an infinite challenge run (its id, score and best score) for the dialog that
 * shows it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#region Context
public class InfiniteChallengeClearDialogContext : DialogContext
{
    public InfiniteChallengeClearDialogContext(int challengeId, int score, int bestScore) : base(null)
    {
        ChallengeId = challengeId;
        Score = score;
        BestScore = bestScore;
    }

    public int ChallengeId { get; private set; }
    public int Score { get; private set; }
    public int BestScore { get; private set; }
}
#endregion
