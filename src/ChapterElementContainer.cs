using UnityEngine;

/// <summary>
/// A grid cell of the chapter list: holds the chapter element bound to it while its row is visible.
/// </summary>
public class ChapterElementContainer : MonoBehaviour
{
    public ChapterElement Element { get; set; }
}
