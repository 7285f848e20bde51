/*
 * Builds the challenge list page. It adds one cell per configured challenge, then a coming-soon
 * entry, slides the page in and clears the new-challenge marker. Cells show chapter progress,
 * except challenge id 5, which shows a stored max score. Clicking a cell resets the score and
 * starts that challenge. A first arrival from a challenge notification may open a 500-coin reward
 * dialog, guarded by a Reg flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeListController : BasePageController
{
    [SerializeField]
    private Transform scrollContent;

    [SerializeField]
    private ChallengeCell cellPrefab;

    [SerializeField]
    private GameObject comingSoonPrefab;

    private void Start()
    {
        var challenges = ChallengeInfos.Instance.Challenges;
        if (!CollectionHelper.IsNullOrEmpty(challenges))
        {
            foreach (var challenge in challenges)
            {
                AddChallengeCell(challenge);
            }
        }

        Instantiate(comingSoonPrefab, scrollContent);

        SlideIn();

        if (CPlayerPrefs.IsChallengeNewChange())
        {
            CPlayerPrefs.SetChallengeNewChangeRead();
        }

        if (!Reg.isFromChallengeNotify && PlatformUtils.IsFromChallengeNotify())
        {
            if (UserStrategy.IsSuperiorBundleCoinEnabel())
            {
                DialogUtil.ShowDialogWithContext("DailyRewardCoinsDialog", new DailyRewardCoinsDialogContext(500));
                CPlayerPrefs.RecordRewardCoinGotTime();
            }
            Reg.isFromChallengeNotify = true;
        }
    }

    private void AddChallengeCell(ChallengeConfig challenge)
    {
        var cell = Instantiate(cellPrefab, scrollContent);
        // Id 5 has no chapters. It shows the best score stored under "challenge_max_score_" plus
        // its id, or 0 when none is stored.
        if (challenge.id != 5)
        {
            var currentChapter = ChallengeInfos.Instance.GetPlayingChapter(challenge.id);
            string currentProgress = LocalizedText.Text("challenge") + " " + currentChapter + "/" + challenge.GetChapterCount();
            cell.SetProgress(currentProgress, ChallengeInfos.Instance.IsEverChallengeFinished(challenge.id));
        }
        else
        {
            var rankChallengeMaxScore = CPlayerPrefs.GetInt("challenge_max_score_" + challenge.id, 0);
            string currentScore = LocalizedText.Format("max_score_0", rankChallengeMaxScore);
            cell.SetProgress(currentScore, false);
        }
        cell.SetName(challenge.DisplayName, challenge.nameKey);
        cell.GetComponent<Button>().onClick.AddListener(() =>
        {
            OnChallengeClicked(challenge.id);
        });
    }

    private void SlideIn()
    {
        // Forward navigation slides in from the negative side, backward from the positive side. If
        // the transition image cannot be moved, nothing slides.
        int xOffset = SceneNavigator.mIsForward ? -Screen.width : Screen.width;

        if (!MoveAwayTransitionImage(xOffset))
        {
            return;
        }
        MoveIn("/Canvas/Bg", xOffset);
        MoveIn("/Canvas/HeadArea", xOffset);
        MoveIn("/Canvas/Scroll View", xOffset);
    }

    public void OnChallengeClicked(int challengeId)
    {
        // The score is reset before starting, so a previous run's score is not carried into the
        // new challenge.
        GameRecord.ResetScore();
        SceneNavigator.StartChallenge(challengeId, true);
        PlatformUtils.RecordLastPlayChallengeTime();
        PlatformUtils.ReportEvent("challenge_click", challengeId.ToString(), string.Empty);
    }
    
    public void OnBackClicked()
    {
        SceneNavigator.GoHome();
    }
}
