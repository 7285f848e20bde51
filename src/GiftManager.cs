/*
 * Lazy singleton that decides the rewards around the win page: whether the win page offers its
 * reward video button (and so whether the "Double" rewarded ad is loaded), which gift that button
 * carries, and the prizes of the two scratch cards. Gifts that hand out a ball, ink colour or
 * skin are only offered while something of that kind is still not owned. The first passes of a
 * few levels get fixed gifts that match the guides of the win page, spin and scratch
 * dialogs (free spin at 5, lucky spin prizes at 12/22/32, fire ball at 14, free scratch card with
 * the first rare stickman at 17).
 */
using System.Collections.Generic;
using UnityEngine;

public class GiftManager
{
    private static GiftManager instance;

    public static GiftManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GiftManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// The win page's video button is hidden on the tutorial levels only (the remote switch that
    /// could hide it is absent, so its default, shown, applies).
    /// </summary>
    public bool IsShowWinpageVideoButton()
    {
        return !GameRecord.IsTutorialLevel(GameRecord.CurrentLevel);
    }

    /// <summary>
    /// The "Double" rewarded ad backs the win page's video button, so it is loaded when that
    /// button is shown.
    /// </summary>
    public bool IsLoadDoubleAd()
    {
        return IsShowWinpageVideoButton();
    }

    /// <summary>
    /// A spin or scratch card may land on a ball while some ball is still not owned.
    /// </summary>
    public bool EnableSpinToBall()
    {
        return HasBallToGive();
    }

    public GiftType GetWinpageGiftType()
    {
        int level = GameRecord.GetDisplayLevel(GameRecord.CurrentLevel);
        GiftType giftType;
        if (UserStrategy.IsRewardBtnFree(level))
        {
            giftType = GiftType.SpinReward_Box;
        }
        else if (UserStrategy.IsLuckyRewardBoost() || UserStrategy.IsLuckyRewardDoubleCoins() || UserStrategy.IsLuckyRewardStickman())
        {
            giftType = GiftType.SpinReward;
        }
        else if (IsFirstPass(14))
        {
            // WinPageDialog gives BallManager.GetRandomFreeBallType (the fire ball) at this level.
            giftType = GiftType.EffectBall;
        }
        else if (IsFirstPass(17))
        {
            giftType = GiftType.ScratchCard;
        }
        else
        {
            List<GiftType> list = new List<GiftType>() { GiftType.Coin_240, GiftType.SpinReward, GiftType.SpinReward_Box, GiftType.ScratchCard };
            if (HasBallToGive())
                list.Add(GiftType.Ball);
            if (HasColorToGive())
                list.Add(GiftType.InkColor);
            if (HasSkinToGive())
                list.Add(GiftType.Skin);
            giftType = list[Random.Range(0, list.Count)];
        }
        Debug.Log("+++ GiftManager GetWinpageGiftType level " + level + ": " + giftType);
        return giftType;
    }

    /// <summary>
    /// Two prizes: [0] for the free lucky card, [1] for the dream card (a video unless free).
    /// On the first pass of level 17 the lucky card holds the first rare stickman.
    /// </summary>
    public GiftType[] GetScratcherGiftTypeList()
    {
        List<GiftType> lucky = new List<GiftType>() { GiftType.Coin_50_200, GiftType.Coin_200_300, GiftType.NoReward };
        List<GiftType> dream = new List<GiftType>() { GiftType.Coin_300_500, GiftType.Coin_400_600, GiftType.Coin_800_1200 };
        if (HasBallToGive())
        {
            lucky.Add(GiftType.Ball_RandomCoin);
            dream.Add(GiftType.Ball);
        }
        if (HasColorToGive())
        {
            lucky.Add(GiftType.Ink_RandomCoin);
            dream.Add(GiftType.InkColor);
        }
        if (UserStrategy.IsShowStickmanStage() && !UserStrategy.IsDisableRewardBoost())
        {
            lucky.Add(GiftType.Boost1);
            dream.Add(GiftType.Boost2);
        }
        GiftType[] result = new GiftType[2];
        // The stage's first rare stickman (StickUpgradeManager hands it out at level 17).
        bool isStickmanGift = UserStrategy.IsShowStickmanStage() && IsFirstPass(17);
        result[0] = isStickmanGift ? GiftType.Stickman : lucky[Random.Range(0, lucky.Count)];
        result[1] = dream[Random.Range(0, dream.Count)];
        Debug.Log("+++ GiftManager GetScatcherGiftTypeList " + result[0] + ", " + result[1]);
        return result;
    }

    /// <summary>
    /// The current level is the given display level and it had not been passed before.
    /// </summary>
    private bool IsFirstPass(int displayLevel)
    {
        return GameRecord.GetDisplayLevel(GameRecord.CurrentLevel) == displayLevel
            && GameRecord.GetDisplayLevel(GameRecord.MaxPassedLevel) <= displayLevel;
    }

    private bool HasBallToGive()
    {
        return BallManager.Instance.GetBallInfos().Exists(x => !x.IsPaid);
    }

    private bool HasColorToGive()
    {
        return InkColorManager.Instance.GetBottleInfos().Exists(x => !x.IsPaid);
    }

    private bool HasSkinToGive()
    {
        SceneSkinManager skinManager = SceneSkinManager.Instance;
        return skinManager != null
            && (!skinManager.IsPaidForSkin(SceneSkinType.Sky) || !skinManager.IsPaidForSkin(SceneSkinType.Candy));
    }
}
