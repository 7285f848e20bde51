using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Page transitions: puts up the transition canvas (its RawImage holds the old page, which the new
/// page slides away), loads the scene, and clears the canvas if no page took it away.
/// </summary>
public class TransitionHelper : MonoBehaviour
{
    public const float PageTransitionDuration = 0.3f;

    private static TransitionHelper instance;
    private bool isAnimating;

    public static TransitionHelper Instance
    {
        get
        {
            if (instance == null)
            {
                var obj = new GameObject("TransitionHelper");
                DontDestroyOnLoad(obj);
                instance = obj.AddComponent<TransitionHelper>();
            }
            return instance;
        }
    }

    public bool IsTransitionAnimating()
    {
        return isAnimating;
    }

    public void DoTransition(string sceneName, bool forward)
    {
        Debug.Log("+++ TransitionHelper.DoTransition: " + sceneName + (forward ? " forward" : " back"));
        isAnimating = true;
        var canvas = Instantiate(Resources.Load<GameObject>("TransitionCanvas"));
        DontDestroyOnLoad(canvas);
        StartCoroutine(Transit(sceneName, canvas));
    }

    private IEnumerator Transit(string sceneName, GameObject canvas)
    {
        SceneManager.LoadScene(sceneName);
        yield return null;
        isAnimating = false;
        yield return new WaitForSecondsRealtime(PageTransitionDuration * 2);
        if (canvas != null)
        {
            Destroy(canvas);
        }
    }
}
