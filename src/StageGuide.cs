using DG.Tweening;
using UnityEngine;

/// <summary>
/// The pointing hand of the stage guide: it sits on the button the guide points at and pulses
/// on unscaled time (the guide dialog pauses the game).
/// </summary>
public class StageGuide : MonoBehaviour
{
    private Sequence anim;

    public void SetGuideType(StageGuideType type, Transform locator)
    {
        Debug.Log("+++ StageGuide " + type);
        transform.position = locator.position;
    }

    public void StartAnim()
    {
        StopAnim();
        transform.localScale = Vector3.one;
        anim = DOTween.Sequence();
        anim.Append(transform.DOScale(0.8f, 0.4f));
        anim.Append(transform.DOScale(1f, 0.4f));
        anim.SetLoops(-1);
        anim.SetUpdate(true);
    }

    public void StopAnim()
    {
        anim.Kill();
        anim = null;
    }
}
