/*
 * The on/off toggle of the settings page: the page listens to the Button on the same object and
 * flips the switch, whose Image shows the on or the off sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class Switch : MonoBehaviour
{
    [SerializeField] private Sprite onSprite;
    [SerializeField] private Sprite offSprite;

    public bool IsOn { get; private set; }

    public void Reset(bool on)
    {
        IsOn = on;
        GetComponent<Image>().sprite = IsOn ? onSprite : offSprite;
    }

    public void Toggle()
    {
        Reset(!IsOn);
    }
}
