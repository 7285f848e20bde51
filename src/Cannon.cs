/*
 * Fires a bullet from the muzzle every interval seconds. Each shot is aimed along the line from
 * the cannon's center through the muzzle and uses the configured speed and travel distance.
 */
using UnityEngine;

public class Cannon : MonoBehaviour
{
    [SerializeField]
    private Bullet bulletPrefab;
    [SerializeField]
    private Transform muzzleTransform;

    private float fireTime = 0;

    [SerializeField]
    private float interval = 3;
    [SerializeField]
    private float bulletSpeed = 10f;
    [SerializeField]
    private float bulletDistance = 11;

    void Start()
    {

    }

    void Update()
    {
        fireTime += Time.deltaTime;
        if (fireTime > interval)
        {
            FireBullet();
            // Subtracting the interval, rather than zeroing the timer, carries leftover time into
            // the next shot. At most one shot fires per frame.
            fireTime -= interval;
        }
    }

    private void FireBullet()
    {
        var bullet = Instantiate(bulletPrefab);
        bullet.transform.position = muzzleTransform.position;

        var direction = muzzleTransform.position - transform.position;

        bullet.SetSpeed(bulletSpeed, direction);
        bullet.SetDistance(bulletDistance);
    }
}
