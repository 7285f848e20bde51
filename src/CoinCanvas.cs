using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The canvas a caught target coin flies up on (TargetCoin): it holds the coin image.
/// </summary>
public class CoinCanvas : MonoBehaviour
{
    public Image Coin;
}
