using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on the win page's reward button and reports each press with the gift the button carries
/// (the page tells it the gift when it dresses the button for one, e.g. a skin to try).
/// </summary>
[RequireComponent(typeof(Button))]
public class VideoButtonObserver : MonoBehaviour
{
    private GiftType giftType = GiftType.None;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnButtonClicked);
    }

    public void SetGiftType(GiftType type)
    {
        giftType = type;
    }

    private void OnButtonClicked()
    {
        PlatformUtils.ReportEvent("video_button", "click", WinPageDialog.GetLogTag(giftType));
    }
}
