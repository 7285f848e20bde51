/*
 * On Start, walks the hierarchy under the scene object named Level and attaches a
 * SceneSkinColorObserver to each skinnable sprite, so that sprite follows later skin color
 * changes. The walk skips the whole subtree of any object tagged Player, Finish, HiddenDanger or
 * Danger, and leaves out objects that carry a Bounce component. Each observer is typed as a
 * dynamic or static obstacle from its Rigidbody2D.
 */
using UnityEngine;
using Shapes2D;

public class GameSceneSkin : MonoBehaviour
{
    void Start()
    {
        ApplyGameSceneColor();
    }


    void ApplyGameSceneColor()
    {
        // With no Level object in the scene, nothing is tinted.
        if(null != GameObject.Find("Level")) {
            SetChildrenColorObserver(GameObject.Find("Level").transform);
        }
    }

    void SetChildrenColorObserver(Transform parent)
    {
        foreach (Transform child in parent)
        {
            // The tag check comes before the recursive call, so descendants of a skipped object
            // are never visited.
            if (child.gameObject.CompareTag("Player") || child.gameObject.CompareTag("Finish") ||
                child.gameObject.CompareTag("HiddenDanger") || child.gameObject.CompareTag("Danger"))
            {
                continue;
            }

            // Recursing before the sprite checks means children of an object with no sprite are
            // still reached.
            SetChildrenColorObserver(child);

            SpriteRenderer spriteRenderer = child.gameObject.GetComponent<SpriteRenderer>();
            if (spriteRenderer == null || spriteRenderer.sprite == null)
            {
                continue;
            }
            if (child.gameObject.GetComponent<Bounce>() != null)
            {
                continue;
            }
            string spriteName = spriteRenderer.sprite.name;
            if (spriteName == "Circle" || spriteName == "Diamond" || spriteName == "Hexagon" || spriteName == "Polygon"
                || spriteName == "Square" || spriteName == "Triangle")
            {
                AddColorObserver(child.gameObject);
            }
            else
            {
                Shape shape = child.gameObject.GetComponent<Shape>();
                if (shape == null)
                {
                    continue;
                }
                // A sprite with any other name is only skinned if it has a Shape, whose fill is
                // set to white before the observer is added.
                shape.settings.fillColor = Color.white;

                AddColorObserver(child.gameObject);
            }
        }
    }

    void AddColorObserver(GameObject child)
    {
        SceneSkinColorType colorType = SceneSkinColorType.StaticObstacle;
        Rigidbody2D rigidbody2D = child.GetComponent<Rigidbody2D>();
        // Only a Dynamic body counts as moving; a Kinematic or Static body, or no Rigidbody2D at
        // all, gives StaticObstacle.
        if (rigidbody2D != null && rigidbody2D.bodyType == RigidbodyType2D.Dynamic)
        {
            colorType = SceneSkinColorType.DynamicObstacle;
        }

        SceneSkinColorObserver observer = child.AddComponent<SceneSkinColorObserver>();
        observer.ColorType = colorType;
    }
}
