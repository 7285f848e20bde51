/*
 * Draws a thin black closed outline of a unit square centered on the object. It is drawn in local
 * space, so it follows the object's position, rotation and scale.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class DrawRectOutline : MonoBehaviour
{
    private LineRenderer lineRenderer;

    void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
        // The corners run counter-clockwise from bottom-right. Loop joins the last corner back to
        // the first, so four points give four edges.
        Vector3[] lrPositions = {new Vector3(0.5f, -0.5f, 0), new Vector3(0.5f, 0.5f, 0),
 new Vector3(-0.5f, 0.5f, 0), new Vector3(-0.5f, -0.5f, 0)};

        lineRenderer.positionCount = lrPositions.Length;
        lineRenderer.sortingOrder = 1;
        lineRenderer.positionCount = lrPositions.Length;

        lineRenderer.SetPositions(lrPositions);
        lineRenderer.startWidth = 0.05f;
        lineRenderer.endWidth = 0.05f;
        lineRenderer.startColor = Color.black;
        lineRenderer.endColor = Color.black;
        lineRenderer.loop = true;
        lineRenderer.useWorldSpace = false;
    }
}
