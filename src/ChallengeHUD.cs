using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenge scene's HUD canvas (with a CanvasScaler and a "NavBar" child, where touches do not
/// launch the ball): the widgets ChallengeController drives.
/// </summary>
public class ChallengeHUD : MonoBehaviour
{
    public TimerProgress timerProgress;
    public HeartProgress heartProgress;
    public Text titleText;
    public Text scoreText;
    public Text scoreAdditionText;
    public Text scoreStatusText;
    public GameObject guideObject;
    public Image shopButtonRedDot;
    public Button restartButton;
    public Button pauseButton;
    public Button shopEntryButton;
}
