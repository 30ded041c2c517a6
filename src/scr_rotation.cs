/*
 * Yaws the object about its local Y axis by the given degrees.
 */
using UnityEngine;

public class scr_rotation : MonoBehaviour
{
    public void rotate(float _direction)
    {
        transform.Rotate(new Vector3(0, _direction, 0));
    }
}
