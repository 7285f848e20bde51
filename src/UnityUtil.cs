/*
 * Sets only the alpha of a UI Graphic or SpriteRenderer colour: Color is a struct, so it is
 * copied, edited and assigned back.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers over Unity components.
/// </summary>
public static class UnityUtil
{
    public static void SetAlpha(Graphic graphic, float alpha)
    {
        Color color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    public static void SetAlpha(SpriteRenderer renderer, float alpha)
    {
        Color color = renderer.color;
        color.a = alpha;
        renderer.color = color;
    }
}
