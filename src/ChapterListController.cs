/*
 * Shows the chapter list as a scrollable grid. One empty container is created per chapter, but
 * chapter elements fill only the rows in view. Start builds the containers, moves the scroll
 * position to the current chapter and then works out the visible rows. Each scroll change repeats
 * that, and AdjustCurrentCells moves elements between containers and a reuse pool. Clicking an
 * unlocked chapter opens its level list. A locked one is kept in the static oneChapterInfo until a
 * rewarded video callback stores the unlock in PlayerPrefs and opens it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class ChapterListController : BasePageController {

    public Transform scrollContent;

    public ChapterElementContainer containerPrefab;

    public ChapterElement chapterElementPrefab;

    public GameObject comingSoonPrefab;

    public ScrollRect scrollRect;

    public GridLayoutGroup gridLayoutGroup;

    /// <summary>
    /// Chapters shown in the grid, in the same order as cellContainers, so index i in one matches
    /// index i in the other.
    /// </summary>
    private List<ChapterInfo> chapterInfos;
    private List<ChapterElementContainer> cellContainers;
    /// <summary>
    /// Detached elements waiting to be reused, taken from the end of the list.
    /// </summary>
    private List<ChapterElement> cellReusePool;

    /// <summary>
    /// Half-open range [minCellIndex, maxCellIndex) of containers that currently hold an element;
    /// both start at 0, so nothing is filled before the first AdjustCurrentCells.
    /// </summary>
    private int minCellIndex;
    private int maxCellIndex;

    /// <summary>
    /// Visible row range from CalculateVisibleRowRange; maxRowIndex is exclusive and already padded
    /// by one row.
    /// </summary>
    private int minRowIndex;
    private int maxRowIndex;

    private void OnDestroy()
    {
        scrollRect.onValueChanged.RemoveAllListeners();
    }

    private void Start()
    {
        List<ChapterInfo> allChapterInfos = GameRecord.GetChapterInfos();
        // The first chapter record is skipped, so chapterInfos has one entry fewer than the record
        // list.
        this.chapterInfos = allChapterInfos.GetRange(1, allChapterInfos.Count - 1);
        this.cellContainers = new List<ChapterElementContainer>();
        this.cellReusePool = new List<ChapterElement>();
        for (var i = 0; i < this.chapterInfos.Count; i++)
        {
            ChapterElementContainer containerObj = Instantiate<ChapterElementContainer>(this.containerPrefab, this.scrollContent);
            containerObj.transform.SetParent(this.scrollContent);
            this.cellContainers.Add(containerObj);
        }

        // The coming-soon item is added after every chapter container, so it stays last in the
        // grid.
        GameObject comingSoonItem = Instantiate(comingSoonPrefab,scrollContent);

        this.ScrollToChapter(GameRecord.CurrentChapter.id);

        // The first visible range is computed on a short timer rather than inline, so it runs
        // after Start has finished and after the scroll position set above.
        Timer.Schedule(0.01f, () =>
        {
            this.CalculateVisibleRowRange();
            this.AdjustCurrentCells();
        }, this);
        SlideIn();

        CoinSetter.isPositionRight = true;
        ShowWelcomeDialog();
    }

    /// <summary>
    /// Runs once per session because Reg.mIsLogin is set after the first pass. It is skipped on
    /// first launch, and the dialog appears only when login reward stars are positive, after a
    /// random 1 to 2 second loading delay.
    /// </summary>
    private void ShowWelcomeDialog()
    {
        if (!Reg.mIsLogin)
        {
            if (!UserStrategy.IsFirstLaunch())
            {
                var gotStars = PlatformUtils.getLoginRewardStar();
                if (gotStars > 0)
                {
                    float rDelay = 1.0f + UnityEngine.Random.Range(0.0f, 1.0f);
                    LoadingDialog.ShowDialog(rDelay, () =>
                    {
                        WelcomeBackDialog.ShowDialog();
                    });
                }
            }
            Reg.mIsLogin = true;
        }
    }

    private void SlideIn()
    {
        // The sign follows the navigation direction. Each element is first shifted by minus this
        // value and then tweened back by plus it, so elements enter from the opposite side.
        int screenWidth = SceneNavigator.mIsForward ? -Screen.width : Screen.width;

        GameObject bg = GameObject.Find("/Canvas/Bg");
        GameObject headArea = GameObject.Find("/Canvas/HeadArea");
        GameObject scroll = GameObject.Find("/Canvas/Scroll View");
        GameObject transitionObject = GameObject.Find("TransitionCanvas(Clone)");
        if (transitionObject == null)
            return;
        RawImage mask = transitionObject.transform.Find("RawImage").GetComponent<RawImage>();
        if (mask == null)
            return;

        if (bg != null)
        {
            Vector2 bgPosition = bg.transform.position;
            bgPosition.x = bgPosition.x + -screenWidth;
            bg.transform.position = bgPosition;

            bg.transform.DOMoveX(bgPosition.x + screenWidth, TransitionHelper.PageTransitionDuration);
        }
        if (headArea != null)
        {
            Vector2 headAreaPosition = headArea.transform.position;
            headAreaPosition.x = headAreaPosition.x + -screenWidth;
            headArea.transform.position = headAreaPosition;

            headArea.transform.DOMoveX(headAreaPosition.x + screenWidth, TransitionHelper.PageTransitionDuration);
        }
        if (scroll != null)
        {
            Vector2 scrollPosition = scroll.transform.position;
            scrollPosition.x = scrollPosition.x + -screenWidth;
            scroll.transform.position = scrollPosition;

            scroll.transform.DOMoveX(scrollPosition.x + screenWidth, TransitionHelper.PageTransitionDuration);
        }

        // The transition mask moves the same distance in the same time, and the transition canvas
        // is destroyed once it finishes.
        mask.transform.DOMoveX(mask.transform.position.x + screenWidth, TransitionHelper.PageTransitionDuration).OnComplete(() =>
        {
            Destroy(transitionObject);
        });
    }

    private void OnCellClicked(ChapterInfo cellInfo)
    {

        if (!cellInfo.IsLocked)
        {
            SceneNavigator.GotoLevelList (true, cellInfo.startLevel);
        }
        else
        {
            // Stored statically so VideoCallback_Chapter knows which chapter to unlock after the
            // video.
            oneChapterInfo = cellInfo;
            Evledex4Unity.Instance.ShowVideoIcon("unlock_icon");
        }
    }

    public static ChapterInfo oneChapterInfo;

    public void OnBackClicked()
    {
        SceneNavigator.GoBack();
    }

    public void OnInkButtonClicked() {
        ShopDialog.ShowDialog(true);
    }

    public void OnValueChanged(Vector2 value)
    {
        this.CalculateVisibleRowRange();
        this.AdjustCurrentCells();
    }

    private void AdjustCurrentCells()
    {
        // Converts rows to cell indices. With 3 columns and rows 2 to 6, cells 6 to 17 are
        // visible, because the end index 18 is exclusive.
        int newMinCellIndex = this.minRowIndex * this.GetCellColumnCount();
        int newMaxCellIndex = this.maxRowIndex * this.GetCellColumnCount();

        // The row minimum can be negative when the content is pulled past its top, so the cell
        // index is clamped at 0.
        newMinCellIndex = Mathf.Max(newMinCellIndex, 0);

        if (newMinCellIndex == this.minCellIndex && newMaxCellIndex == this.maxCellIndex)
        {
            return;
        }

        // Cells leaving at the top, from the old minimum up to the new minimum, go back to the
        // pool first so they can be reused in the loop below.
        for (int i = this.minCellIndex; i < newMinCellIndex && i < this.maxCellIndex; i++)
        {
            this.RecycleCell(i);
        }

        // Cells leaving at the bottom, from the new maximum to the old maximum, are recycled the
        // same way.
        for (int i = Mathf.Max(newMaxCellIndex, this.minCellIndex); i < this.maxCellIndex; i++)
        {
            this.RecycleCell(i);
        }

        for (int i = newMinCellIndex; i < this.cellContainers.Count && i < newMaxCellIndex; i++)
        {
            ChapterElementContainer cellContainer = this.cellContainers[i];
            // Only containers that were outside the old range get an element. Every container in
            // the new range has its chapter info and click listener set again.
            if (i < this.minCellIndex || i >= this.maxCellIndex)
            {
                ChapterElement cellElement = this.GetCellElement(i);
                cellContainer.Element = cellElement;
            }
            ChapterInfo cellInfo = this.chapterInfos[i];
            cellContainer.Element.SetChapterListInfo(cellInfo);
            cellContainer.Element.RegisterClickListener(this.OnCellClicked);
        }

        this.minCellIndex = newMinCellIndex;
        this.maxCellIndex = newMaxCellIndex;
    }

    private void CalculateVisibleRowRange()
    {
        float viewHeight;

        Rect viewRect = this.scrollRect.viewport.rect;
        viewHeight = viewRect.height;

        float pos = this.scrollRect.content.anchoredPosition.y;
        var contentRect = this.scrollRect.content.rect;
        {
            // Row = scroll offset divided by row height (cell plus spacing). With offset 650, row
            // height 300 and view height 1000, rows are 2 and 1650 / 300 + 1 = 6.
            this.minRowIndex = (int)(pos / this.GetCellHeight());
            this.maxRowIndex = (int)((pos + viewHeight) / this.GetCellHeight()) + 1;
        }
    }

    private int GetCellColumnCount()
    {
        return this.gridLayoutGroup.constraintCount;
    }

    private float GetCellHeight()
    {
        return this.gridLayoutGroup.cellSize.y + this.gridLayoutGroup.spacing.y;
    }

    private void ScrollToChapter(int chapter)
    {
        Vector2 contentPos = this.scrollRect.content.anchoredPosition;
        // Places the current chapter's row two rows below the top. Chapter 5 with row height 300
        // gives offset 900; chapters 1 and 2 give 0.
        contentPos.y = Mathf.Max(0, (chapter - 2) * this.GetCellHeight());
        this.scrollRect.content.anchoredPosition = contentPos;
    }

    private ChapterElement GetCellElement(int cellIndex)
    {
        ChapterElementContainer containerObject = this.cellContainers[cellIndex];
        if (this.cellReusePool.Count > 0)
        {
            ChapterElement cellObject = this.cellReusePool[this.cellReusePool.Count - 1];
            this.cellReusePool.RemoveAt(this.cellReusePool.Count - 1);
            // A pooled element still sits under the container it was recycled from, so it is moved
            // to the new container and re-centred.
            cellObject.transform.SetParent(containerObject.transform);
            ((RectTransform)cellObject.transform).anchoredPosition = Vector3.zero;
            return cellObject;
        }

        return Instantiate<ChapterElement>(this.chapterElementPrefab, containerObject.transform);
    }

    private void RecycleCell(int cellIndex)
    {
        // Ranges can run past the last chapter, so indices beyond the containers are ignored.
        if (cellIndex >= this.cellContainers.Count)
        {
            return;
        }

        ChapterElementContainer containerObject = this.cellContainers[cellIndex];
        if (containerObject.Element != null)
        {
            // The element is not moved or hidden here; it stays under its old container until
            // GetCellElement reuses it.
            this.cellReusePool.Add(containerObject.Element);
            containerObject.Element = null;
        }

    }

    void Update () {
        base.Update();

        // Polled every frame: while the unlock icon is shown and the check passes, the video ad is
        // requested and VideoCallback_Chapter is set as the callback.
        if (Evledex4Unity.Instance.curIconName.Equals("unlock_icon") && Evledex4Unity.Instance.CheckInVideoIconArea())
        {
            Evledex4Unity.Instance.ShowVideoAd("19");
            AdVedioCallBack.Instance.SetCallback(VideoCallback_Chapter);
        }

    }

    public void VideoCallback_Chapter()
    {
        if (oneChapterInfo != null)
        {
            Evledex4Unity.Instance.HiddenVideoIcon();

            Debug.Log("+++ **************** Set Unlock !!!!");
            // The unlock is kept as key "Chapter" plus the chapter id set to 1, and the level list
            // then opens at the chapter's first level.
            PlayerPrefs.SetInt("Chapter" + oneChapterInfo.id, 1);
            SceneNavigator.GotoLevelList(true, oneChapterInfo.startLevel);
            Evledex4Unity.Instance.Toast("Congratulation! Unlock the chapter !");
        }
    }
}
