/*
 * Sets the ball's gravity scale when the player enters this zone, and shows whether the zone
 * matches the ball's current gravity. On entry it dispatches its scale twice: once as a change
 * request and once as "ball_gravity_scale", which every zone hears, this one included. A zone
 * shows sprite index 1 when its scale has the same sign as the ball's, and index 0 otherwise.
 */
using UnityEngine;
using static Reg;

public class GravityZone : MonoBehaviour
{
    [SerializeField]
    protected SpriteRenderer bgRenderer;
    [SerializeField]
    protected SpriteRenderer flagRenderer;
    [SerializeField]
    protected float gravityScale;
    [SerializeField]
    protected Sprite[] bgSprite;
    [SerializeField]
    protected Sprite[] topSprite;
    [SerializeField]
    protected Sprite[] bottomSprite;

    void Awake()
    {
        bgRenderer.sprite = bgSprite[0];
        flagRenderer.sprite = gravityScale > 0 ? bottomSprite[0] : topSprite[0];
        EventDispatcher.AddEventListener<AppEvent<float>>("ball_gravity_scale", OnWakeUp);
    }
    
    void OnDestroy()
    {
        EventDispatcher.RemoveEventListener<AppEvent<float>>("ball_gravity_scale", OnWakeUp);
    }

    private void OnWakeUp(AppEvent<float> appEvent)
    {
        var ballGravityScale = appEvent.data;
        // A positive product means the signs match. A zone at 1 with a ball at -1 gives -1, so
        // index 0. A zero on either side also counts as no match.
        if (ballGravityScale * gravityScale > 0)
        {
            bgRenderer.sprite = bgSprite[1];
            flagRenderer.sprite = gravityScale > 0 ? bottomSprite[1] : topSprite[1];
        }
        else
        {
            bgRenderer.sprite = bgSprite[0];
            flagRenderer.sprite = gravityScale > 0 ? bottomSprite[0] : topSprite[0];
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            EventDispatcher.DispatchEventWith("change_gravity_scale", gravityScale);
            EventDispatcher.DispatchEventWith("ball_gravity_scale", gravityScale);
        }
    }
}
