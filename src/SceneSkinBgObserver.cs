/*
 * Keeps this object's SpriteRenderer showing the current skin background, applying it on Start and
 * again on every OnSkinBgChanged until the object is destroyed. For the Sky and Candy skins it
 * also spawns a sliced themed background child from Prefabs/Background, scaled to the screen's
 * aspect ratio. The Default skin hides that child.
 */
using UnityEngine;

public class SceneSkinBgObserver : MonoBehaviour
{
    SpriteRenderer spriteRenderer;
    GameObject themedBg;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        ApplyBg();
        SceneSkinManager.Instance.OnSkinBgChanged += ApplyBg;
    }

    void OnDestroy()
    {
        SceneSkinManager.Instance.OnSkinBgChanged -= ApplyBg;
    }

    void ApplyBg()
    {
        Debug.Log("+++ SceneSkinBgObserver_ApplyBg");
        Evledex4Unity.Instance.ShowBanner("8");
        if (spriteRenderer != null)
        {
            float sizeRate = 0.5625f;
            float screenRate = (float)Screen.width / Screen.height;
            spriteRenderer.sprite = SceneSkinManager.Instance.CurrentColorBgSprite;
            if (SceneSkinManager.Instance.CurrentSkinType == SceneSkinType.Sky ||
                SceneSkinManager.Instance.CurrentSkinType == SceneSkinType.Candy)
            {
                // The previous themed child is destroyed first, so repeated skin changes leave
                // only one instance.
                if (themedBg != null)
                {
                    Destroy(themedBg);
                }
                SpriteRenderer themedBgRenderer = (UnityEngine.GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Background"), gameObject.transform)).GetComponent<SpriteRenderer>();
                themedBg = themedBgRenderer.gameObject;
                themedBgRenderer.sortingOrder = 10;
                themedBgRenderer.drawMode = SpriteDrawMode.Sliced;
                float balanceRate;
                // balanceRate compares the screen aspect with 9:16 (0.5625) and is never above 1.
                // A 1080x2340 screen gives 0.4615/0.5625 ≈ 0.82, so the size is about 8.86 x
                // 15.75. A 1536x2048 screen gives 0.5625/0.75 = 0.75, so the size is 8.1 x 14.4.
                if (sizeRate < screenRate)
                {
                    balanceRate = sizeRate / screenRate;
                }
                else
                {
                    balanceRate = screenRate / sizeRate;
                }

                themedBgRenderer.size = new Vector2(balanceRate * 10.8f, balanceRate * 19.2f);
                themedBgRenderer.sprite = SceneSkinManager.Instance.CurrentBgSprite;
            }
            else if(SceneSkinType.Default == SceneSkinManager.Instance.CurrentSkinType)
            {
                // Default only deactivates the child; a later Sky or Candy change destroys it and
                // spawns a new one.
                GameObject bg = themedBg;
                if(bg) {
                    bg.SetActive(false);
                }
            }
        }
    }
}
