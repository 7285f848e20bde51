/*
 * Builds a scrolling grid of level cells for either the challenge list or a single chapter. It
 * keeps one container per level and moves a small pool of level elements between containers as the
 * user scrolls. Start picks the level records, sizes the grid cells, creates the containers and
 * jumps to the target level, then fills the visible rows after a short timer. Later scroll events
 * go through OnValueChanged, which recomputes the visible row range before rebinding cells, so
 * CalculateVisibleRowRange must always run before AdjustCurrentCells. Start also slides the page
 * in and handles launches from notifications.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class LevelListController : BasePageController
{

    public Text titleText;
    public Text normalChapterText;
    public Transform scrollContent;
    public LevelElementContainer containerPrefab;
    public LevelElement levelElementPrefab;
    public GameObject comingSoonPrefab;
    public ScrollRect scrollRect;
    public GridLayoutGroup gridLayoutGroup;
    public Button nextChapterButton;
    public Text nextChapterText;
    public Text chapterTitle;
    public GameObject progressGroup;
    public Image starProgress;
    public Image levelProgress;
    public GameObject chapterTitleBg;

    /// <summary>
    /// Looked up once in Start and reused on every scroll event to place the next-chapter button,
    /// chapter title, progress group and title background.
    /// </summary>
    private RectTransform nextChapterButtonRectTransform;
    private RectTransform chapterTitleRectTransform;
    private RectTransform chapterProgressRectTransform;
    private RectTransform chapterTitleBgRectTransform;
    private float lastOffset;

    /// <summary>
    /// Level records for the current list; index i here, the container at cellContainers[i] and
    /// grid cell i all refer to the same level.
    /// </summary>
    private List<LevelCellInfo> levelInfos;
    /// <summary>
    /// One container per level record, all created in Start; containers stay in the grid, and only
    /// the level elements inside them are bound and recycled.
    /// </summary>
    private List<LevelElementContainer> cellContainers;
    /// <summary>
    /// Elements taken from cells that left the visible range; GetCellElement pops from the end
    /// before it instantiates anything new.
    /// </summary>
    private List<LevelElement> cellReusePool;
    /// <summary>
    /// Range of cell indexes currently bound to elements, min inclusive and max exclusive; both
    /// start at 0, so the first AdjustCurrentCells treats every visible cell as new.
    /// </summary>
    private int minCellIndex;
    private int maxCellIndex;
    /// <summary>
    /// Visible row range written by CalculateVisibleRowRange and read by AdjustCurrentCells.
    /// </summary>
    private int minRowIndex;
    private int maxRowIndex;

    bool isTutorial;
    /// <summary>
    /// startLevel is the 1-based number of the first listed level; ScrollToLevel and the
    /// next-chapter jump both measure from it.
    /// </summary>
    private int startLevel = 1, levelCnt = 10;
    private ChapterInfo chapterInfo;

    void OnDestroy()
    {
        scrollRect.onValueChanged.RemoveAllListeners();
    }

    void Start()
    {
		// Challenge mode lists every level record and hides the chapter title; chapter mode lists
		// only the chapter's own slice of records.
		if (SceneNavigator.mIsChallenge) {
			titleText.text = LocalizedText.Text ("challenges");
			titleText.gameObject.SetActive (true);
			levelInfos = GameRecord.GetLevelInfos ();
			levelCnt = levelInfos.Count;
			startLevel = 1;
			chapterTitle.gameObject.SetActive (false);
		} else {
		    chapterInfo = GameRecord.GetChapterByLevel (SceneNavigator.mTargetLevel);
			isTutorial = chapterInfo.IsTutorial;
			levelCnt = chapterInfo.LevelCount;
			startLevel = chapterInfo.startLevel;
			// Level numbers are 1-based, so a chapter starting at level 11 with 10 levels takes
			// records at indexes 10 through 19.
			levelInfos = GameRecord.GetLevelInfos ().GetRange (startLevel - 1, levelCnt);
			titleText.text = chapterInfo.Name;
			normalChapterText.text = chapterInfo.Name;

			if (isTutorial) {
				// In a tutorial chapter the next-chapter button reads as a skip button until the
				// chapter containing startLevel is passed, and the progress bars and title
				// background are hidden.
				nextChapterText.text = GameRecord.GetChapterByLevel (startLevel).IsPassed ? LocalizedText.Text ("next_chapter") : LocalizedText.Text ("skip");
				progressGroup.SetActive (false);
				chapterTitleBg.SetActive (false);
			}
		}
        cellContainers = new List<LevelElementContainer>();
        cellReusePool = new List<LevelElement>();
        nextChapterButtonRectTransform = nextChapterButton.GetComponent<RectTransform>();
        chapterTitleRectTransform = chapterTitle.GetComponent<RectTransform>();
        chapterProgressRectTransform = progressGroup.GetComponent<RectTransform>();
        chapterTitleBgRectTransform = chapterTitleBg.GetComponent<RectTransform>();
        Vector2 elementsize = gridLayoutGroup.cellSize;
        // Cell height follows Utils.Size's height-to-width ratio: with a size of 1080 by 1920 and
        // a cell width of 412, the height is 1920 / 1080 * 300 + 210, about 743.
        elementsize.y = Utils.Size.height / (float)Utils.Size.width * (elementsize.x - 112) + 210;
        gridLayoutGroup.cellSize = elementsize;
        // Create Containers to hold level Records.
        int levelRecordCount = levelInfos.Count;
        for (int i = 0;i < levelRecordCount;i++){
            LevelElementContainer cell = Instantiate(containerPrefab, scrollContent);
            cell.transform.SetParent(scrollContent);
            cellContainers.Add(cell);
        }

        // mIsChallenge is tested first, so chapterInfo, which stays null in challenge mode, is
        // only read in chapter mode; the coming-soon cell is added after all level containers, so
        // it ends up as the last grid cell.
        if (SceneNavigator.mIsChallenge || chapterInfo.GetLastLevel () == GameRecord.MaxLevelCount) {
            Instantiate (comingSoonPrefab, scrollContent);
            nextChapterButton.gameObject.SetActive (false);
        } else {
            nextChapterButton.gameObject.SetActive (true);
        }

        if (chapterInfo != null)
        {
            StarProgressSetter starProgressSetter = starProgress.GetComponent<StarProgressSetter>();
            if (starProgressSetter != null)
            {
                // Each level can earn three stars, so the star bar runs up to LevelCount * 3,
                // while the level bar counts passed levels out of LevelCount.
                starProgressSetter.UpdateProgressInfo(true, chapterInfo.Star, chapterInfo.LevelCount * 3);
            }
            StarProgressSetter levelProgressSetter = levelProgress.GetComponent<StarProgressSetter>();
            if (levelProgressSetter != null)
            {
                levelProgressSetter.UpdateProgressInfo(false, chapterInfo.GetPassLevelOfThisChapter(), chapterInfo.LevelCount);
            }
            if (isTutorial)
            {
                // Padding is set before the first row-range calculation, which subtracts
                // padding.top from the scroll offset.
                gridLayoutGroup.padding.top = 200;
            }
        }
        else
        {
            // Reached in challenge mode, where chapterInfo stays null: the progress group is
            // hidden and the grid gets 120 units of top padding.
            progressGroup.SetActive(false);
            gridLayoutGroup.padding.top = 120;
        }

        // The scroll offset is set before the deferred row calculation, so that calculation binds
        // the rows around the target level rather than the top rows.
        ScrollToLevel(SceneNavigator.mTargetLevel);
        // Update the view after a short interval, so it seems the view doesnt show blank cells
        Timer.Schedule(0.01f, delegate {
            CalculateVisibleRowRange(new Vector2(0, 1));
            AdjustCurrentCells();
        }, this);

        SlideIn();
		OnHandledFromNotification ();
    }

	/// <summary>
	/// Handles at most one notification launch per call, because the hint-video, video-like and
	/// stick-man checks are chained with else-if; each branch sets its Reg flag, so the same launch
	/// is not handled again on later calls.
	/// </summary>
	private void OnHandledFromNotification(){
		if (!Reg.isFromHintNotify && PlatformUtils.IsFromHintVideoNotify ()) {
			SceneNavigator.mIsChallenge = false;
			Reg.isFromHintNotify = true;
			// The hint-video branch shows the first level not yet passed, MaxPassedLevel + 1.
			int level = GameRecord.MaxPassedLevel + 1;
			string passImgPath = Utils.ImageUtil.GetPassedScreenshotFilePath(Reg.isWin, level);
			string videoPath = Utils.ImageUtil.GetVideoFilePath();
			PlatformUtils.ShowGameCenter(true, level, false, passImgPath, videoPath, 0);
			// The 500-coin dialog appears only when UserStrategy allows it, and the reward time is
			// recorded straight after the dialog is shown.
			if (UserStrategy.IsSuperiorBundleCoinEnabel ()) {
				DialogUtil.ShowDialogWithContext<DailyRewardCoinsDialogContext> ("DailyRewardCoinsDialog", new DailyRewardCoinsDialogContext (500, null));
				CPlayerPrefs.RecordRewardCoinGotTime ();
			}
		} else if (!Reg.isFromVideoCommentNotify && PlatformUtils.IsFromVideoLikeNotify ()) {
			SceneNavigator.mIsChallenge = false;
			Reg.isFromVideoCommentNotify = true;
			// This branch converts the level id carried by the notification to a level order with
			// GetOrderById before opening the game-center view.
			int level = GameRecord.GetOrderById(PlatformUtils.GetVideoLikeNotifyDisplayLevel ());
			string passImgPath = Utils.ImageUtil.GetPassedScreenshotFilePath(Reg.isWin, level);
			string videoPath = Utils.ImageUtil.GetVideoFilePath();
			PlatformUtils.ShowGameCenter(true, level, false, passImgPath, videoPath, 0);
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
        // Forward navigation gives dx = -Screen.width, so each element starts one screen width to
        // the right and tweens left into place; back navigation mirrors this.
        float dx = SceneNavigator.mIsForward ? -Screen.width : Screen.width;
        GameObject bg = GameObject.Find("/Canvas/Bg");
        GameObject head = GameObject.Find("/Canvas/HeadArea");
        GameObject sview = GameObject.Find("/Canvas/Scroll View");

        // Without the transition canvas or its RawImage, the method returns before anything moves,
        // and the page appears in place.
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
            // The element is shifted by -dx first and then tweened back to its original x, so it
            // ends exactly where the layout put it.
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
        
        // The RawImage moves by dx over the same duration as the page, and the transition canvas
        // is destroyed once that tween completes.
        rawimage.transform.DOMoveX(rawimage.transform.position.x + dx, TransitionHelper.PageTransitionDuration).OnComplete(() =>
        {
            Destroy(transitionObject);
        });
    }

    void OnCellClicked(LevelCellInfo cellInfo)
    {
        Debug.Log("+++ the level is lock?" + cellInfo.IsLocked);
        // Clicks on locked levels are ignored.
        if (!cellInfo.IsLocked)
        {
            SceneNavigator.GotoLevel(cellInfo.Level, true);
            Reg.icClickRetry = false;
        }
    }

    public void OnBackClicked()
    {
        Debug.Log("+++LevelListController-OnBackClicked");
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
        // Skipping the tutorial marks the last tutorial level as won and opens the level list at
        // the first level after the tutorial.
        if (isTutorial)
        {
            GameRecord.Win(GameRecord.TutorialLevelCount);
            SceneNavigator.GotoLevelList(true, GameRecord.TutorialLevelCount + 1);
            return;
        }
        if (chapterInfo == null)
        {
            chapterInfo = GameRecord.GetChapterByLevel (startLevel);
        }
        if (chapterInfo == null)
        {
            return;
        }
        // The final chapter leads back to the chapter list. Otherwise the next chapter opens only
        // when this one is passed, at level startLevel + levelCnt, for example 11 + 10 = 21.
        if (chapterInfo.GetLastLevel() == GameRecord.MaxLevelCount)
        {
            SceneNavigator.GotoChapterList(true);
        } else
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
        // Converts rows to cell indexes: with 2 columns and rows 2 to 6, the cells needed run from
        // 4 up to, but not including, 12.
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
        for (int i = minCellIndex; i < newMinCellIndex && i < maxCellIndex;i++)
        {
            RecycleCell(i);
        }
        // Recycles previously bound cells from the new maximum, or the old minimum if higher, up to the
        // old maximum.
        for (int i = Mathf.Max(newMaxCellIndex, minCellIndex); i < maxCellIndex; i++)
        {
            RecycleCell(i);
        }
        // Binds the new range, capped at the container count; cells that were already bound keep
        // their element but are refreshed with their record and click listener.
        for (int i = newMinCellIndex; i < cellContainers.Count && i < newMaxCellIndex; i++){
            LevelElementContainer container = cellContainers[i];
            if (i < minCellIndex || i >= maxCellIndex)
            {
                // Only cells outside the old range take an element from the pool or a new
                // instance.
                LevelElement element = GetCellElement(i);
                container.Element = element;
            }
            LevelCellInfo cellInfo = levelInfos[i];
            container.Element.SetLevelListInfo(cellInfo);
            container.Element.RegisterClickListener(OnCellClicked);
        }
        // Stores the uncapped range, so maxCellIndex can run past the container count; RecycleCell
        // ignores those indexes.
        this.minCellIndex = newMinCellIndex;
        this.maxCellIndex = newMaxCellIndex;
    }

    void CalculateVisibleRowRange(Vector2 value)
    {

        float viewportHeight, offset;
        Rect rect = scrollRect.viewport.rect;
        viewportHeight = rect.height;
        // The content's anchored y is the distance scrolled down from the top of the content.
        offset = scrollRect.content.anchoredPosition.y;
        float contentHeight = scrollRect.content.rect.height;
        UpdateNextChapterButton(viewportHeight, offset, contentHeight);
        UpdateChapterTitlePosition(viewportHeight, offset, contentHeight);
        // min and max is the range of cell indexes we need to show now.
        float realOffset = offset - gridLayoutGroup.padding.top;
        // The cast truncates toward zero, so a slightly negative realOffset near the top still
        // gives row 0.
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
            // contentHeight - viewportHeight - offset is the distance left to scroll, so the
            // button sits at y 70 at the bottom and lower elsewhere; content 3000, viewport 1600
            // and offset 1000 give 70 - 400 = -330.
            float attachY = 70 - (contentHeight - viewportHeight - offset);
            nextChapterButtonRectTransform.anchoredPosition = new Vector2(0, attachY);

        }
    }

    private void UpdateChapterTitlePosition(float viewportHeight, float offset, float contentHeight)
    {
        if (SceneNavigator.mIsChallenge)
        {
            return;
        }
        // Each of these elements follows the scroll offset minus a margin; with offset 500 and an
        // 80-high title, the title is placed at 500 - 40 - 12 = 448.
        float attachY = offset - chapterTitleRectTransform.rect.height / 2 - 12;
        chapterTitleRectTransform.anchoredPosition = new Vector2(0, attachY);
        attachY = offset - chapterTitleRectTransform.rect.height - 22;
        chapterProgressRectTransform.anchoredPosition = new Vector2(0, attachY);
        attachY = offset - chapterTitleBgRectTransform.rect.height / 2 - 22;
        chapterTitleBgRectTransform.anchoredPosition = new Vector2(0, attachY);
    }

    private int GetCellColumnCount()
    {
        // constraintCount is read as the number of cells per row.
        return gridLayoutGroup.constraintCount;
    }

    private float GetCellHeight()
    {
        Vector2 cellSize = gridLayoutGroup.cellSize;
        // The row pitch is cell height plus vertical spacing, and every conversion from offset to
        // row divides by it.
        return cellSize.y + gridLayoutGroup.spacing.y;
    }

    void ScrollToLevel(int level)
    {
        Vector2 position = scrollRect.content.anchoredPosition;
        // Integer division by 2 turns a level into a row: in a chapter starting at level 1, levels
        // 7 and 8 both give row 3, so the offset is three row heights.
        position.y = (level - startLevel) / 2 * GetCellHeight();
        scrollRect.content.anchoredPosition = position;
    }

    LevelElement GetCellElement(int cellIndex)
    {
        LevelElementContainer container = cellContainers[cellIndex];
        // Reuses the last pooled element, moving it under this container and resetting its
        // position to the container's origin.
        if (cellReusePool.Count > 0)
        {
            LevelElement element = cellReusePool[cellReusePool.Count - 1];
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
        // Indexes at or past the container count occur when the visible range runs beyond the end
        // of the list; they are skipped.
        if (cellIndex >= cellContainers.Count)
        {
            return;
        }
        LevelElementContainer container = cellContainers[cellIndex];
        if (container.Element != null)
        {
            cellReusePool.Add(container.Element);
            container.Element = null;
        }
    }
}
