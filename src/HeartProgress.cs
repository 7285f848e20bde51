using UnityEngine;

/// <summary>
/// The challenge's lives display: one heart shown for each life left.
/// </summary>
public class HeartProgress : MonoBehaviour
{
    [SerializeField]
    private GameObject[] hearts;

    public void UpdateCount(int count)
    {
        for (int i = 0; i < hearts.Length; i++)
        {
            hearts[i].SetActive(i < count);
        }
    }
}
