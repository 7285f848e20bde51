using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A progress bar on an Image, of stars (isStar) or of passed levels: the Image fills to current
/// out of max, its Text child reads "current/max", and the star icon shows only on a star bar.
/// </summary>
[RequireComponent(typeof(Image))]
public class StarProgressSetter : MonoBehaviour
{
    [SerializeField]
    private GameObject starIcon;

    public void UpdateProgressInfo(bool isStar, int current, int max)
    {
        GetComponent<Image>().fillAmount = max > 0 ? (float)current / max : 0;
        GetComponentInChildren<Text>(true).text = current + "/" + max;
        starIcon.SetActive(isStar);
    }
}
