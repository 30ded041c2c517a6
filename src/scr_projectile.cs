/*
 * Launches its object with a single impulse along its forward direction, with the vertical part
 * zeroed and scaled by speed, and destroys it on any trigger contact.
 */
using UnityEngine;

public class scr_projectile : MonoBehaviour
{
    private Rigidbody rb;
    public float speed;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        Vector3 forwardForce = rb.transform.forward.normalized;
        forwardForce.Scale(new Vector3(speed, 0, speed));
        rb.AddForce(forwardForce, ForceMode.Impulse);
    }

    private void OnTriggerEnter(Collider other)
    {
        Destroy(this.gameObject);
    }
}
