/*
 * Shows the heart total in a Text with a short scale pulse, plus a bar showing progress from the
 * current stage's heart threshold toward the next one. It refreshes on start and whenever
 * OnHeartCountChanged fires.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class HeartCountSetter : MonoBehaviour
{
    /// <summary>
    /// Minimum fill width; the bar grows from here up to the width the fill had in the editor, read
    /// in Awake.
    /// </summary>
    public const float PROGRESS_START_AT = 20f;
    
    private Text text;

    [SerializeField] Sprite[] stagesImgsArray;
    [SerializeField] GameObject progressBar;
    [SerializeField] GameObject progressFill;
    [SerializeField] UnityEngine.UI.Image stagesImg;
    RectTransform progressFillRectTransform;
    float maxSize;

    void Awake()
    {
        text = GetComponent<Text>();
        progressFillRectTransform = progressFill.GetComponent<RectTransform>();
        maxSize = progressFillRectTransform.sizeDelta.x;
    }

    void Start()
    {
        UpdateHeartCount();
        Reg.OnHeartCountChanged.AddListener(UpdateHeartCount);
    }

    void OnDestroy() { Reg.OnHeartCountChanged.RemoveListener(UpdateHeartCount); }

    void UpdateHeartCount()
    {
        // Above one billion the count is shown in millions, so 2,500,000,000 becomes 2,500M; above
        // one million it is shown in thousands, so 2,500,000 becomes 2,500K.
        if (GameRecord.HeartCount > 1000000000)
        {
            text.text =
                    $"{GameRecord.HeartCount / 1000000f:#,##0.#}M";
        }
        else if (GameRecord.HeartCount > 1000000)
        {
            text.text = $"{GameRecord.HeartCount / 1000f:#,##0.#}K";
        }
        else
        {
            text.text = $"{GameRecord.HeartCount:n0}";
        }

        gameObject.transform
                .DOScale(1.2f, 0.15f)
                .OnComplete(
                        () => gameObject.transform.DOScale(1f, 0.15f));

        UpdateProgress();
        
    }

    private void UpdateProgress()
    {
        int stage = StickUpgradeManager.Instance.GetStageLevel();
        if (stage >= StickUpgradeManager.Instance.GetStageLevels().Length)
        {
            progressBar.SetActive(false);
        }
        // Stage 1 uses the first sprite, and the index is clamped into the sprite array.
        int curStageCfgIndex = stage - 1;
        if (curStageCfgIndex < 0)
        {
            curStageCfgIndex = 0;
        }
        else if (curStageCfgIndex > stagesImgsArray.Length - 1)
        {
            curStageCfgIndex = stagesImgsArray.Length - 1;
        }

        stagesImg.sprite = stagesImgsArray[curStageCfgIndex];

        long minHeart = StickUpgradeManager.Instance.GetStageUpgradeHearts(stage);
        long maxHeart = StickUpgradeManager.Instance.GetStageUpgradeHearts(stage + 1);
        long totalHeart = maxHeart - minHeart;

        float heartsIntoStage = GameRecord.HeartCount - minHeart;

        Vector2 fillSize = progressFillRectTransform.sizeDelta;
        
        // Dividing by the larger of the two caps the ratio at 1 once hearts pass the next
        // threshold. Example: thresholds of 100 and 300, 200 hearts and a maxSize of 220 give 20 +
        // 100 / 200 * 200 = 120.
        fillSize.x =PROGRESS_START_AT + heartsIntoStage / System.Math.Max(totalHeart, heartsIntoStage) * (maxSize - PROGRESS_START_AT);
        
        progressFillRectTransform.sizeDelta = fillSize;
    }
}
