/*
 * After each wait of interval seconds, the object wobbles on Z through 15, -12, 9 and -6 degrees
 * and settles at zero, 0.2 s per step. The wait and wobble then repeat forever.
 */
using UnityEngine;
using DG.Tweening;

public class ShakeAnimation : MonoBehaviour
{
	public float interval = 10;

	private void Start()
	{
		var seq = DOTween.Sequence();
		seq.AppendInterval(interval);
		seq.Append(transform.DOLocalRotate(new Vector3(0 , 0 , 15) , 0.2f , RotateMode.Fast));
		seq.Append(transform.DOLocalRotate(new Vector3(0 , 0 ,- 12) , 0.2f , RotateMode.Fast));
		seq.Append(transform.DOLocalRotate(new Vector3(0 , 0 , 9) , 0.2f , RotateMode.Fast));
		seq.Append(transform.DOLocalRotate(new Vector3(0 , 0 , -6) , 0.2f , RotateMode.Fast));
		seq.Append(transform.DOLocalRotate(new Vector3(0 , 0 , 0) , 0.2f , RotateMode.Fast));
		seq.SetLoops(-1);
	}
}
