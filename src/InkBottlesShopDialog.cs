/*
 * Runs a coin shop that lists balls and ink colours in one scrolling grid, with three scene themes
 * above it. Show rebuilds the item cells, refreshes their buttons, wires the theme buttons, and
 * after a short timer positions the floating section titles and sets Time.timeScale to 0;
 * OnDestroy sets it back to 1. Each cell's select and buy callbacks route into OnBottleSelected
 * and OnVideoButtonClick, which update the ball or colour manager and re-mark the selection across
 * cells of the same kind. Update calls Show again when AdVedioCallBack.watchAds is set, which
 * rebuilds the whole list.
 */
using System;
using System.Collections.Generic;
using static Reg;
using UnityEngine;
using UnityEngine.UI;

public class InkBottlesShopDialog : Dialog {
    [SerializeField] protected Transform scrollContent;

    [SerializeField] protected BottleShopItem shopItemPrefab;

    [SerializeField] protected BottleShopItem blankItemPrefab;
    [SerializeField] protected RectTransform ballTitleRectTransform;
    [SerializeField] protected RectTransform ThemeContainerRectTransform;
    
    [SerializeField] protected RectTransform colorTitleRectTransform;
    [SerializeField] protected ScrollRect scrollRect;
    [SerializeField] protected GridLayoutGroup gridLayoutGroup;


    [SerializeField] private Button classicThemeSelectButton;
    [SerializeField] private Button classicThemeSelectedButton;
    [SerializeField] private Button skyThemeSelectButton;
    [SerializeField] private Button skyThemeCostButton;
    [SerializeField] private Button skyThemeSelectedButton;
    
    [SerializeField] private Button candyThemeSelectButton;
    [SerializeField] private Button candyThemeCostButton;
    [SerializeField] private Button candyThemeSelectedButton;

    /// <summary>
    /// All cells in display order: balls, then blank padding, then colours; rebuilt on every Show.
    /// </summary>
    List<BottleShopItem> items;
    /// <summary>
    /// The cell whose buy button was tapped last; rewardButtonClick grants its reward to this cell.
    /// </summary>
    BottleShopItem clickedAdShopItem;
    bool isRewarded;
    /// <summary>
    /// Vertical offset of the colour section's title, computed in LoadShopItems from the ball and
    /// blank rows.
    /// </summary>
    float colorTitleTopMargin;
    private SceneSkinType mCurSelectedSkinType;

    /// <summary>
    /// Set when Show finds the current icon name is "title_icon"; Close then shows that icon again
    /// and clears the flag.
    /// </summary>
    public bool isBackToHome = false;
    public override void Show() {
        Debug.Log("+++InkBottlesShopDialog_Show");
        if (Evledex4Unity.Instance.curIconName.Equals("title_icon"))
        {
            isBackToHome = true;
        }
        if (AdVedioCallBack.Instance.HasGift())
        {
            Evledex4Unity.Instance.ShowVideoIcon("getRandomGift");
        }
        base.Show();

        LoadShopItems();
        UpdateAdsButtonStates();
        // Title positioning and the pause happen in a callback 0.01s later rather than straight
        // away; time scale 0 stops scaled gameplay while the shop is open.
        Timer.Schedule(0.01f, () =>
        {
            UpdateTitlePos();
            Time.timeScale = 0.0f;
        }, this);
        SetThemeUI();
    }

    private void OnDestroy()
    {
        Debug.Log("+++InkBottlesShopDialog_OnDestroy");
        // Restores normal time, which Close does not do itself.
        scrollRect.onValueChanged.RemoveAllListeners();
        Time.timeScale = 1.0f;
    }

    public override void Close()
    {
        Debug.Log("+++InkBottlesShopDialog_Close");
        // Hides the video icon, closes, plays the button sound, and restores the title icon only
        // when the shop was opened from there.
        Evledex4Unity.Instance.HiddenVideoIcon();
        base.Close();
        SoundHelper.Button();
        if (isBackToHome)
        {
            isBackToHome = false;
            Evledex4Unity.Instance.ShowVideoIcon("title_icon");
        }
    }

    void UpdateThemeInfo()
    {
        // Exactly one of the three themes is marked selected, matching the current skin.
        UpdateClassicThemeInfo(SceneSkinManager.Instance.CurrentSkinType == SceneSkinType.Default);
        UpdateSkyThemeInfo(SceneSkinManager.Instance.CurrentSkinType == SceneSkinType.Sky);
        UpdateCandyThemeInfo(SceneSkinManager.Instance.CurrentSkinType == SceneSkinType.Candy);
    }

    private void UpdateClassicThemeInfo(bool isSelected)
    {
        classicThemeSelectedButton.gameObject.SetActive(isSelected);
        classicThemeSelectButton.gameObject.SetActive(!isSelected);
    }
    
    private void UpdateSkyThemeInfo(bool isSelected)
    {
        // An unpaid theme shows only its cost button; a paid theme shows either the selected or
        // the select button, depending on isSelected.
        if (SceneSkinManager.Instance.IsPaidForSkin(SceneSkinType.Sky))
        {
            skyThemeSelectedButton.gameObject.SetActive(isSelected);
            skyThemeSelectButton.gameObject.SetActive(!isSelected);
            skyThemeCostButton.gameObject.SetActive(false);
        }
        else
        {
            skyThemeSelectedButton.gameObject.SetActive(false);
            skyThemeSelectButton.gameObject.SetActive(false);
            skyThemeCostButton.gameObject.SetActive(true);
        }
    }

    private void UpdateCandyThemeInfo(bool isSelected)
    {
        // Same rule as the sky theme.
        if (SceneSkinManager.Instance.IsPaidForSkin(SceneSkinType.Candy))
        {
            candyThemeSelectedButton.gameObject.SetActive(isSelected);
            candyThemeSelectButton.gameObject.SetActive(!isSelected);
            candyThemeCostButton.gameObject.SetActive(false);
        }
        else
        {
            candyThemeSelectedButton.gameObject.SetActive(false);
            candyThemeSelectButton.gameObject.SetActive(false);
            candyThemeCostButton.gameObject.SetActive(true);
        }
    }

    void LoadShopItems() {
        // Old cells are destroyed first so repeated Show calls don't duplicate them.
        if (items != null) {
            foreach (var item in items) {
                Destroy(item.gameObject);
            }
        }
        items = new List<BottleShopItem>();
        foreach (var info in BallManager.Instance.GetBallInfos()) {
            BottleShopItem shopItem = Instantiate(shopItemPrefab, scrollContent);
            shopItem.transform.SetParent(scrollContent);
            shopItem.SetBottleInfo(info);
            shopItem.OnBottleSelected = OnBottleSelected;
            shopItem.OnVideoButtonClick = OnVideoButtonClick;
            items.Add(shopItem);
        }
        // Pads the ball section so its cell count before the colours is even: 2 blanks for an even
        // ball count, 3 for odd, so 7 balls give 3 blanks and 10 cells.
        int blankCount = 2;
        if (items.Count % 2 != 0)
        {
            blankCount = 3;
        }
        for (int i = 0; i < blankCount; i++)
        {
            var blankItem = Instantiate(blankItemPrefab, scrollContent);
            blankItem.SetBottleInfo(new PropItem{IsPaid = false, CostCoin = 0, Type = PropItemType.Blank});
            items.Add(blankItem);
        }
        // Integer division counts rows of two: with 10 cells, a cell height of 300 and a spacing
        // of 20, the offset is (5 − 1) × 320 = 1280.
        colorTitleTopMargin = (items.Count / 2 - 1) * (gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y);
        foreach (var info in InkColorManager.Instance.GetBottleInfos()) {
            BottleShopItem shopItem = Instantiate(shopItemPrefab, scrollContent);
            shopItem.SetBottleInfo(info);
            shopItem.OnBottleSelected = OnBottleSelected;
            shopItem.OnVideoButtonClick = OnVideoButtonClick;
            items.Add(shopItem);
        }
        Debug.Log("+++InkBottlesShopDialog_LoadShopItems"+items.Count);
    }

    public void OnValueChanged(Vector2 value)
    {
        UpdateTitlePos();
    }

    void UpdateTitlePos()
    {
        // Titles follow the content's anchored y so they scroll with it, each lowered by its own
        // height plus fixed offsets; with contentY 0 and a theme container 200 high, the container
        // lands at y = −112.
        float contentY = scrollRect.content.anchoredPosition.y;
        float yPos = contentY - ThemeContainerRectTransform.rect.height / 2 - 12;
        ThemeContainerRectTransform.anchoredPosition = new Vector2(0, yPos);
        
        yPos = contentY - ballTitleRectTransform.rect.height / 2 - 800;
        ballTitleRectTransform.anchoredPosition = new Vector2(0, yPos);

        // The colour title also drops by colorTitleTopMargin, so it sits below however many ball
        // rows were built.
        yPos = contentY - colorTitleRectTransform.rect.height - 380 - 880 - colorTitleTopMargin;
        colorTitleRectTransform.anchoredPosition = new Vector2(0, yPos);
    }

    private void OnBottleSelected(BottleShopItem shopItem)
    {
        Debug.Log("+++InkBottlesShopDialog_OnBottleSelected"+shopItem.ToString());
        // Cells without item info, such as blanks, are ignored.
        if (shopItem.PropItemInfo == null) {
            return;
        }
        if (shopItem.PropItemInfo is InkBottleInfo) {
            InkColorManager.Instance.SelectColor(shopItem.GetColorType());
            Debug.Log("+++InkBottlesShopDialog_OnBottleSelected_GetColorType=="+shopItem.GetColorType());
            // Only cells of the same kind are re-marked, so choosing a colour leaves the ball
            // selection untouched and the reverse.
            foreach (BottleShopItem item in items) {
                if (item.PropItemInfo is InkBottleInfo) {
                    item.SetSelected(((InkBottleInfo)item.PropItemInfo).ColorType == shopItem.GetColorType());
                }
            }
            PlatformUtils.ReportRealTimeEvent("ink_bottles_shop",
                "selected_color", BottleShopItem.GetBottleSpriteName(shopItem.GetColorType()));
        } else if (shopItem.PropItemInfo is BallInfo) {
            // The ball branch mirrors the colour branch, selecting through BallManager and then
            // re-marking only ball cells.
            BallManager.Instance.SelectBall(shopItem.GetBallType(), false);
            Debug.Log("+++InkBottlesShopDialog_OnBottleSelected_GetBallType=="+shopItem.GetBallType());
            foreach (BottleShopItem item in items) {
                if (item.PropItemInfo is BallInfo) {
                    item.SetSelected(((BallInfo)item.PropItemInfo).Type == shopItem.GetBallType());
                }
            }
            PlatformUtils.ReportRealTimeEvent("ink_bottles_shop",
                "selected_ball", BallManager.Instance.GetBallSprite(shopItem.GetBallType()).name);
        }
    }

    private void OnVideoButtonClick(BottleShopItem shopItem)
    {
        Debug.Log("+++InkBottlesShopDialog_OnVideoButtonClick");
        // Stored even when the purchase fails, so rewardButtonClick can later act on this cell.
        clickedAdShopItem = shopItem;
        // Buys with coins: 900 coins and a cost of 800 deducts, marks the item paid, records it
        // with its manager and selects it, while 500 coins opens the coin shop and changes
        // nothing.
        if (GameRecord.CoinsVolume >= shopItem.PropItemInfo.CostCoin) {
            GameRecord.CostCoins(shopItem.PropItemInfo.CostCoin);
            clickedAdShopItem.OnPaid();

            if (shopItem.PropItemInfo is InkBottleInfo) {
                InkColorManager.Instance.PaidForColor(clickedAdShopItem.GetColorType());
            } else if (shopItem.PropItemInfo is BallInfo) {
                BallManager.Instance.PaidForBall(clickedAdShopItem.GetBallType());
            }
            OnBottleSelected(clickedAdShopItem);
        } else {
            ShopDialog.ShowDialog(true);
        }
    }

    void UpdateAdsButtonStates() {
        foreach (BottleShopItem item in this.items) {
            // Blank padding cells have no button to refresh.
            if (!item.IsBlankItem()) {
                item.UpdateVideoButton();
            }
        }
    }

    private void SetThemeUI()
    {
        UpdateThemeInfo();
        classicThemeSelectButton.onClick.AddListener(OnThemeClassicSelect);
        skyThemeSelectButton.onClick.AddListener(OnThemeSkySelect);
        candyThemeSelectButton.onClick.AddListener(OnThemeCandySelect);
        // Buy handlers are removed before they are added, so repeated Show calls leave a single
        // handler on each cost button.
        skyThemeCostButton.onClick.RemoveListener(OnBuySkyTheme);
        skyThemeCostButton.onClick.AddListener(OnBuySkyTheme);
        candyThemeCostButton.onClick.RemoveListener(OnBuyCandyTheme);
        candyThemeCostButton.onClick.AddListener(OnBuyCandyTheme);
    }
    
    private void OnThemeClassicSelect()
    {
        Debug.Log("+++InkBottlesShopDialog_OnThemeClassicSelect");
        SceneSkinManager.Instance.SelectSkin(SceneSkinType.Default, false);
        UpdateThemeInfo();
    }
    
    private void OnThemeSkySelect()
    {
        Debug.Log("+++InkBottlesShopDialog_OnThemeSkySelect");
        SceneSkinManager.Instance.SelectSkin(SceneSkinType.Sky, false);
        UpdateThemeInfo();
    }
    
    private void OnThemeCandySelect()
    {
        Debug.Log("+++InkBottlesShopDialog_OnThemeCandySelect");
        SceneSkinManager.Instance.SelectSkin(SceneSkinType.Candy, false);
        UpdateThemeInfo();
    }
    
    private void OnBuySkyTheme()
    {
        Debug.Log("+++InkBottlesShopDialog_OnBuySkyTheme");
        OnBuyTheme(SceneSkinType.Sky);
    }
    
    private void OnBuyCandyTheme()
    {
        Debug.Log("+++InkBottlesShopDialog_OnBuyCandyTheme");
        OnBuyTheme(SceneSkinType.Candy);
    }
    
    private void OnBuyTheme(SceneSkinType skinType)
    {
        Debug.Log("+++InkBottlesShopDialog_OnBuyTheme");
        // Every theme costs a fixed 2000 coins; on success the theme is selected, recorded as
        // paid, and the three rows are redrawn with it as the current one.
        if (GameRecord.CoinsVolume >= 2000f)
        {
            GameRecord.CostCoins(2000f);
            SceneSkinManager.Instance.SelectSkin(skinType, false);
            SceneSkinManager.Instance.PaidForSkin(skinType);
            UpdateClassicThemeInfo(skinType == SceneSkinType.Default);
            UpdateSkyThemeInfo(skinType == SceneSkinType.Sky);
            UpdateCandyThemeInfo(skinType == SceneSkinType.Candy);
        }
        else
        {
            ShopDialog.ShowDialog(true);
        }
    }
    public bool isfreeCandyTheme()
    {
        // True once the cost button is hidden, which UpdateCandyThemeInfo does only for a paid
        // theme; the value reflects the last UI refresh.
        return !candyThemeCostButton.gameObject.active;
    }
    public bool isfreeSkyThemeInfo()
    {
        return !skyThemeCostButton.gameObject.active;
    }
    public void rewardButtonClick(int rewardType,BallType ballType)
    {
        // Requires clickedAdShopItem from an earlier OnVideoButtonClick; reward type 1 unlocks its
        // colour, 2 unlocks ballType, and any other value only marks the cell paid and selects it.
        clickedAdShopItem.OnPaid();
        if (rewardType == 1)
        {
            InkColorManager.Instance.PaidForColor(clickedAdShopItem.GetColorType());
        }
        else if (rewardType == 2)
        {
            BallManager.Instance.PaidForBall(ballType);
        }
        OnBottleSelected(clickedAdShopItem);
    }

    private void Update()
    {
        // Polls a static flag and clears it before calling Show, so each set triggers one rebuild
        // and pause.
        if (AdVedioCallBack.watchAds)
        {
            AdVedioCallBack.watchAds = false;
            this.Show();
        }
    }
}
