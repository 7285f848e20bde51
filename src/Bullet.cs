/*
 * Moves a bullet each frame along a unit direction at a set speed and adds up the distance
 * travelled; once that sum passes the limit from SetDistance, the bullet destroys itself.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    private float distance;
    private float maxDistance;

    public float Speed;
    public Vector2 Direction;

    void Update()
    {
        // A speed of zero leaves the bullet idle and never destroyed.
        if (Speed == 0)
            return;

        distance += Time.deltaTime * Speed;
        if (distance > maxDistance)
        {
            Destroy(gameObject);
            return;
        }

        transform.Translate(Direction * Speed * Time.deltaTime);
    }

    public void SetSpeed(float speed, Vector2 direction)
    {
        Speed = speed;
        // normalized() to make hypotenuse = 1;
        Direction = direction.normalized;
    }

    public void SetDistance(float distance)
    {
        maxDistance = distance;
    }
}
