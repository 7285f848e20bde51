using UnityEngine;

/// <summary>
/// Shows a hint path as a dotted line: a copy of the dot at evenly spaced points along the path,
/// under the given parent (the hint's SensitiveZone, so the dots go with it).
/// </summary>
public class PathPlacer : MonoBehaviour
{
    [SerializeField]
    private GameObject dot;
    [SerializeField]
    private float spacing = 0.3f;
    [SerializeField]
    private float resolution = 1f;

    public void RenderPath(PathCreator path, Transform parent)
    {
        Vector2[] points = path.pathInfo.CalculateEvenlySpacedPoints(spacing, resolution);
        foreach (Vector2 point in points)
        {
            GameObject hintDot = dot != null ? Instantiate(dot) : new GameObject();
            hintDot.name = "HintDot";
            hintDot.transform.SetParent(parent);
            hintDot.transform.position = point;
            hintDot.SetActive(true);
        }
        Debug.Log("+++ PathPlacer rendered " + points.Length + " hint dots");
    }
}
