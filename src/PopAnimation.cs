/*
 * Pops the object in. It sits at zero scale until Start, then grows to 110% of scaleValue after
 * delayTime and settles back to scaleValue.
 */
using UnityEngine;
using DG.Tweening;

public class PopAnimation : MonoBehaviour {

	public float startScale;
	public float duration = 0.2f;
	public float delayTime = 0.4f;
	public float scaleValue = 1f;

	void Awake()
	{
		gameObject.transform.localScale = Vector3.zero;
	}

	void Start () {
		gameObject.transform.localScale = new Vector3(startScale , startScale , 1);
		gameObject.transform.DOScale(new Vector3(scaleValue , scaleValue , 1) * 1.1f , duration).SetDelay(delayTime).OnComplete(() => {
			// Settling takes 1.5 times duration, which is 0.3 s with the default of 0.2.
			gameObject.transform.DOScale(new Vector3(scaleValue , scaleValue , 1) , duration * 3 / 2);
		});
	}
}
