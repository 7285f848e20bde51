using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The challenge target: it comes in from one side of the screen (InitPosition, Show), takes one
/// hit of the ball on one of its parts, and leaves the way it came (Hide).
/// </summary>
public class ChallengeItem : MonoBehaviour
{
    public enum DirectionType
    {
        Left,
        Right,
    }

    private const float ShowDuration = 0.5f;
    private const float HideDuration = 0.3f;

    [SerializeField]
    private Obstacle head;
    [SerializeField]
    private Obstacle pole;
    [SerializeField]
    private Obstacle body;

    private Vector3 outsidePosition;
    private Vector3 targetPosition;
    private Tween moveTween;

    /// <summary>
    /// Set by the ball on its first hit, so that the other parts score no more.
    /// </summary>
    public bool AlreadyHit { get; set; }

    private void Awake()
    {
        head.part = Obstacle.Part.Head;
        pole.part = Obstacle.Part.PolePoint;
        body.part = Obstacle.Part.Body;
    }

    public void InitPosition(DirectionType direction, Vector3 from, Vector3 to)
    {
        outsidePosition = from;
        targetPosition = to;
        transform.position = from;

        // The target faces the middle of the screen: mirrored when it stands on the right.
        var scale = transform.localScale;
        scale.x = Mathf.Abs(scale.x) * (direction == DirectionType.Left ? 1 : -1);
        transform.localScale = scale;
    }

    public void Show()
    {
        AlreadyHit = false;
        moveTween = transform.DOMove(targetPosition, ShowDuration).SetEase(Ease.OutBack);
    }

    public void Hide(Action onHidden)
    {
        moveTween.Kill();
        moveTween = transform.DOMove(outsidePosition, HideDuration).SetEase(Ease.InBack).OnComplete(() =>
        {
            Destroy(gameObject);
            if (onHidden != null)
            {
                onHidden();
            }
        });
    }
}
