/*
 * Stamps in the watch-video panel. StartAnim hides it at zero scale and zero alpha, then
 * StampPanel shrinks it from 6x to normal size while fading it in over 0.2 s. The come-in sound
 * plays at 0.06 s and the stamp sound at 0.2 s.
 */
using UnityEngine;
using DG.Tweening;

public class WinPageAnim : MonoBehaviour {
	[SerializeField]
	protected GameObject watchVideoPanel;

	void Awake()
	{
	}

	void Start ()
	{
	}
	
	public void StartAnim(int starsCount)
	{
		watchVideoPanel.transform.localScale = Vector3.zero;
		watchVideoPanel.GetComponent<CanvasGroup>().alpha = 0;

		Timer.Schedule(0 , () =>
		{
			StampPanel();
		} , this);

	}

	void StampPanel()
	{
		watchVideoPanel.transform.localScale = new Vector3(6 , 6, 6);
		float duration = 0.2f;
		var ease = Ease.InOutCirc;
		var sequence = DOTween.Sequence();
		sequence.Append(watchVideoPanel.transform.DOScale(Vector3.one * 1, duration).SetEase(ease));
		sequence.Join(watchVideoPanel.GetComponent<CanvasGroup>().DOFade(1, duration).SetEase(ease));

		Timer.Schedule(0.06f , () => {
			SoundHelper.CardComeIn();
		} , this);

		Timer.Schedule(0.2f , () => {
			SoundHelper.CardStamp();
		} , this);
	}
}
