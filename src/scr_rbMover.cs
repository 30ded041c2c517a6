/*
 * Adds an instant velocity change along the Rigidbody's forward axis, scaled by input and a tenth
 * of speed, and can zero its velocity.
 */
using UnityEngine;
using UnityEngine.UI;

public class scr_rbMover : MonoBehaviour {
	Rigidbody rb;

	void Start () {
		rb = GetComponent<Rigidbody>();
	}

	public void move(float _rawMove, float _speed) {
        _speed = _speed * .1f;

        Vector3 movement = rb.transform.forward.normalized;
        movement.Scale(new Vector3(_rawMove, _rawMove, _rawMove));
        movement.Scale(new Vector3(_speed, _speed, _speed));
        // Example: input 1 and speed 5 add 0.5 units per second forward on each call.
        rb.AddForce(movement, ForceMode.VelocityChange);
	}

    public void stop()
    {
        rb.velocity = new Vector3(0, 0, 0);
    }
}
