using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The row of three stars on the end-of-level pages. SetStarCount shows the first starCount
/// stars; animated, they pop in one after another (landing at 0.35 s, 0.7 s and 1.05 s, with the
/// win page's star sounds) on unscaled time, and onComplete runs when the last has landed.
/// </summary>
public class StarArea : MonoBehaviour
{
    [SerializeField]
    private Image star1;

    [SerializeField]
    private Image star2;

    [SerializeField]
    private Image star3;

    private const float Interval = 0.35f;
    private const float PopDuration = 0.25f;

    private Sequence sequence;

    public void SetStarCount(int starCount, Action onComplete, bool animated)
    {
        if (sequence != null)
        {
            sequence.Kill();
            sequence = null;
        }

        Image[] stars = { star1, star2, star3 };
        for (int i = 0; i < stars.Length; i++)
        {
            bool shown = i < starCount;
            stars[i].gameObject.SetActive(shown);
            stars[i].transform.localScale = (shown && animated) ? Vector3.zero : Vector3.one;
        }

        int count = Math.Max(0, Math.Min(starCount, stars.Length));
        if (!animated || count == 0)
        {
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        sequence = DOTween.Sequence();
        for (int i = 0; i < count; i++)
        {
            sequence.Insert(Interval * (i + 1) - PopDuration, stars[i].transform.DOScale(1f, PopDuration).SetEase(Ease.OutBack));
        }
        sequence.OnComplete(delegate
        {
            sequence = null;
            if (onComplete != null)
            {
                onComplete();
            }
        });
        sequence.SetUpdate(true);
    }

    void OnDestroy()
    {
        if (sequence != null)
        {
            sequence.Kill();
        }
    }
}
