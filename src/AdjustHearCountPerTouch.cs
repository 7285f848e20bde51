/*
 * Writes the per-tap heart gain from StickUpgradeManager into this object's Text once at Start,
 * with at most one decimal.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Text))]

public class AdjustHearCountPerTouch : MonoBehaviour
{
    void Start()
    {
        GetComponent<Text>().text = string.Format("+{0:0.#}", StickUpgradeManager.Instance.GetHeartCountPerTap());
    }
}
