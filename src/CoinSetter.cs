/*
 * Shows the coin total from GameRecord.CoinsVolume in a Text, counting up over 0.5 s when it rises
 * and jumping straight to it otherwise. Every instance puts its coin icon, or its own text
 * transform when there is no CoinImage child, into a static list shared by all instances, and
 * takes it out again on destroy. Clicking opens the shop and may log the page name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CoinSetter : MonoBehaviour
{
    private const float AnimationDuration = 0.5f;

    private Text text;
    private Transform coinTransform;
    public static List<Transform> CoinTransforms
    {
        get
        {
            return coinTransforms;
        }
    }
    public static bool isPositionRight = false;
    private float countDownTime;
    private float lastTime;
    private string pageName;
    private static List<Transform> coinTransforms = new List<Transform>();
    void Awake()
    {
        text = GetComponent<Text>();
        coinTransform = transform.Find("CoinImage");
        if (coinTransform != null)
        {
            CoinTransforms.Add(coinTransform);
        }
        else
        {
            CoinTransforms.Add(text.transform);
        }
    }

    void Start()
    {
        UpdateCoinCount();
        Reg.OnCoinCountChanged.AddListener(UpdateCoinCount);
    }

    void OnDestroy()
    {
        Reg.OnCoinCountChanged.RemoveListener(UpdateCoinCount);
        if (coinTransform != null)
        {
            if (CoinTransforms.Contains(coinTransform))
            {
                CoinTransforms.Remove(coinTransform);
            }
        }
        if(text != null)
        {
            if (CoinTransforms.Contains(text.transform))
            {
                CoinTransforms.Remove(text.transform);
            }
        }
    }

    /// <summary>
    /// Eases the shown number toward the target by spreading the remaining gap over the remaining
    /// time. Example: showing 100 with a target of 600 and 0.5 s left, a 0.1 s frame adds 0.1 / 0.5
    /// * 500 = 100 to reach 200 with 0.4 s left; the next 0.1 s frame adds 0.1 / 0.4 * 400 = 100
    /// again. When the time runs out, the target is set exactly.
    /// </summary>
    void Update()
    {
        if (countDownTime > 0)
        {
            float t = Time.realtimeSinceStartup - lastTime;
            float current = GetCurrentDisplayCount();
            int diff = (int) (t / countDownTime * (GameRecord.CoinsVolume - current));
            countDownTime -= t;
            int next = (int) (current + diff);
            if (countDownTime <= 0)
            {
                next = (int) GameRecord.CoinsVolume;
            }
            text.text = next <= 0 ? string.Empty : next.ToString();
        }
        // lastTime is refreshed every frame, even when idle, so the first animated frame measures
        // a single frame rather than the time since the last animation.
        lastTime = Time.realtimeSinceStartup;
    }

    public void UpdateCoinCount()
    {
        float current = GetCurrentDisplayCount();
        int target = (int) GameRecord.CoinsVolume;
        // Decreases and unchanged values are shown at once, and a value of 0 or below shows as
        // empty text.
        if (current >= target)
        {
            text.text = target <= 0 ? string.Empty : target.ToString();
        }
        else
        {
            countDownTime = AnimationDuration;
        }
    }

    public void SetPageName(string name) { pageName = name; }

    public void OnCoinClicked()
    {
        ShopDialog.ShowDialog(isPositionRight);
        if (pageName != null)
            UserBehaviorUtil.TrackUserBehavior(pageName, "coin_shop",
                                               IsAddLevelInfo());
    }

    private bool IsAddLevelInfo()
    {
        return pageName != null &&
               (pageName.Equals("game") || pageName.Equals("win") ||
                pageName.Equals("cl") || pageName.Equals("continue") ||
                pageName.Equals("cl_continue"));
    }

    /// <summary>
    /// Empty text reads as 0, matching how zero is displayed.
    /// </summary>
    private float GetCurrentDisplayCount()
    {
        if (string.IsNullOrEmpty(text.text))
        {
            return 0;
        }
        return float.Parse(text.text);
    }
}
