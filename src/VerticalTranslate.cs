/*
 * Bounces a 2D body between the absolute world heights min and max at speed, reversing when either
 * bound is reached or passed.
 */
using UnityEngine;

public class VerticalTranslate : MonoBehaviour {

	public float max;
	public float min;
	public float speed = 5;
	
	private int direction = 1;
	
	void FixedUpdate () {
		if(transform.position.y <= min)
		{
			direction = 1;
		}
		else if(transform.position.y >= max)
		{
			direction = -1;
		}
		gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0 , speed * direction);
	}
}
