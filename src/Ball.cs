/*
 * The ball registers itself as Ball.Instance and listens for "change_gravity_scale" to set its
 * rigidbody's gravity scale. Every trigger or collision goes through OnTouched. The first star or
 * danger contact ends the level with a "game_over" event carrying true or false. Coin contacts
 * report "catch_coin" until then.
 */
using UnityEngine;

/// <summary>
/// The level's player ball: it sleeps until the first line is drawn (GameController.WakeUpBall),
/// wins on touching the target star, fails on touching danger, catches coins and takes the
/// gravity of the gravity zones it enters.
/// </summary>
public class Ball : MonoBehaviour
{
    public static Ball Instance { get; private set; }

    public Rigidbody2D MyRigidBody { get; private set; }

    [SerializeField]
    protected ParticleSystem failParticlePrefab;

    private bool isFinish;

    void Awake()
    {
        // The most recently woken ball becomes Instance, and it is cleared on destroy.
        Instance = this;
        MyRigidBody = GetComponent<Rigidbody2D>();
        // The serialized fail particle is kept when BallManager has none to offer.
        SetupFailParticle();
        Reg.EventDispatcher.AddEventListener<AppEvent<float>>("change_gravity_scale", OnGravityScaleChanged);
    }

    void OnDestroy()
    {
        // The dispatcher keeps the delegate, so without this removal a destroyed ball would still
        // receive gravity events.
        Reg.EventDispatcher.RemoveEventListener<AppEvent<float>>("change_gravity_scale", OnGravityScaleChanged);
        Instance = null;
    }

    public void SetupFailParticle()
    {
        var particle = BallManager.Instance.getFailParticle();
        if (particle != null)
        {
            failParticlePrefab = particle;
        }
    }

    private void OnGravityScaleChanged(AppEvent<float> evt)
    {
        Debug.Log("+++ Ball gravity scale " + evt.data);
        MyRigidBody.gravityScale = evt.data;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        OnTouched(other.gameObject);
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        OnTouched(other.gameObject);
    }

    private void OnTouched(GameObject other)
    {
        // Once won or failed, later contacts, coins included, are ignored, so "game_over" is sent
        // once.
        if (isFinish)
            return;
        // The star is checked first, so an object that is both a star and tagged Danger counts as
        // a win.
        if (other.GetComponent<TargetStar>() != null)
        {
            isFinish = true;
            Debug.Log("+++ Ball reached the target");
            Reg.EventDispatcher.DispatchEvent(new AppEvent("show_star_win"));
            // This sends an AppEvent<bool> with data true; OnFail sends false.
            Reg.EventDispatcher.DispatchEventWith("game_over", true);
        }
        else if (other.CompareTag("Danger"))
        {
            OnFail();
        }
        else if (other.GetComponent<TargetCoin>() != null)
        {
            // The payload is the coin's GameObject (AppEvent<GameObject>), so listeners know which
            // coin was caught.
            Reg.EventDispatcher.DispatchEventWith("catch_coin", other);
        }
    }

    private void OnFail()
    {
        isFinish = true;
        Debug.Log("+++ Ball touched danger");
        SoundHelper.GameOver();
        // The ball is hidden at once. The explosion is spawned at its last position and removed
        // after one second.
        gameObject.SetActive(false);
        if (failParticlePrefab != null)
        {
            var explosion = Instantiate(failParticlePrefab, transform.position, Quaternion.identity);
            explosion.Play();
            Destroy(explosion.gameObject, 1);
        }
        Reg.EventDispatcher.DispatchEventWith("game_over", false);
    }
}
