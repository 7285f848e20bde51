/*
 * Guide dialog that scales in and, when Play is pressed, closes itself, ends first-play mode and
 * turns on behavior recording, opens the current level, and reports the player's total item and
 * stickman upgrade levels to Firebase and to the platform event reporter.
 */
using UnityEngine;
using DG.Tweening;
using SimpleJSON;

public class PlayGameGuideDialog : Dialog
{
    public Transform dialogContainer;

    public override void Show()
    {
        base.Show();
        dialogContainer.localScale = Vector3.forward;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
    }

    public void OnPlayButtonClicked()
    {
        Close();
        // Only on the first play is the flag cleared and recording turned on; later plays skip
        // both.
        if (CPlayerPrefs.IsFirstTimePlay())
        {
            CPlayerPrefs.SetFirstTimePlay(false);
            Reg.isRecordUserBehavior = true;
        }
        // hint游戏中
        SceneNavigator.GotoLevel(GameRecord.CurrentLevel);

        JSONObject jsonObject = new JSONObject();
        jsonObject.Add("level_name", GameRecord.GetLevelName(GameRecord.CurrentLevel));
        jsonObject.Add("item_upgrade_level", StickUpgradeManager.Instance.GetTotalItemUpgradeLevel().ToString());
        jsonObject.Add("stickman_upgrade_level", StickUpgradeManager.Instance.GetTotalStickmanUpgradeLevel().ToString());
        FirebaseAnalyticsUtil.SendEvent("hint_play", jsonObject.ToString());
      
        // The label joins the two totals with an underscore, e.g. item level 4 and stickman level
        // 7 give "4_7".
        PlatformUtils.ReportEvent("hint_dialog", "play", StickUpgradeManager.Instance.GetTotalItemUpgradeLevel() + "_" + StickUpgradeManager.Instance.GetTotalStickmanUpgradeLevel());
    }
}
