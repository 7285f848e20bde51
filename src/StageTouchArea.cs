using UnityEngine;

/// <summary>
/// Turns taps on the stage into the stage's touch events. Every tap (touch or mouse down inside
/// the stage area while no dialog is open) sends "stage_touch_per"; taps less than RUN_GAP apart
/// make a run: every COUNT_UP_STEP taps of a run send "stage_touch_count_up" (the crowd cheers up)
/// and the run's COUNT_REACH_1-th tap sends "stage_touch_count_reach_1" (the big cheer).
/// </summary>
public class StageTouchArea : MonoBehaviour
{
    private const float RUN_GAP = 1f;
    private const int COUNT_UP_STEP = 5;
    private const int COUNT_REACH_1 = 20;

    // The part of the screen the stage is drawn on, in viewport units (0..1, origin bottom left).
    [SerializeField]
    private Rect stageArea = new Rect(0f, 0.3f, 1f, 0.55f);

    private int runCount;
    private float lastTapTime;

    void Update()
    {
        Vector2 position;
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase != TouchPhase.Began)
            {
                return;
            }
            position = touch.position;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            position = Input.mousePosition;
        }
        else
        {
            return;
        }

        if (!IsInStageArea(position) || FindObjectOfType<Dialog>() != null)
        {
            return;
        }
        OnTap();
    }

    private bool IsInStageArea(Vector2 position)
    {
        float x = position.x / Screen.width;
        float y = position.y / Screen.height;
        return x >= stageArea.xMin && x <= stageArea.xMax && y >= stageArea.yMin && y <= stageArea.yMax;
    }

    private void OnTap()
    {
        float now = Time.realtimeSinceStartup;
        runCount = runCount > 0 && now - lastTapTime <= RUN_GAP ? runCount + 1 : 1;
        lastTapTime = now;

        Reg.EventDispatcher.DispatchEvent("stage_touch_per");
        if (runCount % COUNT_UP_STEP == 0)
        {
            Reg.EventDispatcher.DispatchEvent("stage_touch_count_up");
        }
        if (runCount == COUNT_REACH_1)
        {
            Reg.EventDispatcher.DispatchEvent("stage_touch_count_reach_1");
        }
    }
}
