/*
 * Shows 0 to 3 stars by turning on each star whose position is at most starCount. For example, 2
 * shows star1 and star2, 0 or less shows none, and anything above 3 shows all three.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStar : MonoBehaviour
{
	[SerializeField]
	private Image star1;
	[SerializeField]
	private Image star2;
	[SerializeField]
	private Image star3;

	public void SetStarCount(int starCount)
	{
		star1.gameObject.SetActive(starCount >= 1);
		star2.gameObject.SetActive(starCount >= 2);
		star3.gameObject.SetActive(starCount >= 3);
	}
}
