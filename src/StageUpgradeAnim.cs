using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The stage level-up banner on the stage: it pops up, stays a moment, shrinks away and then
/// calls back, so the stage changes once the banner is gone.
/// </summary>
public class StageUpgradeAnim : MonoBehaviour
{
    private Sequence sequence;

    public void Play(Action onComplete)
    {
        sequence.Kill();
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        SoundHelper.Firework();

        sequence = DOTween.Sequence();
        sequence.Append(transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack));
        sequence.AppendInterval(1f);
        sequence.Append(transform.DOScale(0f, 0.3f).SetEase(Ease.InBack));
        sequence.OnComplete(() =>
        {
            sequence = null;
            gameObject.SetActive(false);
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    void OnDestroy()
    {
        sequence.Kill();
    }
}
