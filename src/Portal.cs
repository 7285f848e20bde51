/*
 * A spinning portal that catches the first Player entering its trigger, shrinks it to nothing, and
 * raises the portal and game-over events. It then pulls the caught rigidbody toward its centre on
 * every fixed step. The jump flag blocks any further catches until it is cleared.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class Portal : MonoBehaviour
{
    // these factor variables are magic numbers that I worked out through 
    // trial and error
    const float AttractionFactor = 20;
    const float VelocityFactor = 10;
    bool jump;
    Rigidbody2D caughtRigidbody;
    float animTime = 0.67f;

    public void SetJump(bool value)
    {
        jump = value;
    }

    void FixedUpdate()
    {
        // Spins at 270 degrees per second of unscaled time, so it keeps turning whatever the time
        // scale.
        transform.Rotate(transform.forward * Time.unscaledDeltaTime * 270);
        if (caughtRigidbody != null)
        {
            Vector2 lastVelocity = caughtRigidbody.velocity;

            Vector2 force = (Vector2)(transform.position - caughtRigidbody.gameObject.transform.position);
            

            // pull the object towards the portal center and damp its velocity
            Vector2 netForce = (force * AttractionFactor) - (lastVelocity * VelocityFactor);

            caughtRigidbody.AddForce(netForce);
        }
    }

    /// <summary>
    /// Catches the player when it enters the portal's trigger collider.
    /// </summary>
    /// <param name="other"></param>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (!jump && other.CompareTag("Player"))
        {
            jump = true;

            Reg.EventDispatcher.DispatchEvent(new AppEvent("entery_portal"));

            Sequence mSequence = DOTween.Sequence();
            mSequence.Append(other.transform.DOScale(0, animTime).SetEase(Ease.InExpo));

            caughtRigidbody = other.attachedRigidbody;
            Reg.EventDispatcher.DispatchEventWith("game_over", true);

            // Sets time to 0 on the Trail of the first child whose name starts with BallEffect_,
            // and stops at that child even if it has no trail.
            foreach (Transform t in other.transform)
            {
                if (t != null && t.name.StartsWith("BallEffect_"))
                {
                    Transform trailObj = t.Find("Trail");
                    if(trailObj != null)
                    {
                        TrailRenderer trailRenderer = trailObj.gameObject.GetComponent<TrailRenderer>();
                        if (trailRenderer != null)
                        {
                            trailRenderer.time = 0;
                        }
                    }
                    break;
                }
            }
        }
    }

    void ResetOther()
    {
        jump = false;
    }
}
