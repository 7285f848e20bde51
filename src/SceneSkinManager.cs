/*
 * Tracks which scene skin is active and exposes the obstacle colours and background sprites that
 * belong to it. Awake restores the skin from PlayerPrefs, where a rewarded gift skin takes
 * priority over the bought or chosen one for one day after it was granted. SelectSkin swaps every
 * derived value together, saves the choice, and then fires OnSkinColorChanged and OnSkinBgChanged
 * so listeners can reread the properties. The static Instance is assigned in Awake, so other
 * scripts that read it earlier in the same frame may find it unset. Paid ownership is stored
 * separately for each skin through CPlayerPrefs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using Utils;

public class SceneSkinManager : MonoBehaviour
{
    /// <summary>
    /// Pool of every theme sprite; sprites are looked up by their asset name, so a name must match
    /// one of the strings used in GetBgSprite or GetColorBgSprite.
    /// </summary>
    [SerializeField]
    private Sprite[] themeSprites;

    public static SceneSkinManager Instance { get; private set; }
    public SceneSkinType CurrentSkinType { get; private set; }
    public Color StaticObstacleColor { get; private set; }
    public Color DynamicObstacleColor { get; private set; }
    public Sprite CurrentBgSprite { get; private set; }
    public Sprite CurrentColorBgSprite { get; private set; }

    public Action OnSkinColorChanged;
    public Action OnSkinBgChanged;

    public const string PREF_CURRENT_SKIN_TYPE = "current_skin_type";
    public const string PREF_PAID_SKIN_TYPE = "paid_skin_type";

    public const string PREF_LAST_USE_SKIN_TIME = "last_use_skin_time";
    public const string PREF_CURRENT_GIFT_SKIN_TYPE = "current_gift_skin_type";

    /// <summary>
    /// Every SceneSkinType value except Default, filled in Awake.
    /// </summary>
    List<SceneSkinType> randomTypeList = new List<SceneSkinType>();

    void Awake()
    {
        Instance = this;
        // The gift skin wins only if one was granted and fewer than 24*60*60 = 86400 TimeUtil
        // timestamp units have passed; for example, a grant at T and a launch at T+90000 falls
        // back to the stored permanent skin.
        var lastGiftTime = PlayerPrefs.GetInt(PREF_LAST_USE_SKIN_TIME, 0);
        var skinType = (SceneSkinType)PlayerPrefs.GetInt(PREF_CURRENT_SKIN_TYPE, (int)SceneSkinType.Default);
        var giftSkin = (SceneSkinType)PlayerPrefs.GetInt(PREF_CURRENT_GIFT_SKIN_TYPE, (int)SceneSkinType.Default);
        if (giftSkin != SceneSkinType.Default && TimeUtil.GetCurentUnixTimeStamp() - lastGiftTime < 1 * 24 * 60 * 60)
        {
            skinType = giftSkin;
        }
        else
        {
            // An expired gift is cleared to 0 so later launches skip the time check.
            PlayerPrefs.SetInt(PREF_CURRENT_GIFT_SKIN_TYPE, 0);
            PlayerPrefs.Save();
        }

        CurrentSkinType = skinType;

        StaticObstacleColor = GetStaticObstacleColor(skinType);
        DynamicObstacleColor = GetDynamicObstacleColor(skinType);
        CurrentBgSprite = GetBgSprite(skinType);
        CurrentColorBgSprite = GetColorBgSprite(skinType);

        // Enum.GetValues includes Default, so it has to be removed from the list.
        randomTypeList = Enum.GetValues(typeof(SceneSkinType)).Cast<SceneSkinType>().ToList();
        randomTypeList.Remove(SceneSkinType.Default);
    }

    public void ChangeSkinColor()
    {
        if (OnSkinColorChanged != null)
        {
            OnSkinColorChanged();
        }
    }

    public void ChangeSkinBg()
    {
        if (OnSkinBgChanged != null)
        {
            OnSkinBgChanged();
        }
    }


    /// <summary>
    /// Any colour type other than the two obstacle kinds gives Color.clear, which is fully
    /// transparent.
    /// </summary>
    public Color GetColorByType(SceneSkinColorType colorType)
    {
        switch (colorType)
        {
            case SceneSkinColorType.StaticObstacle:
                return StaticObstacleColor;
            case SceneSkinColorType.DynamicObstacle:
                return DynamicObstacleColor;
            default:
                return Color.clear;
        }
    }

    public void SelectSkin(SceneSkinType skinType, bool isReward)
    {
        // Picking the skin that is already active does nothing: nothing is saved and no events
        // fire.
        if (CurrentSkinType == skinType) return;

        CurrentSkinType = skinType;
        StaticObstacleColor = GetStaticObstacleColor(skinType);
        DynamicObstacleColor = GetDynamicObstacleColor(skinType);
        CurrentBgSprite = GetBgSprite(skinType);
        CurrentColorBgSprite = GetColorBgSprite(skinType);
        // A reward writes only the gift keys and leaves PREF_CURRENT_SKIN_TYPE alone, so once the
        // one-day window ends Awake returns to the permanent skin.
        if (isReward)
        {
            PlayerPrefs.SetInt(PREF_CURRENT_GIFT_SKIN_TYPE, (int)skinType);
            PlayerPrefs.SetInt(PREF_LAST_USE_SKIN_TIME, TimeUtil.GetCurentUnixTimeStamp());
        }
        else
        {
            PlayerPrefs.SetInt(PREF_CURRENT_SKIN_TYPE, (int)skinType);
        }
        PlayerPrefs.Save();
        // Events fire only after all four properties have been updated and saved, so handlers read
        // the new values.
        ChangeSkinColor();
        ChangeSkinBg();
    }

    Color GetStaticObstacleColor(SceneSkinType sceneSkinType)
    {
        switch (sceneSkinType)
        {
            case SceneSkinType.Default:
                // The three-argument Color constructor sets alpha to 1, the same as the explicit
                // 1f in the other cases.
                return new Color(137f / 255, 196f / 255, 187f / 255);
            case SceneSkinType.Sky:
                return new Color(140f / 255, 207f / 255, 230f / 255, 1f);
            case SceneSkinType.Candy:
                return new Color(230f / 255, 136f / 255, 149f / 255, 1f);
            default:
                return new Color(137f / 255, 196f / 255, 187f / 255);
        }
    }
    /// <summary>
    /// Every skin type currently gets the same dynamic obstacle colour.
    /// </summary>
    Color GetDynamicObstacleColor(SceneSkinType sceneSkinType)
    {
        return new Color(246f / 255, 179f / 255, 127f / 255);
    }

    Sprite GetBgSprite(SceneSkinType sceneSkinType)
    {
        string imgPath = "ic_bg";
        switch (sceneSkinType)
        {
            case SceneSkinType.Default:
                imgPath = "ic_bg";
                break;
            case SceneSkinType.Sky:
                imgPath = "ic_theme_sky_bg";
                break;
            case SceneSkinType.Candy:
                imgPath = "ic_theme_candy_bg";
                break;
            default:
                imgPath = "ic_bg";
                break;
        }

        // The lambda captures imgPath, so the lookup uses the name picked by the switch.
        return CollectionHelper.Find(themeSprites, (x) => x.name == imgPath);
    }

    Sprite GetColorBgSprite(SceneSkinType sceneSkinType)
    {
        // Default and any type not listed fall back to the plain "ic_bg" sprite.
        string imgPath = "ic_bg";
        switch (sceneSkinType)
        {
            case SceneSkinType.Sky:
                imgPath = "ic_sky_color_square";
                break;
            case SceneSkinType.Candy:
                imgPath = "ic_candy_color_square";
                break;
        }

        return CollectionHelper.Find(themeSprites, (x) => x.name == imgPath);
    }

    /// <summary>
    /// The key is the prefix followed by the enum name, for example "paid_skin_type" + Sky gives
    /// "paid_skin_typeSky".
    /// </summary>
    public bool IsPaidForSkin(SceneSkinType skinType)
    {
        return CPlayerPrefs.GetBool(PREF_PAID_SKIN_TYPE + skinType, false);
    }

    public void PaidForSkin(SceneSkinType skinType)
    {
        CPlayerPrefs.SetBool(PREF_PAID_SKIN_TYPE + skinType, true);
        CPlayerPrefs.Save();
    }
}
