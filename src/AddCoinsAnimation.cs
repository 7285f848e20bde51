using UnityEngine;

/// <summary>
/// Adds coins with the flying-coin animation of Dialogs/AddCoinsAnim (AddCoinAnimation), from a
/// point on screen; animCoinCount, when given, says how many coins fly.
/// </summary>
public static class AddCoinsAnimation
{
    public static void AddCoins(int coins, Vector3 position, bool fromUI = false)
    {
        AddCoins(coins, position, 0);
    }

    public static void AddCoins(int coins, Vector3 position, int animCoinCount)
    {
        var anim = Object.Instantiate(Resources.Load<AddCoinAnimation>("Dialogs/AddCoinsAnim"));
        anim.AddCoins = coins;
        anim.isPositionCenter = false;
        anim.startPosition = position;
        anim.animCoinCount = animCoinCount;
        anim.gameObject.SetActive(true);
    }
}
