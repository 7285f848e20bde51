/*
 * Defines enemy waves, each with a prefab, a spawn interval and an enemy count, plus a spawner
 * component. In Start the spawner records the start time and gives the waypoint path to the test
 * enemy prefab's MoveEnemy component. Its per-frame update and gizmo drawing are empty.
 */
using UnityEngine;
// Simple class that controls spawning new enemies

// A custom data structure that holds info about the
// different waves of enemies

[System.Serializable]
public class Wave
{
    public GameObject enemyPrefab;    //enemy prefab
    public float spawnInterval = 2;   // How often to spawn
    public int maxEnemies = 20;       // How many enemies are in the wave 
}

public class SpawnEnemy : MonoBehaviour
{
    /// <summary>
    /// Start copies this array reference into the test prefab's MoveEnemy, so the test enemy
    /// follows the same path.
    /// </summary>
    public GameObject[] waypoints;   // Path followed by enemy prefab

    public GameObject testEnemyPrefab;   // Test Enemy

    public Wave[] waves;              // Our array of different enemy waves

    float lastSpawnTime;             // The last time we spawned an enemy

    int enemiesSpawned = 0;           // How many enemies we've spawned

    public int timeBetweenWaves = 5;   // delay between waves

    // Use this for initialization
    void Start()
    {
        // Time.time counts seconds since the game started, so this stamps the moment the spawner
        // began.
        lastSpawnTime = Time.time;

        // Testing enemy
        testEnemyPrefab.GetComponent<MoveEnemy>().waypoints = waypoints;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDrawGizmos()
    {
    }
}
