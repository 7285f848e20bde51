/*
 * Serves as the base for page scripts. It limits input to one touch, routes the Escape key (the
 * back button) to OnBackPressed, provides slide helpers for page transitions, and saves GameRecord
 * when the app is paused. Subclasses that override Awake or Update must call the base versions to
 * keep this behavior.
 */
using UnityEngine;
using DG.Tweening;

public class BasePageController : MonoBehaviour {

    protected virtual void Awake() {
        
        Input.multiTouchEnabled = false; // only allow a single touch
    }


    protected virtual void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            OnBackPressed();
        }
    }

    protected virtual void OnBackPressed() {
        Debug.Log("+++BasePageController_OnBackPressed");
        // Back handling runs in a fixed order: close an open dialog, then try the page's
        // HandleBackEvent, then quit on the home scene (after storing a welcome-back value) or go
        // back elsewhere. The first step that handles the event stops the rest.
        if (Dialog.TryCloseDialog()) {
            return;
        }

        if (HandleBackEvent()) {
            return;
        }

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals(UserStrategy.GetHomeSceneName())) {
            PlatformUtils.SetNextWelcomeBackMaxFans(WelcomeBackStageDialog.ConvertHeartsAmountToString(WelcomeBackStageDialog.GetWelcomeBackMaxRewardHearts()));
            Application.Quit();
        } else {
            SceneNavigator.GoBack();
        }
    }

    /// <summary>
    /// Slides the leftover transition canvas's RawImage by distance over the page transition time
    /// and destroys the canvas when the tween ends. Returns false without tweening if the canvas is
    /// not found.
    /// </summary>
    protected bool MoveAwayTransitionImage(float distance) {
        var transitionObjectPath = "TransitionCanvas(Clone)";
        var transitionObject = GameObject.Find(transitionObjectPath);

        if (transitionObject == null) {
            return false;
        }

        var image = transitionObject.transform.Find("RawImage").GetComponent<UnityEngine.UI.RawImage>();
        if (image == null) {
            return false;
        }

        image.transform.DOMoveX(image.transform.position.x + distance, TransitionHelper.PageTransitionDuration).OnComplete(()=>{
            Object.Destroy(transitionObject);
        });

        return true;
    }

    /// <summary>
    /// Shifts the object left by distance at once, then tweens it back to where it started, so it
    /// slides in from the left. For example, x=500 with distance 300 starts at 200 and ends at 500.
    /// Objects that are not found are left alone.
    /// </summary>
    protected void MoveIn(string path, int distance) {
        var obj = GameObject.Find(path);
        if (obj != null) {
            Vector2 position = obj.transform.position;
            position.x += -distance;
            obj.transform.position = position;

            obj.transform.DOMoveX(position.x + distance, TransitionHelper.PageTransitionDuration);
        }
    }

    /// <summary>
    /// 处理返回按钮事件
    /// </summary>
    /// <returns>
    /// 若处理了返回事件，则返回true；否则返回false
    /// </returns>
    protected virtual bool HandleBackEvent() {
        return false;
    }
    /// <summary>
    /// Saves only when the app goes to the background; resuming does nothing.
    /// </summary>
    protected virtual void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            GameRecord.Save();
        }
    }
}
