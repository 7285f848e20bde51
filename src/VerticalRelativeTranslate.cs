/*
 * Bounces a 2D body between offsets min and max from its start height at speed, reversing once a
 * bound is reached. Example: start y 3, min -1 and max 2 give a range of 2 to 5.
 */
using UnityEngine;

public class VerticalRelativeTranslate : MonoBehaviour {

	
	public float max;
	public float min;
	public float speed = 5;

	private float originY;
	private int direction = 1;
	
	// Use this for initialization
	void Start () {
		originY = transform.position.y;
	}
	
	void FixedUpdate () {
		if(transform.position.y <= originY + min)
		{
			direction = 1;
		}
		else if(transform.position.y >= originY + max)
		{
			direction = -1;
		}
		gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0 , speed * direction);
	}
}
