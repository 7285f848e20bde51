/*
 * Spins the object about its forward axis at speed degrees per real-time second, so time scale has
 * no effect. The spin runs until StopAnim sets the cancel flag.
 */
using UnityEngine;

public class RotateAnimation : MonoBehaviour {

	public float speed = -75f;
	private float lastTime;
	private bool isCanceled = false;

	// Use this for initialization
	void Start () {

		lastTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (isCanceled)
		{
			return;
		}
		float deltaTime = Time.realtimeSinceStartup - lastTime;
		transform.Rotate(transform.forward * (deltaTime * speed));
		lastTime = Time.realtimeSinceStartup;
	}

	public void StopAnim()
	{
		isCanceled = true;
	}
}
