/*
 * While shown, a second camera follows the pointer and renders into a square screen region under a
 * border object placed 3 units above the pointer. The "show_magnify" and "hide_magnify" events
 * switch the border, the camera and the showing flag together. The square's pixel size is measured
 * once at start. The lens camera's zoom is set from the main camera.
 */
using System;
using UnityEngine;
using static Reg;

// Copy the mouse position to a magnify lens; draws it at a magnified size.
public class MagnifyGlass : MonoBehaviour
{
    private bool mShowing;

    public Camera magnifyCamera; // assign the camera in the inspector, test potential bug with Camera.main

    public GameObject magnifyBorders;
    public GameObject parent; // the parent gameobject, turn "off" by default, pretty useful if ur not sure how big the "screenshot" is gonna be. =P
    private float magnifySize;

    private Vector3 mousePos;

    void Start()
    {
        // convert rectangle to screen dimensions to update the magnify lens size
        InitMagnifyCamera();
        EventDispatcher.AddEventListener<AppEvent>("show_magnify", ShowMagnify);
        EventDispatcher.AddEventListener<AppEvent>("hide_magnify", HideMagnify);
    }

    void OnDestroy()
    {
        EventDispatcher.RemoveEventListener<AppEvent>("show_magnify", ShowMagnify);
        EventDispatcher.RemoveEventListener<AppEvent>("hide_magnify", HideMagnify);
    }

    private void ShowMagnify(AppEvent eve)
    {
        magnifyBorders.SetActive(true);
        magnifyCamera.gameObject.SetActive(true);
        mShowing = true;
    }

    private void HideMagnify(AppEvent eve)
    {
        magnifyBorders.SetActive(false);
        magnifyCamera.gameObject.SetActive(false);
        mShowing = false;
    }

    void Update()
    {
        if (mShowing)
        {
            mousePos = GetWorldPosition(Input.mousePosition);
            magnifyCamera.transform.position = mousePos;
            Vector3 targetPosition = new Vector3(mousePos.x, mousePos.y + 3f, 0);
            magnifyBorders.transform.position = targetPosition;
            // The rect's lower-left corner sits 1.24 units below and left of the border center.
            // This matches the half-width used in InitMagnifyCamera, so the rect lines up with the
            // square measured there.
            Vector3 sp = GetScreenPosition(new Vector3(targetPosition.x - 1.24f, targetPosition.y - 1.24f, 0));
            magnifyCamera.pixelRect = new Rect(sp.x, sp.y, magnifySize, magnifySize);
            // parent is switched on every frame while shown; hiding does not switch it off again.
            parent.SetActive(true);
        }
    }

    private void InitMagnifyCamera()
    {
        Vector3 leftTop = magnifyBorders.transform.position;
        Vector3 sp1 = GetScreenPosition(new Vector3(leftTop.x - 1.24f, leftTop.y - 1.24f, 0));
        Vector3 sp2 = GetScreenPosition(new Vector3(leftTop.x + 1.24f, leftTop.y + 1.24f, 0));
        // The size is the screen width of a 2.48-unit square. It is measured only once, so later
        // resolution or zoom changes do not resize the lens.
        magnifySize = Math.Abs(sp2.x - sp1.x);
        if (Camera.main.orthographic)
        {
            magnifyCamera.orthographic = true;
            // An orthographic size of one fifteenth shows a fifteenth of the height, about 15
            // times magnified. The perspective branch uses a tenth of the main field of view
            // instead.
            magnifyCamera.orthographicSize = Camera.main.orthographicSize / 15;
        }
        else
        {
            magnifyCamera.orthographic = false;
            magnifyCamera.fieldOfView = Camera.main.fieldOfView / 10;
        }
    }

    public Vector3 GetWorldPosition(Vector3 screenPos)
    {
        Vector3 pos;
        if (Camera.main.orthographic)
        {
            pos = Camera.main.ScreenToWorldPoint(screenPos);
            // z is set to the main camera's own depth, so the lens camera stays in the same plane
            // as the main camera.
            pos.z = Camera.main.transform.position.z;
        }
        else
        {
            pos = Camera.main.ScreenToWorldPoint(
                new Vector3(screenPos.x, screenPos.y, Camera.main.transform.position.z));
            pos.x *= -1;
            pos.y *= -1;
        }

        return pos;
    }

    public Vector3 GetScreenPosition(Vector3 worldPos)
    {
        return Camera.main.WorldToScreenPoint(worldPos);
    }
}
