using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cell of the chapter list: the chapter's name, its stars out of three a level, and a lock
/// mark. Its Button hands the chapter to the list's click listener; tapping a locked chapter whose
/// previous chapter still lacks the stars it asks for also opens UnlockChapterDialog with the coin
/// offer. The object is named after the chapter it shows (ChapterElement + id), one name a cell.
/// </summary>
public class ChapterElement : MonoBehaviour
{
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text starText;
    [SerializeField]
    private GameObject lockIcon;

    private ChapterInfo chapterInfo;
    private Action<ChapterInfo> clickListener;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClicked);
    }

    public void SetChapterListInfo(ChapterInfo info)
    {
        chapterInfo = info;
        name = "ChapterElement" + info.id;
        nameText.text = info.Name;
        starText.text = info.GetStarInfoText();
        lockIcon.SetActive(info.IsLocked);
    }

    // The list registers again each time it rebinds the cell, so the listener is replaced, not added.
    public void RegisterClickListener(Action<ChapterInfo> listener)
    {
        clickListener = listener;
    }

    private void OnClicked()
    {
        if (chapterInfo == null)
        {
            return;
        }
        bool isLocked = chapterInfo.IsLocked;
        if (clickListener != null)
        {
            clickListener(chapterInfo);
        }
        if (isLocked)
        {
            ChapterInfo previous = GameRecord.GetChapterByLevel(chapterInfo.startLevel - 1);
            int missingStars = previous.UnlockNextChapterStarNum - previous.Star;
            if (missingStars > 0)
            {
                DialogUtil.ShowDialogWithContext("UnlockChapterDialog", new UnlockChapterDialogContext(previous, missingStars, true));
            }
        }
    }
}
