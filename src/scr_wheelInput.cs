using UnityEngine;

/// <summary>
/// Spins the object with the smoothed horizontal axis. The angle is per frame, so the speed depends
/// on frame rate.
/// </summary>
public class scr_wheelInput : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        float horizVelocity = Input.GetAxis("Horizontal");

        if (horizVelocity > 0 || horizVelocity < 0)
        {
            transform.Rotate(0, horizVelocity, 0);
        }
    }
}
