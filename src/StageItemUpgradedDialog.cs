/*
 * Shows a paused, pop-in reward dialog whose image or prefab, title, description and button label
 * come from StageItemUpgradedDialogContext. Pressing the button runs the context's callback and
 * then closes, which sets timeScale back to 1; if the dialog is destroyed without Close, OnDestroy
 * does that instead.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StageItemUpgradedDialogContext : DialogContext {
    public GameObject imagePrefab;
    public Sprite imageSprite;
    public string title;
    public string name;
    public string buttonName;
    public float Scale;
    public System.Action onButtonClick;
    
    /// <summary>
    /// Short form: the image scale is 1 and buttonName stays null, so the button keeps the text it
    /// already has.
    /// </summary>
    public StageItemUpgradedDialogContext(GameObject prefab, Sprite image, string title, string name, System.Action onButtonClick, string from = null) : base(from) {
        this.imagePrefab = prefab;
        this.imageSprite = image;
        this.title = title;
        this.name = name;
        this.onButtonClick = onButtonClick;
        this.Scale = 1;
    }
    
    /// <summary>
    /// Full form with a button label and imageScale, which multiplies the sprite's native size.
    /// </summary>
    public StageItemUpgradedDialogContext(GameObject prefab, Sprite image, string title, string name, string buttonName, System.Action onButtonClick, float imageScale, string from = null) : base(from) {
        this.imagePrefab = prefab;
        this.imageSprite = image;
        this.buttonName = buttonName;
        this.Scale = imageScale;
        this.title = title;
        this.name = name;
        this.onButtonClick = onButtonClick;
    }
}
public class StageItemUpgradedDialog : Dialog<StageItemUpgradedDialogContext> {
    [SerializeField]
    public Transform dialogContainer;
    [SerializeField]
    public GameObject center;
        
    [SerializeField]
    public Image image;
    [SerializeField]
    public Text titleText;
    [SerializeField]
    public Text descText;
    [SerializeField]
    public Text buttonText;

    private Sequence tweener;

    /// <summary>
    /// Cleared by Close, which resumes time itself, so OnDestroy resets timeScale only when the
    /// dialog is destroyed some other way.
    /// </summary>
    private bool resumeGameOnDestroy = true;

    public override void Show() {
        base.Show();
        DialogAnim();
        Setup();

        Time.timeScale = 0;
    }

    public override void Close() {
        // Kills the pop-in tween, which may still be running if the dialog closes early.
        tweener.Kill();
        tweener = null;
        Time.timeScale = 1;
        resumeGameOnDestroy = false;
        base.Close();
    }

    private void OnDestroy() {
        if (resumeGameOnDestroy) {
            Time.timeScale = 1;
        }
    }

    private void DialogAnim() {
        dialogContainer.localScale = Vector3.forward;
        this.tweener = DOTween.Sequence();
        tweener.Append(dialogContainer.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        tweener.SetUpdate(true);
    }
  
    private void Setup() {
        if (dialogContext.imageSprite != null) {
            this.image.sprite = dialogContext.imageSprite;
            this.image.SetNativeSize();

            // Scales the native size, e.g. a 100x80 sprite with Scale 2 becomes 200x160.
            if (dialogContext.Scale != 1) {
                var rt = image.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(rt.sizeDelta.x * dialogContext.Scale, rt.sizeDelta.y * dialogContext.Scale);
            }
           
            this.image.gameObject.SetActive(true);
        }else {
            this.image.gameObject.SetActive(false);
        }

        if(dialogContext.imagePrefab != null) {
            fixPrefab();
        }

        // Null strings leave the texts already in the dialog.
        if (dialogContext.title != null) {
            this.titleText.text = dialogContext.title;
        }

        if (dialogContext.name != null) {
            this.descText.text = dialogContext.name;
        }
    
        if (dialogContext.buttonName != null) {
            this.buttonText.text = dialogContext.buttonName;
        }
    }

    /// <summary>
    /// Instantiates the prefab under center, enlarges it 100 times on every axis and sorts its
    /// sprites from the canvas order. The root renderer and the first child renderer both get the
    /// canvas order, and later direct children count up, so with order 10 the children get 10, 11,
    /// 12. Only direct children are visited.
    /// </summary>
    private void fixPrefab() {

        GameObject instance = Instantiate(dialogContext.imagePrefab, this.center.transform);
        Vector3 scale = instance.transform.localScale;
        scale.x *= 100;
        scale.y *= 100;
        scale.z *= 100;
        instance.transform.localScale = scale;

        int baseOrder = this.GetComponent<Canvas>().sortingOrder;
        SpriteRenderer mainSprite = instance.GetComponent<SpriteRenderer>();
        if (mainSprite != null) {
            mainSprite.sortingOrder = baseOrder;
        }
        foreach (Transform child in instance.transform) {
            SpriteRenderer childSprite = child.GetComponent<SpriteRenderer>();
            if (childSprite != null) {
                childSprite.sortingOrder = baseOrder;
                baseOrder++;
            }
        }
    }

    public void OnButtonClicked() {
        // The callback runs before Close, so it still sees timeScale at 0.
        if(dialogContext.onButtonClick != null) {
            dialogContext.onButtonClick();
        }
        Close();
    }
}
