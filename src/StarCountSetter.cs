/*
 * Shows the current chapter's star count from GameRecord, refreshing at start and on every
 * OnStarCountChanged event; it does not read BalanceManager.StarCount.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class StarCountSetter : MonoBehaviour
{
    private Text text;

    void Awake() { text = GetComponent<Text>(); }

    void Start()
    {
        UpdateStarCount();
        Reg.OnStarCountChanged.AddListener(UpdateStarCount);
    }

    void OnDestroy() { Reg.OnStarCountChanged.RemoveListener(UpdateStarCount); }

    public void UpdateStarCount()
    {
        text.text = GameRecord.CurrentChapter.Star.ToString();
    }
}
