/*
 * Each frame, while the joint is longer than 0.005 and has a connected body, a black world-space
 * line is drawn from this object to the connected anchor. The line object and its material are
 * made the first time they are needed and are destroyed with this component.
 */
using UnityEngine;

[RequireComponent(typeof(DistanceJoint2D))]
public class DrawDistanceLine : MonoBehaviour
{
    private DistanceJoint2D joint;
    private LineRenderer lineRenderer;

    void Awake()
    {
        joint = GetComponent<DistanceJoint2D>();
    }

    void OnDestroy()
    {
        if (lineRenderer != null)
        {
            Destroy(lineRenderer.material);
            Destroy(lineRenderer.gameObject);
        }
    }

    void Update()
    {
        // When this check fails, the line is not hidden and stays where it was last drawn.
        if (joint.distance > 0.005f && joint.connectedBody != null)
        {
            if (lineRenderer == null)
            {
                lineRenderer = new GameObject("Line").AddComponent<LineRenderer>();
                lineRenderer.material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
                lineRenderer.SetWidth(0.05f, 0.05f);
                lineRenderer.SetColors(Color.black, Color.black);
                lineRenderer.useWorldSpace = true;
            }

            Vector2 p1 = transform.position;
            Vector2 p2 = joint.connectedBody.position + joint.connectedAnchor;

            lineRenderer.SetVertexCount(2);
            lineRenderer.SetPosition(0, p1);
            lineRenderer.SetPosition(1, p2);
        }
    }
}
