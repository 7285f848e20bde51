/*
 * Moves a 2D body between its start height and a point distance above or below it, at speed.
 * Velocity is held at zero until timeInterval real-time seconds have passed since Start, or since
 * the body was last found at or beyond its start height.
 */
using UnityEngine;

public class VerticalRelativeIntervalTranslate : MonoBehaviour {

	public float distance;
	public float timeInterval;
	public bool upDirect;
	public float speed = 5;
	
	private float originY;
	private int direction = 1;
	private float lastTime;
	
	// Use this for initialization
	void Start () {
		originY = transform.position.y;
		lastTime = Time.realtimeSinceStartup;
		direction = upDirect ? 1 : -1;
	}
	
	void FixedUpdate () {
		float deltaTime = Time.realtimeSinceStartup - lastTime;
		if(deltaTime < timeInterval)
		{
			gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0 , 0 );
			return;
		}
		// Example: upDirect, start y 0, distance 2, speed 5. The body rises at 5 units/s until y
		// reaches 2, then falls back toward 0.
		if(upDirect)
		{
			if(transform.position.y >= originY + distance)
			{
				direction = -1;
			}
			else if(transform.position.y <= originY)
			{
				lastTime = Time.realtimeSinceStartup;
				direction = 1;
			}
			gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0 , speed * direction);
		}
		else
		{
			if(transform.position.y <= originY - distance )
			{
				direction = 1;
			}
			else if(transform.position.y >= originY )
			{
				lastTime = Time.realtimeSinceStartup;
				direction = -1;
			}
			gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0 , speed * direction);
		}
	}
}
