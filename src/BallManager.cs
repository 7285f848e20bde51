/*
 * Lazy singleton that owns the player's ball skin. It restores the active skin from PlayerPrefs,
 * builds the shop catalogue with prices and ownership, records purchases and selections, loads
 * skin sprites and fire effect prefabs from Resources, and offers random skins. At startup it uses
 * a reward skin granted less than 24 hours ago, otherwise the normal chosen skin. SelectBall
 * updates CurrentBallType and BallSprite, saves the choice and notifies the game. SetupBallEffect
 * and getFailParticle read CurrentBallType, so they follow the last selection.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Utils;

public class BallManager  {
    /// <summary>
    /// Skin types are saved as int enum values, so reordering or inserting BallType members changes
    /// what earlier saved numbers decode to.
    /// </summary>
    public const string PREF_CURRENT_GIFT_BALL_TYPE = "current_ball_type";
    public const string PREF_CURRENT_USED_BALL_TYPE = "current_used_ball_type";
    /// <summary>
    /// This is only a prefix; IsPaidForBall and PaidForBall append the enum member name, giving
    /// keys such as paid_ball_type_Ball9.
    /// </summary>
    public const string PREF_PAID_BALL_TYPE = "paid_ball_type_";
    /// <summary>
    /// Unix seconds when a reward skin was last selected; the constructor uses it for the 24 hour
    /// window.
    /// </summary>
    public const string PREF_LAST_USE_BALL_TIME = "last_use_ball_time";

    private static BallManager instance;
    
    /// <summary>
    /// Pool for random offers, filled once by InitRandomList and not changed afterwards; the random
    /// methods only ever hand out copies.
    /// </summary>
    private List<BallType> randomTypeList = new List<BallType>(); 

    /// <summary>
    /// The instance is created on first access, so the saved-skin restore in the constructor runs
    /// then rather than at app start.
    /// </summary>
    public static BallManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BallManager();
            }
            return instance;
        }
    }

    public Sprite BallSprite
    {
        get;private set;
    }

    public BallType CurrentBallType
    {
        get; private set;
    }

	private BallManager() {
		
        // A missing timestamp reads as 0, so the elapsed time is huge and any stored reward skin
        // is ignored.
        int lastTime = PlayerPrefs.GetInt(PREF_LAST_USE_BALL_TIME, 0);
        BallType useType = (BallType)PlayerPrefs.GetInt(PREF_CURRENT_USED_BALL_TYPE, (int)BallType.Ball_Fire);

        BallType giftType = (BallType)PlayerPrefs.GetInt(PREF_CURRENT_GIFT_BALL_TYPE, (int)BallType.Ball_Fire);
        // Example: a reward is chosen at time T. A restart at T+10h uses the reward skin. A
        // restart at T+25h takes the else branch, keeps the saved normal skin and resets the
        // stored reward type to Ball_Fire. Ball itself never counts as a reward.
        if (giftType != BallType.Ball && TimeUtil.GetCurentUnixTimeStamp() - lastTime < 24 * 3600)
        {
            useType = giftType;
        }
        else
        {
            PlayerPrefs.SetInt(PREF_CURRENT_GIFT_BALL_TYPE, (int)BallType.Ball_Fire);
            PlayerPrefs.Save();
        }

        CurrentBallType = useType;
        // BallSprite is cached here and refreshed only by SelectBall.
        BallSprite = GetBallSprite(CurrentBallType);

        InitRandomList();
    }

    /// <summary>
    /// Starts from every BallType value and removes the listed ones. Whatever remains, including
    /// any member later added to the enum, becomes eligible for random offers.
    /// </summary>
    private void InitRandomList()
    {
        randomTypeList = Enum.GetValues(typeof(BallType)).Cast<BallType>().ToList();
        randomTypeList.Remove(BallType.Ball);
        randomTypeList.Remove(BallType.Ball1);
        randomTypeList.Remove(BallType.Ball2);
        randomTypeList.Remove(BallType.Ball5);
        randomTypeList.Remove(BallType.Ball6);
        randomTypeList.Remove(BallType.Ball7);
        randomTypeList.Remove(BallType.Ball8);
        randomTypeList.Remove(BallType.Ball9);
        randomTypeList.Remove(BallType.Ball12);
        randomTypeList.Remove(BallType.Ball13);
        randomTypeList.Remove(BallType.Ball21);
        randomTypeList.Remove(BallType.Ball22);
        randomTypeList.Remove(BallType.Ball_Fire);
        randomTypeList.Remove(BallType.Ball_Fire_Purple);
        randomTypeList.Remove(BallType.Ball_Fire_Purple);
    }

    /// <summary>
    /// Builds a fresh list on every call, in display order. Ownership is read from prefs each time,
    /// so the result reflects purchases made since the last call. The default Ball is always owned
    /// and free.
    /// </summary>
    public List<BallInfo> GetBallInfos()
    {
        List<BallInfo> list = new List<BallInfo>();
        list.Add(new BallInfo() { Type = BallType.Ball, IsPaid = true });//免费
        // With the superior bundle unlocked, both fire skins show as owned whatever their stored
        // purchase flags say.
        if (PlatformUtils.IsSuperiorBundleUnlocked())
        {
            list.Add(new BallInfo() { Type = BallType.Ball_Fire, IsPaid = true, CostCoin = 4000 });
            list.Add(new BallInfo() { Type = BallType.Ball_Fire_Purple, IsPaid = true, CostCoin = 4000 });
        }else
        {
            list.Add(new BallInfo() { Type = BallType.Ball_Fire, IsPaid = IsPaidForBall(BallType.Ball_Fire), CostCoin = 4000 });
            list.Add(new BallInfo() { Type = BallType.Ball_Fire_Purple, IsPaid = IsPaidForBall(BallType.Ball_Fire_Purple), CostCoin = 4000 });
        }
        list.Add(new BallInfo() { Type = BallType.Ball9, IsPaid = IsPaidForBall(BallType.Ball9), CostCoin = 500 });
        list.Add(new BallInfo() { Type = BallType.Ball1, IsPaid = IsPaidForBall(BallType.Ball1), CostCoin = 1000 });
        list.Add(new BallInfo() { Type = BallType.Ball2, IsPaid = IsPaidForBall(BallType.Ball2), CostCoin = 1000 });
        list.Add(new BallInfo() { Type = BallType.Ball5, IsPaid = IsPaidForBall(BallType.Ball5), CostCoin = 1000 });
        list.Add(new BallInfo() { Type = BallType.Ball6, IsPaid = IsPaidForBall(BallType.Ball6), CostCoin = 1000 });
        list.Add(new BallInfo() { Type = BallType.Ball7, IsPaid = IsPaidForBall(BallType.Ball7), CostCoin = 1000 });
        list.Add(new BallInfo() { Type = BallType.Ball8, IsPaid = IsPaidForBall(BallType.Ball8), CostCoin = 1000 });
        list.Add(new BallInfo() { Type = BallType.Ball3, IsPaid = IsPaidForBall(BallType.Ball3), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball4, IsPaid = IsPaidForBall(BallType.Ball4), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball10, IsPaid = IsPaidForBall(BallType.Ball10), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball11, IsPaid = IsPaidForBall(BallType.Ball11), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball12, IsPaid = IsPaidForBall(BallType.Ball12), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball13, IsPaid = IsPaidForBall(BallType.Ball13), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball14, IsPaid = IsPaidForBall(BallType.Ball14), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball15, IsPaid = IsPaidForBall(BallType.Ball15), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball16, IsPaid = IsPaidForBall(BallType.Ball16), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball17, IsPaid = IsPaidForBall(BallType.Ball17), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball18, IsPaid = IsPaidForBall(BallType.Ball18), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball19, IsPaid = IsPaidForBall(BallType.Ball19), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball20, IsPaid = IsPaidForBall(BallType.Ball20), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball21, IsPaid = IsPaidForBall(BallType.Ball21), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball22, IsPaid = IsPaidForBall(BallType.Ball22), CostCoin = 2000 });
        list.Add(new BallInfo() { Type = BallType.Ball23, IsPaid = IsPaidForBall(BallType.Ball23), CostCoin = 2000 });

        return list;
    }

    public bool IsPaidForBall(BallType ballType)
    {
        // Concatenating the enum gives its member name, so renaming a BallType member orphans its
        // saved purchase flag. Keys that were never written read as false.
        return CPlayerPrefs.GetBool(PREF_PAID_BALL_TYPE + ballType, false);
    }

    public void PaidForBall(BallType ballType)
    {
        // Writes the flag, logs the same key, then saves so the purchase persists across restarts.
        CPlayerPrefs.SetBool(PREF_PAID_BALL_TYPE + ballType, true);
        Evledex4Unity.Instance.plusLog(PREF_PAID_BALL_TYPE + ballType);
        CPlayerPrefs.Save();
    }

    public void SelectBall(BallType type, bool isReward = true)
    {
        // Reselecting the active skin does nothing: nothing is saved and no change notification
        // fires.
        if (CurrentBallType == type)
            return;

        CurrentBallType = type;
        BallSprite = GetBallSprite(type);

        // A reward choice is stored separately with a timestamp and leaves the normal choice
        // untouched. After 24 hours the constructor therefore falls back to the last skin picked
        // without a reward.
        if (isReward)
        {
            PlayerPrefs.SetInt(PREF_CURRENT_GIFT_BALL_TYPE, (int)type);
            PlayerPrefs.SetInt(PREF_LAST_USE_BALL_TIME, TimeUtil.GetCurentUnixTimeStamp());
        }
        else
        {
            PlayerPrefs.SetInt(PREF_CURRENT_USED_BALL_TYPE, (int)type);
        }

        PlayerPrefs.Save();
        PlatformUtils.RecordUseNewBall();
        // The notification comes last, so listeners read the already updated CurrentBallType and
        // BallSprite.
        Reg.OnBallSpriteChanged.Invoke();
    }

    /// <summary>
    /// Rebuilds the whole catalogue to find one entry; returns null when the type is not in it.
    /// </summary>
    public BallInfo GetBallInfo(BallType type)
    {
        List<BallInfo> list = GetBallInfos();
        return list.Find(x => { return x.Type == type; });
    }

    /// <summary>
    /// Maps each type to a sprite path under Resources, and unmatched values fall back to the plain
    /// ball. Resources.Load yields null if the asset is missing.
    /// </summary>
    public Sprite GetBallSprite(BallType type)
    {
        string path = "Images/Balls/Ball";
        switch (type)
        {
            case BallType.Ball: path = "Images/Balls/Ball"; break;
            case BallType.Ball1: path = "Images/Balls/ic_ball_1"; break;
            case BallType.Ball2: path = "Images/Balls/ic_ball_2"; break;
            case BallType.Ball3: path = "Images/Balls/ic_ball_3"; break;
            case BallType.Ball4: path = "Images/Balls/ic_ball_4"; break;
            case BallType.Ball5: path = "Images/Balls/ic_ball_5"; break;
            case BallType.Ball6: path = "Images/Balls/ic_ball_6"; break;
            case BallType.Ball7: path = "Images/Balls/ic_ball_7"; break;
            case BallType.Ball8: path = "Images/Balls/ic_ball_8"; break;
            case BallType.Ball9: path = "Images/Balls/ic_ball_9"; break;
            case BallType.Ball10: path = "Images/Balls/ic_ball_10"; break;
            case BallType.Ball11: path = "Images/Balls/ic_ball_11"; break;
            case BallType.Ball12: path = "Images/Balls/ic_ball_12"; break;
            case BallType.Ball13: path = "Images/Balls/ic_ball_13"; break;
            case BallType.Ball14: path = "Images/Balls/ic_ball_14"; break;
            case BallType.Ball15: path = "Images/Balls/ic_ball_15"; break;
            case BallType.Ball16: path = "Images/Balls/ic_ball_16"; break;
            case BallType.Ball17: path = "Images/Balls/ic_ball_17"; break;
            case BallType.Ball18: path = "Images/Balls/ic_ball_18"; break;
            case BallType.Ball19: path = "Images/Balls/ic_ball_19"; break;
            case BallType.Ball20: path = "Images/Balls/ic_ball_20"; break;
            case BallType.Ball21: path = "Images/Balls/ic_ball_21"; break;
            case BallType.Ball22: path = "Images/Balls/ic_ball_22"; break;
            case BallType.Ball23: path = "Images/Balls/ic_ball_23"; break;
            case BallType.Ball_Fire: path = "Images/Balls/BallEffect/fireball"; break;
            case BallType.Ball_Fire_Purple: path = "Images/Balls/BallEffect/fireball_purple"; break;
            default: path = "Images/Balls/Ball"; break;
        }

        return Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// Applies CurrentBallType to a ball object: its sprite, its effect child and its fail particle
    /// setup.
    /// </summary>
    public void SetupBallEffect(GameObject ball)
    {
        SpriteRenderer sprite = ball.GetComponent<SpriteRenderer>();
        if (sprite)
        {
            sprite.sprite = GetBallSprite(CurrentBallType);
        }

        // Old effect children are matched by name prefix. Instantiated prefabs keep their name
        // plus "(Clone)", so effects added here are found again on the next call. Destroy is
        // deferred to the end of the frame, so old and new effects coexist briefly.
        foreach (Transform child in ball.transform)
        {
            if (child != null && child.name.StartsWith("BallEffect_"))
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        // Only the two fire types have effect prefabs; other types get just the sprite.
        GetBallEffectPrefab(CurrentBallType, ball.transform);

        // Runs after the sprite and effect swap; it is skipped when the object has no Ball
        // component.
        Ball ballScript = ball.GetComponent<Ball>();
        if (ballScript != null)
        {
            ballScript.SetupFailParticle();
        }
    }

    /// <summary>
    /// Same steps as SetupBallEffect but for the given type; CurrentBallType and the saved prefs
    /// are left untouched.
    /// </summary>
    public void SetBallEffect(GameObject ball, BallType type)
    {
        SpriteRenderer sprite = ball.GetComponent<SpriteRenderer>();
        if (sprite)
        {
            sprite.sprite = GetBallSprite(type);
        }

        foreach (Transform child in ball.transform)
        {
            if (child != null && child.name.StartsWith("BallEffect_"))
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        GetBallEffectPrefab(type, ball.transform);

        Ball ballScript = ball.GetComponent<Ball>();
        if (ballScript != null)
        {
            ballScript.SetupFailParticle();
        }
    }

    /// <summary>
    /// Instantiates the effect as a child of the given transform and returns it, or returns null
    /// for types without an effect.
    /// </summary>
    public GameObject GetBallEffectPrefab(BallType ballType, Transform transform)
    {
        GameObject prefab = null;
        switch (ballType)
        {
            case BallType.Ball_Fire:
                prefab = Resources.Load<GameObject>("Prefabs/BallEffect/BallEffect_Fire");
                break;
            case BallType.Ball_Fire_Purple:
                prefab = Resources.Load<GameObject>("Prefabs/BallEffect/BallEffect_Fire_Purple");
                break;
        }
        if (prefab != null)
        {
            return GameObject.Instantiate(prefab, transform);
        }
        return null;
    }

    /// <summary>
    /// Only the fire skins have a fail particle, and other types return null. It returns the
    /// ParticleSystem on the loaded prefab asset; nothing is instantiated here.
    /// </summary>
    public ParticleSystem getFailParticle()
    {
        string path = string.Empty;
        switch (CurrentBallType)
        {
            case BallType.Ball_Fire:
                path = "Prefabs/BallEffect/BallFailParticle_Fire";
                break;
            case BallType.Ball_Fire_Purple:
                path = "Prefabs/BallEffect/BallFailParticle_Fire_Purple";
                break;
            default: return null;
        }

        return Resources.Load<GameObject>(path).GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Returns Ball_Fire regardless of state.
    /// </summary>
    public BallType GetRandomFreeBallType()
    {
        return BallType.Ball_Fire;
    }

    /// <summary>
    /// Copies the pool and drops the current skin so the offer differs from it. Example: with the
    /// pool {Ball3, Ball4} and Ball3 current, Ball4 is returned. If nothing remains, Ball is
    /// returned.
    /// </summary>
    public BallType GetRandomBallType()
    {
        if (randomTypeList != null && randomTypeList.Count > 0)
        {
            List<BallType> list = new List<BallType>(randomTypeList);

            if (list != null && list.Contains(CurrentBallType))
            {
                list.Remove(CurrentBallType);
            }

            int index = 0;
            if (list.Count> 0)
            {
                index = UnityEngine.Random.Range(0, list.Count);
                return list[index];
            }
        }
        return BallType.Ball;
    }

    /// <summary>
    /// Filters the same way as GetRandomBallType but returns the whole remaining copy, or null when
    /// nothing is left, so callers must check for null. Changing the returned list does not affect
    /// the pool.
    /// </summary>
    public List<BallType> GetRandomBallList()
    {
        if (randomTypeList != null && randomTypeList.Count > 0)
        {
            List<BallType> list = new List<BallType>(randomTypeList);

            if (list != null && list.Contains(CurrentBallType))
            {
                list.Remove(CurrentBallType);
            }

            if (list != null && list.Count > 0)
            {
                return list;
            }
        }
        return null;
    }
}
