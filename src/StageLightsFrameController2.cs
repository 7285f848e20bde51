using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lights frame of the stage: it puts the floor light of the current Light level on each of
/// its light positions and hands back the lights it placed.
/// </summary>
public class StageLightsFrameController2 : MonoBehaviour
{
    [SerializeField]
    private Transform[] lightPositions;

    public GameObject[] SetLights(StageController owner, int level)
    {
        List<GameObject> lights = new List<GameObject>();
        foreach (Transform position in lightPositions)
        {
            foreach (Transform child in position)
            {
                Destroy(child.gameObject);
            }
        }
        if (level <= 0)
        {
            return lights.ToArray();
        }

        GameObject prefab = owner.GetItemPrefabByType(StickUpgradeType.Light, level);
        if (prefab == null)
        {
            return lights.ToArray();
        }
        foreach (Transform position in lightPositions)
        {
            lights.Add(Instantiate(prefab, position));
        }
        return lights.ToArray();
    }
}
