/*
 * Shows one slot of the spin wheel for every reward kind: coins, balls, ink lines, ad removal,
 * boosters, a rare stickman, double coins, a random reward, or an empty slot. SetItemValue first
 * hides the optional parts and then switches on the ones the reward type needs, so a slot can be
 * reused for a different reward. The last part of SetItemValue shows the main image and label only
 * when the switch gave it a non-null icon or text. SetSelected builds one looping tween, kept in
 * selectedAnim, that bobs the pointers and blinks the background. Reset is the only place that
 * stops that tween.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 奖品槽
/// </summary>
public class SpinRewardItem : MonoBehaviour
{
    [SerializeField]
    private Image itemBg;
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private Image itemImage2;
    [SerializeField]
    private Image itemImage3;
    [SerializeField]
    private Image numImage;
    [SerializeField]
    private Image rareMaskImage;

    [SerializeField]
    private Text itemText;
    [SerializeField]
    private Text boostNumText;

    [SerializeField]
    private GameObject ballPart;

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
    [SerializeField]
    private Sprite emptyBg;

    [SerializeField]
    private Text priceText;

    [SerializeField]
    private Image questinoMarkImage;

    /// <summary>
    /// Indexed by stickman item id minus one, so it needs one sprite for every id
    /// GetRareStickmanItem can return.
    /// </summary>
    [SerializeField]
    private List<Sprite> rareStickman;

    [SerializeField]
    Sprite oneRocketSprite;
    [SerializeField]
    Sprite twoRocketSprite;

    /// <summary>
    /// Kept so GetIconSprite knows which reward type the slot is showing.
    /// </summary>
    private SpinRewardItemValue itemValue;

    private Sequence selectedAnim;

    public void SetItemValue(SpinRewardItemValue itemValue)
    {
        this.itemValue = itemValue;
        Sprite icon = null;
        string text = null;

        // These parts are hidden on every call so nothing from an earlier reward stays visible;
        // each case then turns on what it needs.
        itemBg.gameObject.SetActive(true);
        questinoMarkImage.gameObject.SetActive(false);
        ballPart.SetActive(false);
        itemImage2.gameObject.SetActive(false);
        itemImage3.gameObject.SetActive(false);
        numImage.gameObject.SetActive(false);
        rareMaskImage.gameObject.SetActive(false);

        switch (itemValue.itemType)
        {
            case SpinRewardItemType.Ball:
                icon = BallManager.Instance.GetBallSprite((BallType)itemValue.itemValue);
                text = "FREE";
                BallInfo ball = BallManager.Instance.GetBallInfo((BallType)itemValue.itemValue);
                if (ball != null)
                {
                    // The coin price is only written when BallInfo is found; otherwise priceText
                    // keeps whatever it showed before.
                    priceText.text = string.Format("{0}", ball.CostCoin);
                }
                ballPart.SetActive(true);
                questinoMarkImage.gameObject.SetActive(false);
                break;
            case SpinRewardItemType.InkColor:
                icon = BottleShopItem.GetBottleSprite((InkColorType)itemValue.itemValue);
                text = "LINE";
                ballPart.SetActive(false);
                questinoMarkImage.gameObject.SetActive(false);
                break;
            case SpinRewardItemType.CoinPack50:
            case SpinRewardItemType.CoinPack150:
            case SpinRewardItemType.CoinPack250:
            case SpinRewardItemType.CoinPackSmall:
            case SpinRewardItemType.CoinPackMedium:
            case SpinRewardItemType.CoinPack300:
            case SpinRewardItemType.CoinPack500:
                icon = Resources.Load<Sprite>("Images/ic_coin");
                // The label comes from the reward's own value, so a CoinPack150 whose itemValue is
                // 150 shows "+150".
                text = $"+{itemValue.itemValue}";
                ballPart.SetActive(false);
                questinoMarkImage.gameObject.SetActive(false);
                break;
            case SpinRewardItemType.RemoveAds:
                icon = Resources.Load<Sprite>("Images/ic_small_no_ad");
                text = $"5min";
                ballPart.SetActive(false);
                questinoMarkImage.gameObject.SetActive(false);
                break;
            case SpinRewardItemType.Random:
                icon = null;
                text = null;
                ballPart.SetActive(false);
                questinoMarkImage.gameObject.SetActive(true);
                break;
            case SpinRewardItemType.Empty:
                icon = null;
                text = null;
                ballPart.SetActive(false);
                questinoMarkImage.gameObject.SetActive(false);
                // An empty slot also hides the highlight, pointers and price, and shows emptyBg as
                // its background.
                highlightImage.gameObject.SetActive(false);
                itemText.gameObject.SetActive(false);
                topPointer.gameObject.SetActive(false);
                bottomPointer.gameObject.SetActive(false);
                priceText.gameObject.SetActive(false);
                questinoMarkImage.gameObject.SetActive(false);
                itemBg.sprite = emptyBg;
                break;
            case SpinRewardItemType.Booster1:
            case SpinRewardItemType.Booster2:
                icon = null;
                text = null;
                itemImage.gameObject.SetActive(false);
                itemText.gameObject.SetActive(false);
                itemImage2.gameObject.SetActive(true);
                numImage.gameObject.SetActive(true);
                rareMaskImage.gameObject.SetActive(false);
                // Booster2 shows "X2" and twoRocketSprite, and Booster1 shows "X1" and
                // oneRocketSprite.
                boostNumText.text = $"X{(itemValue.itemType == SpinRewardItemType.Booster2 ? 2 : 1)}";
                itemImage3.gameObject.SetActive(false);
                itemImage2.sprite = itemValue.itemType == SpinRewardItemType.Booster2 ? twoRocketSprite : oneRocketSprite;
                itemImage2.SetNativeSize();
                break;
            case SpinRewardItemType.Stickman:
                icon = null;
                text = null;
                itemImage.gameObject.SetActive(false);
                itemText.gameObject.SetActive(false);
                itemImage2.gameObject.SetActive(true);
                numImage.gameObject.SetActive(false);
                rareMaskImage.gameObject.SetActive(true);
                itemImage3.gameObject.SetActive(false);
                if (rareStickman != null && rareStickman.Count > 0)
                {
                    StickUpgradeItem item = null;
                    // The argument passed to GetRareStickmanItem is the opposite of
                    // UserStrategy.IsLuckyRewardStickman().
                    if (UserStrategy.IsLuckyRewardStickman())
                    {
                        item = StickUpgradeManager.Instance.GetRareStickmanItem(false);
                    }
                    else
                    {
                        item = StickUpgradeManager.Instance.GetRareStickmanItem(true);
                    }
                    if (item != null)
                    {
                        // Ids start at 1, so item id 1 uses rareStickman[0]; an id above Count
                        // would go out of range.
                        itemImage2.sprite = rareStickman[item.id - 1];
                        itemImage2.SetNativeSize();
                    }
                }
                break;
            case SpinRewardItemType.DoubleCoins:
                icon = null;
                text = null;
                itemImage.gameObject.SetActive(false);
                itemImage3.gameObject.SetActive(true);
                itemImage2.gameObject.SetActive(false);
                itemText.gameObject.SetActive(false);
                break;
            default:
                break;
        }

        // Random, Empty, Booster, Stickman and DoubleCoins leave icon and text null, so itemImage
        // and itemText end up hidden for them here.
        if (null != icon)
        {
            itemImage.gameObject.SetActive(true);
            itemImage.sprite = icon;
        }
        else
            itemImage.gameObject.SetActive(false);

        if (string.IsNullOrEmpty(text))
            itemText.gameObject.SetActive(false);
        else
        {
            itemText.text = text;
            itemText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only Booster1, Booster2 and Stickman draw their icon in itemImage2, so only those return a
    /// sprite; every other type gives null.
    /// </summary>
    public Sprite GetIconSprite()
    {
        if (itemValue.itemType == SpinRewardItemType.Booster1 || itemValue.itemType == SpinRewardItemType.Booster2 || itemValue.itemType == SpinRewardItemType.Stickman)
        {
            return itemImage2.sprite;
        }

        return null;
    }

    public void SetHighlightShowing(bool isShowing)
    {
        highlightImage.gameObject.SetActive(isShowing);
        topPointer.gameObject.SetActive(isShowing);
        bottomPointer.gameObject.SetActive(isShowing);

        // Only the background sprite changes; the highlight and pointers are shown or hidden by
        // isShowing.
        if (isShowing)
            itemBg.sprite = selectedBg;
        else
            itemBg.sprite = defaultBg;
    }

    public void SetSelected()
    {
        float time = 0.4f;

        // The three child sequences are all inserted at time 0, so the pointer bobbing and the
        // background blink run in parallel in one 0.8 s cycle.
        selectedAnim = DOTween.Sequence();

        Sequence s1, s2, s3;
        s1 = DOTween.Sequence();
        float y1 = topPointer.transform.position.y;
        s1.Append(topPointer.transform.DOMoveY(y1 + 0.1f, time));
        s1.Append(topPointer.transform.DOMoveY(y1, time));

        s2 = DOTween.Sequence();
        float y2 = bottomPointer.transform.position.y;
        s2.Append(bottomPointer.transform.DOMoveY(y2 - 0.1f, time));
        s2.Append(bottomPointer.transform.DOMoveY(y2, time));

        s3 = DOTween.Sequence();
        // The background turns to selectedBg at 0.4 s and back to defaultBg at 0.8 s, so it
        // flashes once per loop.
        s3.AppendInterval(time);
        s3.AppendCallback(() =>
        {
            itemBg.sprite = selectedBg;
        });
        s3.AppendInterval(time);
        s3.AppendCallback(() =>
        {
            itemBg.sprite = defaultBg;
        });

        selectedAnim.Insert(0, s1);
        selectedAnim.Insert(0, s2);
        selectedAnim.Insert(0, s3);
        // An infinite loop that ignores Time.timeScale, so it keeps going until Reset kills it.
        selectedAnim.SetLoops(-1);
        selectedAnim.SetUpdate(true);
    }

    /// <summary>
    /// Unity also calls a method with this name in the editor when the component is reset; the null
    /// check means nothing happens if no animation is running, and calling it again is harmless.
    /// </summary>
    public void Reset()
    {
        if (selectedAnim != null)
        {
            selectedAnim.Kill();
            selectedAnim = null;
        }
    }


}
