/*
 * Shows a non-negative count on a badge. The background sprite, loaded from Resources, turns green
 * when the count rises above zero and gray when it drops to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dot : MonoBehaviour {
    [SerializeField]
    protected Image bgImage;
    [SerializeField]
    protected Text countText;
	protected int count;

    public void SetCount(int value) {
    	int oldCount = count;
        // Negative input is clamped to 0, so count and oldCount are never negative. Because of
        // that, every call that ends at zero reloads the gray sprite.
        count = value < 0 ? 0 : value;

        if (count > 0) {
            countText.text = string.Format("{0}", count);
            if (oldCount <= 0) {
                bgImage.sprite = Resources.Load<Sprite>("Images/ic_dot_green");
            }
        } else {
            countText.text = "0";
            if (oldCount >= 0) {
                bgImage.sprite = Resources.Load<Sprite>("Images/ic_dot_gray");
            }
        }
    }

    public void Add(int value) {
    	SetCount(this.count + value);
    }
}
