/*
 * Loops forever: snaps local X to from, slides to to over duration, then holds for two seconds
 * before snapping back.
 */
using UnityEngine;
using DG.Tweening;

public class MoveHorizontal : MonoBehaviour
{
	public float from;
	public float to;
	public float duration = 0.3f;

	void Start()
	{
		var seq = DOTween.Sequence();
		seq.Append(transform.DOLocalMoveX(from , 0));
		seq.Append(transform.DOLocalMoveX(to , duration));
		seq.AppendInterval(2);
		seq.SetLoops(-1);
	}
}
