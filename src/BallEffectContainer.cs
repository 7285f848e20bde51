using UnityEngine;

/// <summary>
/// A UI holder that shows a ball's animated effect (the fire balls) in place of its sprite.
/// </summary>
public class BallEffectContainer : MonoBehaviour
{
    /// <summary>
    /// Replaces the effect shown here with the one of the given ball; balls without an effect
    /// leave the container empty.
    /// </summary>
    public void AddEffect(BallType ballType)
    {
        Debug.Log("+++ BallEffectContainer AddEffect " + ballType);
        foreach (Transform child in transform)
        {
            if (child != null && child.name.StartsWith("BallEffect_"))
            {
                Destroy(child.gameObject);
            }
        }
        BallManager.Instance.GetBallEffectPrefab(ballType, transform);
    }
}
