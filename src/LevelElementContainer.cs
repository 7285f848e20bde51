using UnityEngine;

/// <summary>
/// A grid cell of the level list: holds the level element bound to it while its row is visible.
/// </summary>
public class LevelElementContainer : MonoBehaviour
{
    public LevelElement Element { get; set; }
}
