/*
 * When a catch_coin event names this object, spawns a coin canvas at the object's screen position
 * and tweens the coin up while it grows and fades. The canvas is destroyed when the tween ends,
 * and the target is hidden at once.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 目标金币
/// </summary>
public class TargetCoin : MonoBehaviour
{
    [SerializeField]
    private CoinCanvas coinCanvasPrefab;

    // Use this for initialization
    void Start()
    {
        Reg.EventDispatcher.AddEventListener<AppEvent<GameObject>>("catch_coin", GainCoins);
    }

    private void OnDestroy()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<GameObject>>("catch_coin", GainCoins);
    }

    private void GainCoins(AppEvent<GameObject> eve)
    {
        // Every target coin hears the same event, so only the one whose GameObject is the payload
        // reacts.
        if (eve.data != gameObject)
        {
            return;
        }

        Vector3 fromPos = Camera.main.WorldToScreenPoint(transform.position); 
        fromPos.z = 0;

        CoinCanvas canvas = Instantiate(coinCanvasPrefab);
        canvas.Coin.transform.position = fromPos;

        float moveTime = 1f;

        var coinSeq = DOTween.Sequence();
        coinSeq.Append(canvas.Coin.transform.DOMoveY(canvas.Coin.transform.position.y + 400f, moveTime));
        coinSeq.Join(canvas.Coin.transform.DOScale(Vector3.one * 1.2f, 0.2f));
        // Timeline: a 400-unit rise over 1s, the scale-up done by 0.2s, and a fade from 0.4s to
        // 0.8s, all on unscaled time through SetUpdate(true).
        coinSeq.Join(canvas.Coin.DOFade(0, 0.4f).SetDelay(0.4f));
        coinSeq.SetUpdate(true);
        coinSeq.OnComplete(() =>
        {
            Destroy(canvas.gameObject);
        });

        // The tween targets the spawned canvas, not this object, so hiding the target here does
        // not stop it.
        gameObject.SetActive(false);
    }
}
