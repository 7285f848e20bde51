/*
 * Every interval seconds, switches this object between a red "Danger" state and a teal "Ground"
 * state; contact code elsewhere reacts to the tag.
 */
using UnityEngine;

public class DangerChangeable : MonoBehaviour
{
    private float time;
    private bool isDanger;

    private Color dangerColor = new Color();
    private Color groundColor = new Color();

    [SerializeField]
    private float interval = 2f;

    void Start()
    {
        ColorUtility.TryParseHtmlString("#E24C4C", out dangerColor);
        ColorUtility.TryParseHtmlString("#89C4BB", out groundColor);
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;

        // The first switch, after one interval, makes it dangerous. Until then the sprite keeps
        // its own color and tag.
        if (time > interval)
        {
            isDanger = !isDanger;
            ChangeState();

            time -= interval;
        }
    }

    private void ChangeState()
    {
        var render = GetComponent<SpriteRenderer>();
        if (isDanger)
        {
            render.color = dangerColor;
            gameObject.tag = "Danger";
        }
        else
        {
            render.color = groundColor;
            gameObject.tag = "Ground";
        }
    }
}
