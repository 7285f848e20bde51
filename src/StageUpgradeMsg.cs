using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "stage up" message on the home page: it shows the new stage level for a moment, then
/// asks the stage to change ("stage_level_up_stage") and removes itself.
/// </summary>
public class StageUpgradeMsg : MonoBehaviour
{
    [SerializeField]
    private Text msgText;

    private Sequence sequence;

    public void Show()
    {
        msgText.text = LocalizedText.Format("stage_level_0", StickUpgradeManager.Instance.GetStageLevel());
        transform.localScale = Vector3.zero;

        sequence = DOTween.Sequence();
        sequence.Append(transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack));
        sequence.AppendInterval(2f);
        sequence.Append(transform.DOScale(0f, 0.2f).SetEase(Ease.InBack));
        sequence.OnComplete(() =>
        {
            sequence = null;
            Reg.EventDispatcher.DispatchEvent("stage_level_up_stage");
            Destroy(gameObject);
        });
    }

    void OnDestroy()
    {
        sequence.Kill();
    }
}
