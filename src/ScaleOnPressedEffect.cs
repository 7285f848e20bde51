/*
 * While pressed, the control grows to 110% of the scale it had on Awake. On release or pointer
 * exit it returns to that scale, each change taking 0.1 s on unscaled time.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScaleOnPressedEffect : MonoBehaviour, IPointerDownHandler , IPointerUpHandler , IPointerExitHandler {

	Vector3 scale;

	void Awake () {
		scale = transform.localScale;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		transform.DOScale(1.1f * scale, 0.1f).SetUpdate(true);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		transform.DOScale(scale , 0.1f).SetUpdate(true);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		transform.DOScale(scale , 0.1f).SetUpdate(true);
	}

	bool OnHandleNextChapterButtonClicked()
	{
		Button but = GetNextChapterButton();
		// Returns true only when an object named NextChapterButton exists, has a Button, and that
		// Button is not interactable.
		if(but != null && but.interactable == false)
			return true;
		return false;
	}

	Button GetNextChapterButton()
	{
		GameObject obj = GameObject.Find("NextChapterButton");
		if (obj != null)
			return obj.GetComponent<Button> ();
		return null;

	}
	
}
