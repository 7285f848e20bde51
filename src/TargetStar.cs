/*
 * On the star-win event, one of two things happens. If no effect object has been handed in through
 * SetEffectGameObject, a star image flies up from this object's screen position and the object
 * hides. Once an effect object is set, that object's win animation plays instead.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 目标星星
/// </summary>
public class TargetStar : MonoBehaviour
{
    [SerializeField]
    protected Animator animator;

    [SerializeField]
    private StarCanvas starCanvasPrefab;

    private GameObject effectGameObj;

    // Use this for initialization
    void Start()
    {
        Reg.EventDispatcher.AddEventListener<AppEvent>("show_star_win", ShowStarWin);
        Reg.EventDispatcher.AddEventListener<AppEvent>("show_star_fail", ShowStarFail);
    }

    private void OnDestroy()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("show_star_win", ShowStarWin);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("show_star_fail", ShowStarFail);
    }

    private void ShowStarWin(AppEvent eve)
    {
        // There is no payload check, so every listening star reacts to each show_star_win. Which
        // branch runs depends on whether SetEffectGameObject was called beforehand.
        if (effectGameObj == null)
        {
            Vector3 fromPos = Camera.main.WorldToScreenPoint(transform.position);
            fromPos.z = 0;

            StarCanvas canvas = Instantiate(starCanvasPrefab);
            canvas.Star.transform.position = fromPos;

            float moveTime = 1f;

            var starSeq = DOTween.Sequence();
            starSeq.Append(canvas.Star.transform.DOMoveY(canvas.Star.transform.position.y + 400f, moveTime));
            starSeq.Join(canvas.Star.transform.DOScale(Vector3.one * 1.2f, 0.2f));
            starSeq.Join(canvas.Star.DOFade(0, 0.4f).SetDelay(0.4f));
            // The star uses the same timing as the coin pickup: it rises over 1s and fades between
            // 0.4s and 0.8s, on unscaled time.
            starSeq.SetUpdate(true);
            starSeq.OnComplete(delegate { Destroy(canvas.gameObject); });

            gameObject.SetActive(false);
        }else
        {
            //播放胜利动画
            effectGameObj.GetComponent<StarAnimations>().WinAnim();
        }
    }

    private void ShowStarFail(AppEvent eve)
    {
    }

    public void SetEffectGameObject(GameObject effectObj)
    {
        effectGameObj = effectObj;
    }
}
