/*
 * Animates a star. Start records its position and runs an entrance that drops it to 0.1 scale and,
 * 0.3 s later, bounces it to full size. StayingAnim then loops a breathing scale and bob. WinAnim
 * finds named children, shrinks the star, flares the light circle and centre, and bursts the win
 * particles.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StarAnimations : MonoBehaviour {

	private float lastTime;
	private bool isCanceled = false;
	private Vector3 initPosition;
	private Vector3 endPosition;
	private float animDuration = 1.2f;
	private float animMoveDistance = -0.16f;
	private float animScale = 1.1f;
	
	Sequence tweenSequence;
	// Use this for initialization
	void Start () {
		initPosition = transform.position;
		// Subtracting the negative distance raises the end point: a start y of 2.0 gives an end y
		// of 2.16.
		endPosition = new Vector3(initPosition.x , initPosition.y  - animMoveDistance, initPosition.z);
		StartPlayingAnim();
	}
	
	public void StartPlayingAnim()
	{
		transform.DOScale(0.1f, 0f);
		Timer.Schedule(0.3f, () => {
			var sequence = DOTween.Sequence();
			sequence.Append(transform.DOScale(1f, 0.5f).SetEase(Ease.OutBounce));
			sequence.OnComplete(() => StayingAnim());
		}, this);
	}
	
	public void StayingAnim()
	{
		tweenSequence = DOTween.Sequence();
		// Each half scales and moves together over 1.2 s, first to 110% and up, then back, so one
		// loop lasts 2.4 s on unscaled time.
		tweenSequence.Append(transform.DOScale(animScale, animDuration));
		tweenSequence.Join(transform.DOMove(endPosition, animDuration));
		tweenSequence.Append(transform.DOScale(1f, animDuration));
		tweenSequence.Join(transform.DOMove(initPosition, animDuration));
		tweenSequence.SetUpdate(true);
		tweenSequence.SetLoops(-1);
	}
	
	public void WinAnim()
	{
		Transform starTransform = null;
		Transform circleTransform = null;
		Transform centerTransform = null;
		Transform winTransform = null;
		// Only direct children are searched, by exact name; if a name appears twice, the last
		// match wins.
		foreach(Transform t in transform)
		{
			if(t.name.Equals("Star"))
			{
				starTransform = t;
			}
			else if(t.name.Equals("LightCircle"))
			{
				circleTransform = t;
			}
			else if(t.name.Equals("LightCenter"))
			{
				centerTransform = t;
			}
			else if(t.name.Equals("WinEffect"))
			{
				winTransform = t;
			}
		}
		var sequence = DOTween.Sequence();
		sequence.Append(starTransform.DOScale(0f , 0.2f).SetEase(Ease.Flash));
		sequence.Append(circleTransform.DOScale(1.8f , 0.25f).SetEase(Ease.OutExpo));
		sequence.Join(circleTransform.GetComponent<SpriteRenderer>().DOFade(0.2f , 0.25f).SetEase(Ease.OutExpo));
		sequence.Join(centerTransform.DOScale(1.5f , 0.25f).SetEase(Ease.OutExpo));
		// The particles start 0.02 s into the sequence and are stopped 1.8 s after that.
		sequence.InsertCallback(0.02f, () => {
				var winParticle = winTransform.gameObject.GetComponent<ParticleSystem>();
				winParticle.Play();
				Timer.Schedule(1.8f, () =>
				{
					winParticle.Stop();
				}, this);
			});
		sequence.OnComplete(() => {
			starTransform.gameObject.SetActive(false);
			circleTransform.gameObject.SetActive(false);
			centerTransform.gameObject.SetActive(false);
		});
	}
}
