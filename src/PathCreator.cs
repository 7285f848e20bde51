using UnityEngine;

/// <summary>
/// A level's hint path. GameController turns each one into a SensitiveZone when the hint is shown.
/// A path left without points gets a single arc around the object.
/// </summary>
public class PathCreator : MonoBehaviour
{
    public PathInfo pathInfo;

    void Awake()
    {
        if (pathInfo == null || pathInfo.NumSegments == 0)
        {
            pathInfo = new PathInfo(transform.position);
        }
    }
}
