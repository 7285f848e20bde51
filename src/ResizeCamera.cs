/*
 * Sets the orthographic size so the visible width matches a 9:16 screen at size 9.6, then stores
 * the half extents in Reg.ScreenSize.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ResizeCamera : MonoBehaviour {
    Camera myCamera;

private void Awake(){
        myCamera = GetComponent<Camera>();
        float desiredRatio = 9 / 16f;
        float currentRatio = (float) Screen.width / Screen.height;
        // A 1080×2400 screen has ratio 0.45, which gives 0.5625/0.45×9.6 = 12.
        myCamera.orthographicSize = (desiredRatio / currentRatio) * 9.6f;
        Reg.ScreenSize = new Vector2(myCamera.orthographicSize * currentRatio, myCamera.orthographicSize);
    }

}
