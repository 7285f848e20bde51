/*
 * Shows one shop entry for either an ink bottle or a ball. SetBottleInfo stores the PropItem and
 * picks its sprite. It marks the entry selected when it matches the current ink color or ball, and
 * wires both buttons to raise OnBottleSelected or OnVideoButtonClick with this entry.
 * UpdateVideoButton then uses the paid flag and the selected flag to choose which controls are
 * visible, so PropItemInfo must be set before it runs. OnPaid only flips the paid flag, and the
 * view changes only when SetSelected or UpdateVideoButton runs again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BottleShopItem : MonoBehaviour
{
    [SerializeField]
    Image bottleImage;

    [SerializeField]
    Button selectButton;

    [SerializeField]
    Text coinText;
    [SerializeField]
    Text selectedText;

    [SerializeField]
    Button videoButton;

    [SerializeField]
    GameObject ballEffectContainer;

    public System.Action<BottleShopItem> OnBottleSelected;
    public System.Action<BottleShopItem> OnVideoButtonClick;



    /// <summary>
    /// Works together with PropItemInfo.IsPaid, and the two flags decide which of the three
    /// controls UpdateVideoButton shows.
    /// </summary>
    bool isSelected = false;
    public PropItem PropItemInfo { get; private set; }

    public void SetBottleInfo(PropItem info)
    {
        // A null item leaves the entry untouched: no sprite and no button listeners.
        if (info == null)
            return;

        PropItemInfo = info;
        if (info is InkBottleInfo)
        {
            var bottleInfo = (InkBottleInfo)PropItemInfo;
            bottleImage.sprite = GetBottleSprite(bottleInfo.ColorType);
            SetSelected(InkColorManager.Instance.CurrentColorType == bottleInfo.ColorType);
        }
        else if (info is BallInfo)
        {
            var ballInfo = (BallInfo)PropItemInfo;
            // Ball sprites are forced to 140 by 140, while bottles keep the image's prefab size.
            bottleImage.GetComponent<RectTransform>().sizeDelta = new Vector2(140, 140);
            bottleImage.sprite = BallManager.Instance.GetBallSprite(ballInfo.Type);
            SetSelected(BallManager.Instance.CurrentBallType == ballInfo.Type);

            // Fire balls show an effect in the container instead of the static sprite, so the
            // image is hidden.
            if (ballInfo.Type == BallType.Ball_Fire || ballInfo.Type == BallType.Ball_Fire_Purple)
            {
                ballEffectContainer.GetComponent<BallEffectContainer>().AddEffect(ballInfo.Type);
                bottleImage.gameObject.SetActive(false);
            }
        }
        else if (info.Type == PropItemType.Blank)
            return;

        // Blank items never get here when they are neither bottles nor balls, so their buttons get
        // no listeners.
        selectButton.onClick.AddListener(() => {
            if (OnBottleSelected != null)
                OnBottleSelected(this);
        });
        videoButton.onClick.AddListener(() =>
        {
            if (OnVideoButtonClick != null)
                OnVideoButtonClick(this);
        });
    }

    public void SetSelected(bool selected)
    {
        isSelected = selected;
        UpdateVideoButton();
    }

    public bool IsBlankItem()
    {
        return PropItemInfo != null && PropItemInfo.Type == PropItemType.Blank;
    }

    /// <summary>
    /// A paid entry shows either the selected label or the select button, never both. An unpaid
    /// entry hides both, shows the video button and puts the coin cost in coinText. For example, a
    /// paid, selected bottle shows only selectedText.
    /// </summary>
    public void UpdateVideoButton()
    {
        if (isPaid())
        {
            selectedText.gameObject.SetActive(isSelected);
            selectButton.gameObject.SetActive(!isSelected);
            videoButton.gameObject.SetActive(false);
        }
        else
        {
            // PropItemInfo must already be set, because this reads CostCoin. SetBottleInfo calls
            // SetSelected only after assigning PropItemInfo.
            coinText.text = PropItemInfo.CostCoin.ToString();
            selectedText.gameObject.SetActive(false);
            selectButton.gameObject.SetActive(false);
            videoButton.gameObject.SetActive(true);
        }
    }

    public void OnPaid()
    {
        SetPaid();
    }

    /// <summary>
    /// Colors without a case, including Black, fall back to "black". For example, Green yields
    /// "green", so GetBottleSprite loads Images/Bottles/ic_bottle_green.
    /// </summary>
    public static string GetBottleSpriteName(InkColorType colorType)
    {
        string colorName = "black";
        switch (colorType)
        {
            case InkColorType.Red:
                colorName = "red";
                break;
            case InkColorType.Blue:
                colorName = "blue";
                break;
            case InkColorType.Orange:
                colorName = "orange";
                break;
            case InkColorType.Green:
                colorName = "green";
                break;
            case InkColorType.Purple:
                colorName = "purple";
                break;
            default:
                break;
        }
        return colorName;
    }

    public static Sprite GetBottleSprite(InkColorType colorType)
    {
        return Resources.Load<Sprite>("Images/Bottles/ic_bottle_" + GetBottleSpriteName(colorType));
    }

    /// <summary>
    /// A missing item or a non-bottle item reports Black, which matches the sprite-name fallback.
    /// </summary>
    public InkColorType GetColorType()
    {
        if (PropItemInfo != null && PropItemInfo is InkBottleInfo)
            return ((InkBottleInfo)PropItemInfo).ColorType;
        return InkColorType.Black;
    }

    /// <summary>
    /// A missing item or a non-ball item reports BallType.Ball.
    /// </summary>
    public BallType GetBallType()
    {
        if (PropItemInfo != null && PropItemInfo is BallInfo)
            return ((BallInfo)PropItemInfo).Type;
        return BallType.Ball;
    }

    public bool isPaid()
    {
        return PropItemInfo.IsPaid;
    }

    public void SetPaid()
    {
        PropItemInfo.SetPaid(true);
    }

    /// <summary>
    /// Reports whether the video button object is active, which UpdateVideoButton turns on only for
    /// unpaid entries.
    /// </summary>
    public bool UnfreeButton()
    {
        return videoButton.gameObject.active;
    }

    void Update()
    {
    }
}
