/*
 * Tilts the pen with line length: over each 2 units its target angle rises from 5 to 35 degrees,
 * then jumps back.
 */
using UnityEngine;
using DG.Tweening;

public class Pen : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    public void UpdateLineLength(float length)
    {
        float init_angle = 20;
        float phase = length / 2f % 1;
        float angle = phase * 30 - 15 + init_angle;

        transform.DORotate(new Vector3(0, 0, angle), 0.1f);
    }
}
