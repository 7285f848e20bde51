using UnityEngine;

/// <summary>
/// A grid cell of the limited level list: holds the small level element bound to it while visible.
/// </summary>
public class LevelElementContainerSmall : MonoBehaviour
{
    public LevelElementSmall Element { get; set; }
}
