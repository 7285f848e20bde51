/*
 * Holds the title text of an image-based guide hand element.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class HintGuideHand : MonoBehaviour {
    [SerializeField]
    public Text titleText;
}
