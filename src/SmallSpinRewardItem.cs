/*
 * Shows one reward slot of the small spin wheel as an icon plus an optional label, both chosen
 * from the reward's type and value. SetItemValue must run first to fill the slot.
 * SetHighlightShowing switches the highlight, the two pointers and the background sprite together.
 * SetSelected then starts the endless pointer bobbing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 奖品槽
/// </summary>
public class SmallSpinRewardItem : MonoBehaviour
{
    [SerializeField]
    private Image itemBg;
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private Text itemText;

    [SerializeField]
    private Image highlightImage;
    [SerializeField]
    private Image topPointer;
    [SerializeField]
    private Image bottomPointer;

    [SerializeField]
    private Sprite defaultBg;
    [SerializeField]
    private Sprite selectedBg;


    private SpinRewardItemValue itemValue;

    public void SetItemValue(SpinRewardItemValue itemValue)
    {
        this.itemValue = itemValue;
        // icon and text stay null for any type not handled, which hides both the image and the
        // label below.
        Sprite icon = null;
        string text = null;
        switch (itemValue.itemType)
        {
            case SpinRewardItemType.Ball:
                icon = BallManager.Instance.GetBallSprite((BallType)itemValue.itemValue);
                // Balls show only their sprite, with no label.
                text = null;
                BallInfo ball = BallManager.Instance.GetBallInfo((BallType)itemValue.itemValue);
                break;
            case SpinRewardItemType.InkColor:
                icon = BottleShopItem.GetBottleSprite((InkColorType)itemValue.itemValue);
                text = "Line";
                break;
            case SpinRewardItemType.CoinPack50:
                icon = Resources.Load<Sprite>("Images/ic_coin");
                // The coin amounts shown are fixed strings for each pack type; itemValue.itemValue
                // is not used for them.
                text = $"+50";
                break;
            case SpinRewardItemType.CoinPackSmall:
                icon = Resources.Load<Sprite>("Images/ic_coin");
                text = $"+100";
                break;
            case SpinRewardItemType.CoinPackMedium:
                icon = Resources.Load<Sprite>("Images/ic_coin");
                text = $"+200";
                break;
            case SpinRewardItemType.Hint:
                icon = Resources.Load<Sprite>("Images/ic_hints");
                text = $"Free";
                break;
            default:
                break;
        }

        if (null != icon)
        {
            itemImage.gameObject.SetActive(true);
            itemImage.sprite = icon;
            // The native size is applied first and then capped at a height of 90 with the aspect
            // kept; for example, a 120x180 sprite becomes 120*90/180 = 60 wide and 90 high.
            itemImage.SetNativeSize();
            if (itemImage.rectTransform.sizeDelta.y > 90)
            {
                float width = itemImage.rectTransform.sizeDelta.x * 90 / itemImage.rectTransform.sizeDelta.y;
                itemImage.rectTransform.sizeDelta = new Vector2(width, 90);
            }
        }
        else
            itemImage.gameObject.SetActive(false);

        // A null or empty label hides the Text object instead of showing it blank.
        if (string.IsNullOrEmpty(text))
            itemText.gameObject.SetActive(false);
        else
        {
            itemText.text = text;
            itemText.gameObject.SetActive(true);
        }
    }

    public void SetHighlightShowing(bool isShowing)
    {
        highlightImage.gameObject.SetActive(isShowing);
        topPointer.gameObject.SetActive(isShowing);
        bottomPointer.gameObject.SetActive(isShowing);

        if (isShowing)
            itemBg.sprite = selectedBg;
        else
            itemBg.sprite = defaultBg;
    }

    /// <summary>
    /// Each pointer moves 0.1 world units (up for the top one, down for the bottom one) over 0.4 s
    /// and back over 0.4 s, repeating without end.
    /// </summary>
    public void SetSelected()
    {
        float time = 0.4f;
        Sequence s1, s2;
        s1 = DOTween.Sequence();
        // The start y is read when this is called, so the pointer must already be in its resting
        // place.
        float y1 = topPointer.transform.position.y;
        s1.Append(topPointer.transform.DOMoveY(y1 + 0.1f, time));
        s1.Append(topPointer.transform.DOMoveY(y1, time));
        s1.SetLoops(-1);
        // SetUpdate(true) makes DOTween ignore Time.timeScale, so the animation keeps running
        // while the game is paused.
        s1.SetUpdate(true);

        s2 = DOTween.Sequence();
        float y2 = bottomPointer.transform.position.y;
        s2.Append(bottomPointer.transform.DOMoveY(y2 - 0.1f, time));
        s2.Append(bottomPointer.transform.DOMoveY(y2, time));
        s2.SetLoops(-1);
        s2.SetUpdate(true);
    }
}
