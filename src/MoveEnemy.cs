/*
 * Walks an enemy along the waypoints SpawnEnemy hands it, one after the other at a steady speed;
 * at the last one the enemy has come through and is destroyed.
 */
using UnityEngine;

public class MoveEnemy : MonoBehaviour
{
    public GameObject[] waypoints;

    [SerializeField]
    private float speed = 1f;

    private int nextWaypoint;

    void Update()
    {
        if (waypoints == null || nextWaypoint >= waypoints.Length)
            return;

        Vector3 target = waypoints[nextWaypoint].transform.position;
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        if (transform.position == target && ++nextWaypoint == waypoints.Length)
        {
            Destroy(gameObject);
        }
    }
}
