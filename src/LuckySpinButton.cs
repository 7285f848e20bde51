using UnityEngine;

/// <summary>
/// The lucky-wheel icon on the win page's reward button: while looping it turns on unscaled time;
/// Stop halts it and sets it back upright.
/// </summary>
public class LuckySpinButton : MonoBehaviour
{
    [SerializeField]
    private Transform wheel;

    // Degrees per second, clockwise.
    private const float Speed = 180f;

    private bool isLoop;

    public void SetLoop(bool loop)
    {
        isLoop = loop;
    }

    public void Stop()
    {
        isLoop = false;
        wheel.localEulerAngles = Vector3.zero;
    }

    void Update()
    {
        if (isLoop)
        {
            wheel.Rotate(0f, 0f, -Speed * Time.unscaledDeltaTime);
        }
    }
}
