/*
 * Pulses the reward image between 110% and normal size, 0.8 s each way, forever and on unscaled
 * time, and starts the optional particle effect. StopAnim kills the pulse, destroys the particle
 * component and stops the shine's RotateAnimation.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class RewardImageAnim : MonoBehaviour
{
	[SerializeField]
	protected ParticleSystem particle;
	[SerializeField]
	private Image shineImage;
	[SerializeField]
	private Image image;

	private Sequence sequence;

	void Start ()
	{
		sequence = DG.Tweening.DOTween.Sequence();
		sequence.Append(image.transform.DOScale(Vector3.one * 1.1f, 0.8f));
		sequence.Append(image.transform.DOScale(Vector3.one * 1, 0.8f));
		sequence.SetLoops(-1);
		sequence.SetUpdate(true);

		sequence.Play();

		if (particle != null)
		{
			particle.gameObject.SetActive(true);
			particle.Play();
		}
	}

	public void StopAnim()
	{
		if (sequence != null)
		{
			// Kill(false) stops the pulse where it is without jumping to its end scale.
			sequence.Kill(false);
		}
		if (particle != null)
		{
			GameObject.Destroy(particle);
		}

		if (shineImage)
		{
			var rotateAnim = shineImage.GetComponent<RotateAnimation>();
			if (rotateAnim)
			{
				rotateAnim.StopAnim();
			}
		}
	}
}
