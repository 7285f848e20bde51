/*
 * Lets a listener learn when this enemy's GameObject is destroyed: OnDestroy passes the object to
 * enemyDelegate if one was assigned.
 */
using UnityEngine;


public class EnemyDestructionDelegate : MonoBehaviour
{
    public delegate void EnemyDelegate(GameObject enemy);
    /// <summary>
    /// With no listener assigned, destruction notifies no one.
    /// </summary>
    public EnemyDelegate enemyDelegate;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        // Notify the listener that this enemy has been destroyed
        if (enemyDelegate != null)
        {
            enemyDelegate(gameObject);
        }
    }
}
