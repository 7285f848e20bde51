using UnityEngine;

/// <summary>
/// The level's player ball.
/// </summary>
public class Ball : MonoBehaviour
{
    public static Ball Instance { get; private set; }

    public Rigidbody2D MyRigidBody { get; private set; }

    [SerializeField]
    protected ParticleSystem failParticlePrefab;

    void Awake()
    {
        Instance = this;
        MyRigidBody = GetComponent<Rigidbody2D>();
        SetupFailParticle();
    }

    void OnDestroy()
    {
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
}
