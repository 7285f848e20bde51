/*
 * Handles the player ball's contacts. Triggers and collisions are routed the same way: objects
 * tagged "Finish" report a hit on their target's ChallengeItem, and objects tagged "Danger" end
 * the game. The static Instance points to the most recently awakened ball and is cleared on
 * destroy. After a fail, further contacts are ignored.
 */
using UnityEngine;
using static Reg;

public class ChallengeBall : MonoBehaviour
{
    public static ChallengeBall Instance { get; private set; }

    public Rigidbody2D MyRigidBody { get; private set; }
    public CircleCollider2D MyCollider { get; private set; }

    [SerializeField]
    protected ParticleSystem winParticlePrefab;

    [SerializeField]
    protected Sprite winBall;
    [SerializeField]
    protected Sprite failBall;

    //再减速停止之前游戏故被而被禁用
    private bool isFinish;

    void Awake()
    {
        Instance = this;
        MyRigidBody = GetComponent<Rigidbody2D>();
        MyCollider = GetComponent<CircleCollider2D>();
        SetupFailParticle();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Uses the manager's fail particle when one exists; otherwise the inspector's prefab stays.
    /// This is the effect that OnFail spawns.
    /// </summary>
    private void SetupFailParticle()
    {
        var particle = BallManager.Instance.getFailParticle();
        if (particle != null)
            winParticlePrefab = particle;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (isFinish)
            return;
        if (other.CompareTag("Finish"))
        {
            var obstacle = other.gameObject.GetComponent<Obstacle>();
            OnObstacleTouched(obstacle);
        }
        else if (other.CompareTag("Danger"))
        {
            OnFail();
        }
    }

    void OnCollisionEnter2D(Collision2D other)
    {

        if (isFinish)
            return;
        if (other.gameObject.CompareTag("Danger"))
        {
            OnFail();
        }
        else if (other.gameObject.CompareTag("Finish"))
        {
            var obstacle = other.gameObject.GetComponent<Obstacle>();
            OnObstacleTouched(obstacle);
        }
    }

    private void OnObstacleTouched(Obstacle obstacle)
    {
        // A hit counts once per item. AlreadyHit blocks repeats, so touching an obstacle again, or
        // another of its parts, sends the star and touch events only on the first contact.
        if (null != obstacle && null != obstacle.target)
        {
            var challengeItem = obstacle.target.GetComponent<ChallengeItem>();
            if (null != challengeItem && !challengeItem.AlreadyHit)
            {
                challengeItem.AlreadyHit = true;
                EventDispatcher.DispatchEvent(new AppEvent("show_star_win"));
                EventDispatcher.DispatchEventWith("touch_obstacle", challengeItem, obstacle.part);
            }
        }
    }

    private void OnFail()
    {
        isFinish = true;
        SoundHelper.GameOver();
        // The explosion is spawned after the ball is deactivated, at its last position, and is
        // removed after one second. "game_over" carries false.
        gameObject.SetActive(false);
        var explosion = Instantiate(winParticlePrefab, transform.position, Quaternion.identity);
        explosion.Play();
        Destroy(explosion.gameObject, 1);
        EventDispatcher.DispatchEventWith("game_over", false);
    }
}
