using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cell of the level list: the level's number, the stars won on it and a lock mark. It decides
/// the record's lock: a level opens once the level before it is passed (GameRecord.MaxAvailableLevel),
/// and the first level of an open chapter opens with the chapter (unlocked by stars, coins or a
/// video). Its Button hands the record to the list's click listener. The object is named after the
/// level it shows (LevelElement + level), one name a cell.
/// </summary>
public class LevelElement : MonoBehaviour
{
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Image[] starImages;
    [SerializeField]
    private GameObject lockIcon;

    private LevelCellInfo cellInfo;
    private Action<LevelCellInfo> clickListener;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClicked);
    }

    public void SetLevelListInfo(LevelCellInfo info)
    {
        cellInfo = info;
        name = "LevelElement" + info.Level;
        ChapterInfo chapter = GameRecord.GetChapterByLevel(info.Level);
        info.IsLocked = info.Level > GameRecord.MaxAvailableLevel
                        && (chapter == null || chapter.startLevel != info.Level || chapter.IsLocked);
        levelText.text = (GameRecord.IsTutorialLevel(info.Level) ? info.Level : GameRecord.GetDisplayLevel(info.Level)).ToString();
        int stars = GameRecord.StarInfo.GetLevelStar(info.Level);
        for (int i = 0; i < starImages.Length; i++)
        {
            starImages[i].gameObject.SetActive(i < stars);
        }
        lockIcon.SetActive(info.IsLocked);
    }

    // The list registers again each time it rebinds the cell, so the listener is replaced, not added.
    public void RegisterClickListener(Action<LevelCellInfo> listener)
    {
        clickListener = listener;
    }

    private void OnClicked()
    {
        if (cellInfo != null && clickListener != null)
        {
            clickListener(cellInfo);
        }
    }
}
