using UnityEngine;

/// <summary>
/// The floor of the challenge scene: tells ChallengeController ("ball_touch_platformer") when the
/// ball lands on it (true) and leaves it (false), which ends a run whose time is up.
/// </summary>
public class Platformer : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.GetComponent<ChallengeBall>() != null)
        {
            Reg.EventDispatcher.DispatchEventWith("ball_touch_platformer", true);
        }
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.GetComponent<ChallengeBall>() != null)
        {
            Reg.EventDispatcher.DispatchEventWith("ball_touch_platformer", false);
        }
    }
}
