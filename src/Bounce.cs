using UnityEngine;

/// <summary>
/// A springy obstacle: the ball hitting it is thrown off along the obstacle's up direction.
/// The scene skin leaves its colour alone (GameSceneSkin).
/// </summary>
public class Bounce : MonoBehaviour
{
    [SerializeField]
    private float speed = 12f;

    void OnCollisionEnter2D(Collision2D collision)
    {
        Rigidbody2D body = collision.rigidbody;
        if (body == null || !collision.gameObject.CompareTag("Player"))
        {
            return;
        }

        body.velocity = (Vector2)transform.up * speed;
        Debug.Log("+++ Bounce " + collision.gameObject.name + " at " + body.velocity);
    }
}
