/*
 * Pushes the ball sideways whenever it lands on Ground, and tells HomeController that the launch
 * animation is over once it reaches Finish.
 */
using UnityEngine;

public class HomeBall : MonoBehaviour {

    private void OnCollisionEnter2D(Collision2D other) {
        if (other.gameObject.CompareTag("Ground")) {
            GetComponent<Rigidbody2D>().AddForce(new Vector2(20000f, 0));
        } else if (other.gameObject.CompareTag("Finish")) {
            HomeController.Instance.OnLaunchAnimationFinished();
        }
    }
}
