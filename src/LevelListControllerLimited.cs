/*
 * Shows the available levels in a recycled scrolling grid of small level elements, either as
 * challenges or under a chapter's title, with a coming-soon button pinned below the list. Start
 * loads the level records, builds one container per record and scrolls to the target level, then
 * fills the visible rows after a short timer. Scroll events then go through OnValueChanged, which
 * recomputes the visible rows before rebinding elements. The bound cell range is kept in fields
 * between calls, and UpdateDataOnTimeEnd clears the grid and runs Start again to rebuild
 * everything.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class LevelListControllerLimited : BasePageController
{
    public Text titleText;
    public Transform scrollContent;
    public LevelElementContainerSmall containerPrefab;
    public LevelElementSmall levelElementPrefab;
    public ScrollRect scrollRect;
    public GridLayoutGroup gridLayoutGroup;
    public Button comingSoonButton;
    public Text comingSoonText;
    public Text timeLeft;

    /// <summary>
    /// Holds the coming-soon button's RectTransform, which UpdateNextChapterButton moves as the
    /// list scrolls.
    /// </summary>
    private RectTransform nextChapterButtonRectTransform;
    private float lastOffset;

    /// <summary>
    /// Filled from getAvailableLevelsInfos in both modes; grid cell i shows levelInfos[i].
    /// </summary>
    private List<LevelCellInfo> levelInfos;
    private List<LevelElementContainerSmall> cellContainers;
    /// <summary>
    /// Elements freed from cells that scrolled out of range, reused from the end of the list.
    /// </summary>
    private List<LevelElementSmall> cellReusePool;
    /// <summary>
    /// Bound cell range, min inclusive and max exclusive; starts at 0 and is set back to 0 by
    /// UpdateDataOnTimeEnd, so the next binding treats every visible cell as new.
    /// </summary>
    private int minCellIndex;
    private int maxCellIndex;
    private int minRowIndex;
    private int maxRowIndex;

    bool isTutorial;
    private int startLevel = 1;
    private int levelCnt = 10;
    private ChapterInfo chapterInfo;

    void OnDestroy()
    {
        scrollRect.onValueChanged.RemoveAllListeners();
    }

    void Start()
    {
        // Both modes list every available level; chapter mode takes only the title, startLevel and
        // levelCnt from the chapter found for the target level.
        levelInfos = GameRecord.getAvailableLevelsInfos();
        if (SceneNavigator.mIsChallenge)
        {
            titleText.text = LocalizedText.Text("challenges");
            titleText.gameObject.SetActive(true);
            levelCnt = levelInfos.Count;
            startLevel = 1;

        }
        else
        {
            chapterInfo = GameRecord.GetChapterByLevel(SceneNavigator.mTargetLevel);
            isTutorial = chapterInfo.IsTutorial;
            levelCnt = chapterInfo.LevelCount;
            startLevel = chapterInfo.startLevel;
            titleText.text = chapterInfo.Name;
        }
        cellContainers = new List<LevelElementContainerSmall>();
        cellReusePool = new List<LevelElementSmall>();
        // The coming-soon button fills the role of the next-chapter button in the scroll-position
        // code.
        nextChapterButtonRectTransform = comingSoonButton.GetComponent<RectTransform>();
        // Create Containers to hold level Records.
        int levelRecordCount = levelInfos.Count;
        // One container per record, instantiated in record order so grid position i matches
        // levelInfos[i].
        for (int i = 0; i < levelRecordCount; i++)
        {
            LevelElementContainerSmall cell = Instantiate(containerPrefab, scrollContent);
            cell.transform.SetParent(scrollContent);
            cellContainers.Add(cell);
        }

        // The coming-soon button is shown in both modes.
        comingSoonButton.gameObject.SetActive(true);
        if (chapterInfo != null)
        {
            // The top padding is fixed before the first row-range calculation subtracts it from
            // the scroll offset.
            if (isTutorial)
            {
                gridLayoutGroup.padding.top = 200;
            }
        }
        else
        {
            // Challenge mode leaves chapterInfo null and gets 120 units of top padding.
            gridLayoutGroup.padding.top = 120;
        }

        // Scrolling happens before the deferred binding, so the first rows bound are those around
        // the target level.
        ScrollToLevel(SceneNavigator.mTargetLevel);
        // Update the view after a short interval, so it seems the view doesnt show blank cells
        Timer.Schedule(0.01f, delegate {
            CalculateVisibleRowRange(new Vector2(0, 1));
            AdjustCurrentCells();
        }, this);

        SlideIn();
        OnHandledFromNotification();
    }

    /// <summary>
    /// Makes the coming-soon button 176 units high, sets its text to size 72 and places the text at
    /// y 0.
    /// </summary>
    private void UpdateComingSoonButton()
    {
        var rectTransform = comingSoonButton.GetComponent<Image>().rectTransform;
        var sizeDelta = rectTransform.sizeDelta;
        sizeDelta.y = 176;
        rectTransform.sizeDelta = sizeDelta;

        comingSoonText.fontSize = 72;
        var anchoredPosition = comingSoonText.rectTransform.anchoredPosition;
        anchoredPosition.y = 0;
        comingSoonText.rectTransform.anchoredPosition = anchoredPosition;
    }

	/// <summary>
	/// At most one notification launch is handled per call, in the order hint video, video like,
	/// stick man; each branch sets its Reg flag so the same launch is not handled twice.
	/// </summary>
	private void OnHandledFromNotification(){
		if (!Reg.isFromHintNotify && PlatformUtils.IsFromHintVideoNotify ()) {
			SceneNavigator.mIsChallenge = false;
			Reg.isFromHintNotify = true;
			// The hint-video case opens the game-center view for the first unpassed level,
			// MaxPassedLevel + 1.
			int level = GameRecord.MaxPassedLevel + 1;
			string passImgPath = Utils.ImageUtil.GetPassedScreenshotFilePath(Reg.isWin, level);
			string videoPath = Utils.ImageUtil.GetVideoFilePath();
			PlatformUtils.ShowGameCenter(true, level, false, passImgPath, videoPath, 0);
			if (UserStrategy.IsSuperiorBundleCoinEnabel ()) {
				DialogUtil.ShowDialogWithContext<DailyRewardCoinsDialogContext> ("DailyRewardCoinsDialog", new DailyRewardCoinsDialogContext (500, null));
				CPlayerPrefs.RecordRewardCoinGotTime ();
			}
		} else if (!Reg.isFromVideoCommentNotify && PlatformUtils.IsFromVideoLikeNotify ()) {
			SceneNavigator.mIsChallenge = false;
			Reg.isFromVideoCommentNotify = true;
			// The video-like case maps the notification's level id to a level order before opening
			// the view.
			int level = GameRecord.GetOrderById(PlatformUtils.GetVideoLikeNotifyDisplayLevel ());
			string passImgPath = Utils.ImageUtil.GetPassedScreenshotFilePath(Reg.isWin, level);
			string videoPath = Utils.ImageUtil.GetVideoFilePath();
			PlatformUtils.ShowGameCenter(true, level, false, passImgPath, videoPath, 0);
			// The 500-coin dialog depends on UserStrategy, and the reward time is recorded only
			// when the dialog is shown.
			if (UserStrategy.IsSuperiorBundleCoinEnabel ()) {
				DialogUtil.ShowDialogWithContext<DailyRewardCoinsDialogContext> ("DailyRewardCoinsDialog", new DailyRewardCoinsDialogContext (500, null));
				CPlayerPrefs.RecordRewardCoinGotTime ();
			}
		} else if (!Reg.isFromStickManNotify && PlatformUtils.IsFromStickManNotify ()) {
			Reg.isFromStickManNotify = true;
			if (UserStrategy.IsSuperiorBundleCoinEnabel ()) {
				DialogUtil.ShowDialogWithContext<DailyRewardCoinsDialogContext> ("DailyRewardCoinsDialog", new DailyRewardCoinsDialogContext (500, null));
				CPlayerPrefs.RecordRewardCoinGotTime ();
			}
		}
	}

    private void SlideIn()
    {
        // dx is -Screen.width going forward, so page parts start one screen width to the right and
        // slide left into place; going back reverses the direction.
        float dx = SceneNavigator.mIsForward ? -Screen.width : Screen.width;
        GameObject bg = GameObject.Find("/Canvas/Bg");
        GameObject head = GameObject.Find("/Canvas/HeadArea");
        GameObject sview = GameObject.Find("/Canvas/Scroll View");

        // Without the transition canvas or its RawImage the method returns early and the page
        // appears without sliding.
        GameObject transitionObject = GameObject.Find("TransitionCanvas(Clone)");
        if (transitionObject == null)
        {
            return;
        }
        RawImage rawimage = transitionObject.transform.Find("RawImage").GetComponent<RawImage>();
        if (rawimage == null)
        {
            return;
        }
        if (bg != null)
        {
            Vector2 originPosition = bg.transform.position;
            originPosition.x += -dx;
            bg.transform.position = originPosition;
            bg.transform.DOMoveX(originPosition.x + dx, TransitionHelper.PageTransitionDuration);
        }

        if (head != null)
        {
            Vector2 originPosition = head.transform.position;
            originPosition.x += -dx;
            head.transform.position = originPosition;
            head.transform.DOMoveX(originPosition.x + dx, TransitionHelper.PageTransitionDuration);
        }
        if (sview != null)
        {
            Vector2 originPosition = sview.transform.position;
            originPosition.x += -dx;
            sview.transform.position = originPosition;
            sview.transform.DOMoveX(originPosition.x + dx, TransitionHelper.PageTransitionDuration);
        }

        // The transition canvas is destroyed only after its RawImage has finished moving by dx.
        rawimage.transform.DOMoveX(rawimage.transform.position.x + dx, TransitionHelper.PageTransitionDuration).OnComplete(() =>
        {
            Destroy(transitionObject);
        });
    }

    void OnCellClicked(LevelCellInfo cellInfo)
    {
        // Locked levels do not respond to clicks.
        if (!cellInfo.IsLocked)
        {
            SceneNavigator.GotoLevel(cellInfo.Level, true);
            Reg.icClickRetry = false;
        }
    }
    public void OnBackClicked()
    {
        SceneNavigator.GoBack();
    }

    public void OnInkButtonClicked()
    {
        ShopDialog.ShowDialog(true);
    }

    public void OnNextChapterClicked()
    {
        if (SceneNavigator.mIsChallenge)
        {
            return;
        }
        // Skipping the tutorial marks its last level as won and opens the list at the level right
        // after it.
        if (isTutorial)
        {
            GameRecord.Win(GameRecord.TutorialLevelCount);
            SceneNavigator.GotoLevelList(true, GameRecord.TutorialLevelCount + 1);
            return;
        }
        if (chapterInfo == null)
        {
            chapterInfo = GameRecord.GetChapterByLevel(startLevel);
        }
        if (chapterInfo == null)
        {
            return;
        }
        // The last chapter returns to the chapter list; otherwise a passed chapter opens the level
        // list at startLevel + levelCnt, and an unpassed one shows a toast.
        if (chapterInfo.GetLastLevel() == GameRecord.MaxLevelCount)
        {
            SceneNavigator.GotoChapterList(true);
        }
        else
        {
            if (chapterInfo.IsPassed)
            {
                SceneNavigator.GotoLevelList(true, startLevel + levelCnt);
            }
            else
            {
                PlatformUtils.showToastAndroid(LocalizedText.Text("pass_all_levels"));
            }
        }
    }

    public void OnValueChanged(Vector2 value)
    {
        CalculateVisibleRowRange(value);
        AdjustCurrentCells();
    }

    void AdjustCurrentCells()
    {
        // With 3 columns and rows 1 to 4, the cells to bind run from 3 up to, but not including,
        // 12.
        int newMinCellIndex = minRowIndex * GetCellColumnCount();
        int newMaxCellIndex = maxRowIndex * GetCellColumnCount();
        newMinCellIndex = Mathf.Max(newMinCellIndex, 0);
        // don't reuse with no change
        if (newMinCellIndex == minCellIndex && newMaxCellIndex == maxCellIndex)
        {
            return;
        }
        // previously these cells are visible
        // now we don't need them, recycle it
        for (int i = minCellIndex; i < newMinCellIndex && i < maxCellIndex; i++)
        {
            RecycleCell(i);
        }
        // Recycles formerly bound cells from the new maximum, or the old minimum if higher, up to the old
        // maximum.
        for (int i = Mathf.Max(newMaxCellIndex, minCellIndex); i < maxCellIndex; i++)
        {
            RecycleCell(i);
        }
        // Binding stops at the container count; cells still in range keep their element and only
        // get their record and click listener again.
        for (int i = newMinCellIndex; i < cellContainers.Count && i < newMaxCellIndex; i++)
        {
            LevelElementContainerSmall container = cellContainers[i];
            // Only cells that were outside the old range need an element from the pool or a new
            // instance.
            if (i < minCellIndex || i >= maxCellIndex)
            {
                LevelElementSmall element = GetCellElement(i);
                container.Element = element;
            }
            LevelCellInfo cellInfo = levelInfos[i];
            container.Element.SetLevelListInfo(cellInfo);
            container.Element.RegisterClickListener(OnCellClicked);
        }
        // The uncapped maximum is stored; RecycleCell later skips indexes beyond the containers.
        this.minCellIndex = newMinCellIndex;
        this.maxCellIndex = newMaxCellIndex;
    }

    void CalculateVisibleRowRange(Vector2 value)
    {

        float viewportHeight, offset;
        Rect rect = scrollRect.viewport.rect;
        viewportHeight = rect.height;
        // The content's anchored y grows as the list is scrolled down.
        offset = scrollRect.content.anchoredPosition.y;
        float contentHeight = scrollRect.content.rect.height;
        UpdateNextChapterButton(viewportHeight, offset, contentHeight);
        // min and max is the range of cell indexes we need to show now.
        float realOffset = offset - gridLayoutGroup.padding.top;
        minRowIndex = (int)(realOffset / GetCellHeight());
        maxRowIndex = (int)((realOffset + viewportHeight) / GetCellHeight()) + 1;
    }

    private void UpdateNextChapterButton(float viewportHeight, float offset, float contentHeight)
    {
        if (SceneNavigator.mIsChallenge)
        {
            return;
        }
        if (nextChapterButtonRectTransform != null)
        {
            // The button stays 100 units above the content's bottom edge: with 400 units still to
            // scroll, it sits at 100 - 400 = -300.
            float attachY = 100 - (contentHeight - viewportHeight - offset);
            nextChapterButtonRectTransform.anchoredPosition = new Vector2(0, attachY);

        }
    }

    private int GetCellColumnCount()
    {
        // constraintCount is treated as the number of cells in each row.
        return gridLayoutGroup.constraintCount;
    }

    private float GetCellHeight()
    {
        Vector2 cellSize = gridLayoutGroup.cellSize;
        // Row pitch is the cell height plus vertical spacing.
        return cellSize.y + gridLayoutGroup.spacing.y;
    }

    void ScrollToLevel(int level)
    {
        Vector2 position = scrollRect.content.anchoredPosition;
        // The row is found by integer division by the column count, counted from the first listed
        // level: with 3 columns and level 1 listed first, level 8 gives 7 / 3 = 2 rows down.
        position.y = (level - levelInfos[0].Level) / gridLayoutGroup.constraintCount * GetCellHeight();
        scrollRect.content.anchoredPosition = position;
    }

    void UpdateDataOnTimeEnd()
    {
        // Destroys every grid child, and with it everything parented under those containers.
        foreach (Transform g in gridLayoutGroup.gameObject.transform)
        {
            Destroy(g.gameObject);
        }
        // Resetting the range makes the rebuilt grid bind all visible cells; Start then recreates
        // the lists and containers and also replays the slide-in and notification checks.
        minCellIndex = 0;
        maxCellIndex = 0;
        Start();


    }

    LevelElementSmall GetCellElement(int cellIndex)
    {
        LevelElementContainerSmall container = cellContainers[cellIndex];
        // Takes the last pooled element, moves it under this container and resets it to the
        // container's origin.
        if (cellReusePool.Count > 0)
        {
            LevelElementSmall element = cellReusePool[cellReusePool.Count - 1];
            cellReusePool.RemoveAt(cellReusePool.Count - 1);
            element.transform.SetParent(container.transform);
            element.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            return element;
        }
        else
        {
            return Instantiate(levelElementPrefab, container.transform);
        }
    }

    void RecycleCell(int cellIndex)
    {
        // Indexes beyond the containers come from a visible range that runs past the end of the
        // list and are skipped.
        if (cellIndex >= cellContainers.Count)
        {
            return;
        }
        LevelElementContainerSmall container = cellContainers[cellIndex];
        if (container.Element != null)
        {
            cellReusePool.Add(container.Element);
            container.Element = null;
        }
    }
}
