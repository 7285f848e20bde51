/*
 * Plays a one-time spotlight reveal. SetupMask finds the level's focus by child name, spawns the
 * mask prefab, and passes it the focus and the hint button shadow, which stays hidden until the
 * reveal ends. On the next physics step the star cutout is centred on the focus and grows, then
 * the foreground fades. Finally the mask hides itself and shows the shadow again.
 */
using UnityEngine;
using DG.Tweening;

public class LevelSceneMaskAnim : MonoBehaviour
{
	Transform starMask;
	Transform maskForeground;
	Transform targetTransform;
	Transform navBarHintMask;

	public static void SetupMask(Transform parentTransform , GameObject levelObj , GameObject levelUI)
	{
		// Names are tried in this order and the first match wins; if none is found, no mask is
		// spawned.
		Transform target = levelObj.transform.Find("Target");
		if(target == null)
		{
			target = levelObj.transform.Find("Target(Clone)");
		}
		if(target == null)
		{
			target = levelObj.transform.Find("Stickman");
		}
		if(target == null)
		{
			target = levelObj.transform.Find("Portal");
		}
		if(target != null)
		{
			var maskPrefab = Resources.Load<GameObject>("Prefabs/LevelSceneMask");
			if(maskPrefab != null)
			{
				GameObject levelSceneMask = GameObject.Instantiate(maskPrefab , parentTransform);
				if(levelSceneMask != null)
				{
					Transform navBarHintMask = null;
					if(levelUI != null)
					{
						navBarHintMask = levelUI.transform.Find("NavBar/HintButton/ShadowMask");
					}
					levelSceneMask.GetComponent<LevelSceneMaskAnim>().SetTargetTransform(target , navBarHintMask);
				}
			}
		}
	}

	void FixedUpdate()
	{
		StartAnim();
	}

	void StartAnim()
	{
		if(targetTransform == null)
		{
			return;
		}
		starMask = transform.Find("StarMask");
		maskForeground = transform.Find("MaskForeground");
		starMask.position = targetTransform.position;

		if(starMask != null)
		{
			float starMaskScale;
			// Visible height is twice the orthographic size. Example: size 5 on a 1080x1920
			// portrait screen gives height 10 and a cutout scale of 10/5*2 = 4.
			float cameraHeight = Camera.main.orthographicSize * 2;
			float cameraWidth = cameraHeight / Screen.height * Screen.width;
			if(Screen.height > Screen.width)
			{
				starMaskScale = cameraHeight / 5 * 2;
			}
			else
			{
				starMaskScale = cameraWidth / 4 * 2;
			}
			
			var sequence = DOTween.Sequence();
			sequence.SetUpdate(true);
			sequence.AppendInterval(0.1f);
			sequence.Append(starMask.DOScale(starMaskScale , 1).SetEase(Ease.InOutCirc));
			sequence.Append(maskForeground.GetComponent<SpriteRenderer>().DOFade(0.1f , 0.15f).SetEase(Ease.InOutCirc));
			sequence.OnComplete(() => {
				transform.gameObject.SetActive(false);
				if(navBarHintMask != null)
				{
					navBarHintMask.gameObject.SetActive(true);
				}
			});
		}
		// Clearing the target turns later physics steps into no-ops, so each SetTargetTransform
		// call starts exactly one reveal.
		targetTransform = null;
	}

	public void SetTargetTransform(Transform target , Transform hintMask)
	{
		targetTransform = target;
		navBarHintMask = hintMask;
		if(navBarHintMask != null)
		{
			navBarHintMask.gameObject.SetActive(false);
		}
	}

	void TestAnim()
	{
		Timer.Schedule(1 , () => {
			starMask.DOMoveX(10 , 1).SetEase(Ease.InOutCirc).OnComplete(() => {
				starMask.DOMoveX(0 , 0);
				TestAnim();
			});
		} , this);
	}
}
