using UnityEngine;

public class DangerChangeable : MonoBehaviour
{
    private float time;
    private bool isDanger;

    private Color color1 = new Color();
    private Color color2 = new Color();

    [SerializeField]
    private float interval = 2f;

    void Start()
    {
        ColorUtility.TryParseHtmlString("#E24C4C", out color1);
        ColorUtility.TryParseHtmlString("#89C4BB", out color2);
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;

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
            render.color = color1;
            gameObject.tag = "Danger";
        }
        else
        {
            render.color = color2;
            gameObject.tag = "Ground";
        }
    }
}
