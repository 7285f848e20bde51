using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Added to the EventSystem by pages with scrolling lists of buttons: raises the drag threshold to
/// a physical distance, so that a tap with a small slip on a dense screen still counts as a click.
/// </summary>
public class DragThresholdUtil : MonoBehaviour
{
    // Pixels at 160 dpi.
    private const int BaseThreshold = 5;

    void Start()
    {
        EventSystem eventSystem = GetComponent<EventSystem>();
        if (eventSystem != null)
        {
            eventSystem.pixelDragThreshold = Mathf.Max(eventSystem.pixelDragThreshold, (int)(BaseThreshold * Screen.dpi / 160f));
        }
    }
}
