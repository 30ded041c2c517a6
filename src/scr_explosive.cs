/*
 * Makes a mine that, on Start, faces the player and is launched toward it once at speed through
 * VelocityChange. Any trigger contact counts it off the manager's remaining mines and scores value
 * only when the contact is a PlayerWeapon. The mine is then hidden and destroyed after deathTime.
 */
using UnityEngine;

public class scr_explosive : MonoBehaviour
{
    private AudioSource audioSource;
    public GameObject model;
    public GameObject explosion;
    private Collider sphereCollider;

    private Rigidbody rb;
    private scr_player player;
    private scr_gameManager manager;

    #region Vars
    public float value = 5.0f;
    public float deathTime = 1.5f;
    public float speed = 5.0f;

    #endregion

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        sphereCollider = GetComponent<SphereCollider>();
        manager = FindObjectOfType<scr_gameManager>();
        rb = GetComponent<Rigidbody>();
        player = FindObjectOfType<scr_player>();
        transform.LookAt(player.transform);

        rb.AddForce(transform.forward * speed,ForceMode.VelocityChange);
    }

    private void OnTriggerEnter(Collider other)
    {
        manager.tempMineCount--;
        if (other.CompareTag("PlayerWeapon"))
        {
            player.addToScore(value);
        }

        // Play death sound
        audioSource.Play();
        // Hide model
        model.SetActive(false);
        // Disabling the collider stops further triggers, so the mine count is lowered only once.
        sphereCollider.enabled = false;
        // Explotion effect
        Instantiate(explosion, transform.position, transform.rotation, transform);

        // Kill the enemy
        Destroy(this.gameObject, deathTime);
    }
}
