/*
 * Lazy singleton that owns the player's ink colour, in the shape of BallManager: it restores the
 * colour from PlayerPrefs (a gift colour picked less than 24 hours ago wins over the chosen one),
 * builds the bottle catalogue with prices and ownership, records purchases and selections, and
 * offers random colours for gifts. Selecting a colour updates CurrentColorType and LineColor,
 * saves the choice and raises Reg.OnBottleColorChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

public class InkColorManager
{
    public const string PREF_CURRENT_GIFT_COLOR_TYPE = "current_color_type";
    public const string PREF_CURRENT_USED_COLOR_TYPE = "current_used_color_type";
    /// <summary>
    /// Prefix; the enum member name is appended, e.g. paid_color_type_Red.
    /// </summary>
    public const string PREF_PAID_COLOR_TYPE = "paid_color_type_";
    public const string PREF_LAST_USE_COLOR_TIME = "last_use_color_time";

    /// <summary>
    /// Coins for each colour but the free Black.
    /// </summary>
    private const int COLOR_COST_COIN = 1000;

    private static InkColorManager instance;

    public static InkColorManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new InkColorManager();
            }
            return instance;
        }
    }

    public InkColorType CurrentColorType { get; private set; }

    /// <summary>
    /// Colour of the lines drawn with the current ink.
    /// </summary>
    public Color LineColor { get; private set; }

    private InkColorManager()
    {
        int lastTime = PlayerPrefs.GetInt(PREF_LAST_USE_COLOR_TIME, 0);
        InkColorType useType = (InkColorType)PlayerPrefs.GetInt(PREF_CURRENT_USED_COLOR_TYPE, (int)InkColorType.Black);
        InkColorType giftType = (InkColorType)PlayerPrefs.GetInt(PREF_CURRENT_GIFT_COLOR_TYPE, (int)InkColorType.Black);
        if (giftType != InkColorType.Black && TimeUtil.GetCurentUnixTimeStamp() - lastTime < 24 * 3600)
        {
            useType = giftType;
        }
        else
        {
            PlayerPrefs.SetInt(PREF_CURRENT_GIFT_COLOR_TYPE, (int)InkColorType.Black);
            PlayerPrefs.Save();
        }

        CurrentColorType = useType;
        LineColor = GetLineColor(useType);
        Debug.Log("+++ InkColorManager current color " + CurrentColorType);
    }

    /// <summary>
    /// A fresh list in display order on every call; Black is always owned and free.
    /// </summary>
    public List<InkBottleInfo> GetBottleInfos()
    {
        List<InkBottleInfo> list = new List<InkBottleInfo>();
        foreach (InkColorType type in Enum.GetValues(typeof(InkColorType)))
        {
            bool isFree = type == InkColorType.Black;
            list.Add(new InkBottleInfo() { ColorType = type, IsPaid = isFree || IsPaidForColor(type), CostCoin = isFree ? 0 : COLOR_COST_COIN });
        }
        return list;
    }

    public bool IsPaidForColor(InkColorType colorType)
    {
        return CPlayerPrefs.GetBool(PREF_PAID_COLOR_TYPE + colorType, false);
    }

    public void PaidForColor(InkColorType colorType)
    {
        CPlayerPrefs.SetBool(PREF_PAID_COLOR_TYPE + colorType, true);
        CPlayerPrefs.Save();
        Debug.Log("+++ InkColorManager paid " + PREF_PAID_COLOR_TYPE + colorType);
    }

    public void SelectColor(InkColorType type)
    {
        SelectColor(type, false);
    }

    /// <summary>
    /// A gift colour is kept apart with a time stamp and used for 24 hours.
    /// </summary>
    public void SelectGiftColor(InkColorType type)
    {
        SelectColor(type, true);
    }

    private void SelectColor(InkColorType type, bool isReward)
    {
        if (CurrentColorType == type)
            return;

        CurrentColorType = type;
        LineColor = GetLineColor(type);
        if (isReward)
        {
            PlayerPrefs.SetInt(PREF_CURRENT_GIFT_COLOR_TYPE, (int)type);
            PlayerPrefs.SetInt(PREF_LAST_USE_COLOR_TIME, TimeUtil.GetCurentUnixTimeStamp());
        }
        else
        {
            PlayerPrefs.SetInt(PREF_CURRENT_USED_COLOR_TYPE, (int)type);
        }
        PlayerPrefs.Save();
        Debug.Log("+++ InkColorManager select " + type + (isReward ? " (gift)" : ""));
        Reg.OnBottleColorChanged.Invoke();
    }

    /// <summary>
    /// A random colour other than the current one, preferring those not bought yet.
    /// </summary>
    public InkColorType GetRandomInkColorType()
    {
        List<InkColorType> list = Enum.GetValues(typeof(InkColorType)).Cast<InkColorType>()
            .Where(x => x != InkColorType.Black && x != CurrentColorType).ToList();
        List<InkColorType> unpaid = list.FindAll(x => !IsPaidForColor(x));
        if (unpaid.Count > 0)
            list = unpaid;
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    private static Color GetLineColor(InkColorType type)
    {
        switch (type)
        {
            case InkColorType.Red: return new Color(232f / 255, 76f / 255, 61f / 255);
            case InkColorType.Blue: return new Color(52f / 255, 152f / 255, 219f / 255);
            case InkColorType.Orange: return new Color(243f / 255, 156f / 255, 18f / 255);
            case InkColorType.Green: return new Color(46f / 255, 204f / 255, 113f / 255);
            case InkColorType.Purple: return new Color(155f / 255, 89f / 255, 182f / 255);
            default: return new Color(40f / 255, 40f / 255, 40f / 255);
        }
    }
}
