using DG.Tweening;
using UnityEngine;

/// <summary>
/// The coin reward of prefab Dialogs/AddCoinsAnim: credits its coins, flies its coin icon from the
/// start point (or the screen centre) to the coin counter, then reports "add_coins_anim_end".
/// </summary>
public class AddCoinAnimation : MonoBehaviour
{
    private const float FlyDuration = 0.8f;

    public int AddCoins;
    public bool isPositionCenter = true;
    public Vector3 startPosition;
    public int animCoinCount;
    public Transform coin;

    private void Start()
    {
        GameRecord.AddCoins(AddCoins);
        if (animCoinCount <= 0)
        {
            animCoinCount = UserStrategy.CalculateAnimCoins(AddCoins);
        }
        Debug.Log("+++ AddCoinAnimation: " + AddCoins + " coins, " + animCoinCount + " flying");
        coin.position = isPositionCenter ? Vector3.zero : startPosition;
        var counters = CoinSetter.CoinTransforms;
        Vector3 target = counters.Count > 0 ? counters[counters.Count - 1].position : Vector3.zero;
        coin.DOMove(target, FlyDuration).SetUpdate(true).OnComplete(() =>
        {
            Reg.EventDispatcher.DispatchEvent(new AppEvent("add_coins_anim_end"));
            Destroy(gameObject);
        });
    }
}
