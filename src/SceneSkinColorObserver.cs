/*
 * Tints this object's SpriteRenderer with SceneSkinManager's color for its ColorType, on Start and
 * after every OnSkinColorChanged, and unsubscribes when destroyed.
 */
using UnityEngine;

public class SceneSkinColorObserver : MonoBehaviour
{
    SceneSkinColorType colorType;
    SpriteRenderer spriteRenderer;

    public SceneSkinColorType ColorType
    {
        get
        {
            return colorType;
        }
        set
        {
            colorType = value;
        }
    }

    /// <summary>
    /// A ColorType set right after AddComponent, as GameSceneSkin does, is already in place when
    /// Start applies the first color.
    /// </summary>
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        
        ApplyColor();
        SceneSkinManager.Instance.OnSkinColorChanged += ApplyColor;
    }

    void OnDestroy()
    {
        SceneSkinManager.Instance.OnSkinColorChanged -= ApplyColor;
    }

    void ApplyColor()
    {
        if (spriteRenderer != null)
        {
            spriteRenderer.color = SceneSkinManager.Instance.GetColorByType(ColorType);
        }
    }
}
