using UnityEngine;

/// <summary>
/// A floating rewarded-video entry that the level hands to the win page; the page shows it at one
/// of its free spots.
/// </summary>
public class FloatVideoAd : MonoBehaviour
{
    public void ShowAtRandomPosition(GameObject[] positions)
    {
        if (positions == null || positions.Length == 0)
        {
            return;
        }

        GameObject spot = positions[Random.Range(0, positions.Length)];
        transform.position = spot.transform.position;
        gameObject.SetActive(true);
        Debug.Log("+++ FloatVideoAd shown at " + spot.name);
    }
}
