using UnityEngine;

public class scr_weapon : MonoBehaviour
{
    // Function to spawn a bullet
    public void spawnProjectile(Transform _proj, Transform _spawn)
    {
        Instantiate(_proj, _spawn.position, _spawn.rotation);
    }
}
