/*
 * Drives a ranged enemy that each frame re-reads the player's position. Within minimumDistance it
 * stops and shoots; otherwise it turns and pushes toward the player. Shots are gated by
 * fireCooldown, and while approaching, the enemy halts once every stopCooldown seconds. Each
 * PlayerWeapon trigger costs one health; at zero the enemy stops acting, lowers the manager's
 * remaining sub count, and hides itself before being destroyed.
 */
using UnityEngine;

public class scr_enemy : MonoBehaviour
{
    #region Stats
    public float health = 3.0f;
    public float minimumDistance = 5.0f;
    public float speed = 0.065f;
    public float fireCooldown = 3.0f;
    public float stopCooldown = 5.0f;
    private bool dead = false;
    #endregion

    #region Stuff
    public GameObject model;
    public AudioClip hit;
    public AudioClip death;
    public GameObject explosion;

    public Transform projectile;
    public Transform projectileSpawn;

    private scr_gameManager manager;
    private AudioSource audioSource;
    private Transform playerPos;
    private scr_player player;
    private Rigidbody rb;
    private CapsuleCollider myColl;
    #endregion

    #region Time Variables
    private float fireUpTime = 0.0f;
    private float stopUpTime = 0.0f;
    #endregion

    private float distance = 0.0f;
    // Start is called before the first frame update
    void Start()
    {
        player = FindObjectOfType<scr_player>();
        rb = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();
        myColl = GetComponent<CapsuleCollider>();
        manager = FindObjectOfType<scr_gameManager>();
    }

    void Update()
    {
        if (!dead)
        {
            // Must run before withinRange and fireAtTarget, since it sets playerPos and distance,
            // which both read.
            updateTarget();
            addToTimers();
            
            if (withinRange())
            {
                fireAtTarget();
            }else
            {
                moveToTarget();
            }
        }
    }

    private void addToTimers()
    {
        fireUpTime += Time.deltaTime;
        stopUpTime += Time.deltaTime;
    }

    private bool readyToFire()
    {
        if(fireUpTime > fireCooldown)
        {
            return true;
        }
        return false;
    }

    private void fireAtTarget()
    {
        // Velocity is zeroed every frame while in range, so the enemy holds position while
        // shooting; it turns to face the player only on frames when it does not fire.
        rb.velocity = Vector3.zero;
        if (readyToFire())
        {
            Instantiate(projectile, projectileSpawn.position, projectileSpawn.rotation);
            Debug.Log("I am firing at ze player!@!!");
            fireUpTime = 0.0f;
        }else
        {
            transform.LookAt(playerPos);
        }
    }

    private void moveToTarget()
    {
        Debug.Log("I am moving towards target");
        if(stopUpTime > stopCooldown)
        {
            rb.velocity = Vector3.zero;
            stopUpTime = 0.0f;
        }else
        {
            transform.LookAt(playerPos);
            // VelocityChange ignores mass and adds speed * 0.1 to velocity every frame, e.g.
            // 0.0065 with the default speed, so the push builds up over many frames until the stop
            // timer zeroes it.
            rb.AddForce(transform.forward.normalized * speed * 0.1f, ForceMode.VelocityChange);
        }
    }

    private void updateTarget()
    {
        playerPos = player.transform;
        distance = Vector3.Distance(transform.position, playerPos.position);
    }

    private bool withinRange()
    {
        if(distance <= minimumDistance)
        {
            return true;
        }
        return false;
    }

    private void takeDamage()
    {
        health -= 1.0f;
        audioSource.clip = hit;
        audioSource.Play();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("PlayerWeapon"))
        {
            takeDamage();
            if (health <= 0)
            {
                dead = true;
                // The dead flag blocks further AI, and disabling the collider stops later
                // triggers, so this count is lowered only once per enemy.
                manager.tempSubCount--;
                myColl.enabled = false;
                model.SetActive(false);

                audioSource.clip = death;
                audioSource.Play();

                Instantiate(explosion, transform.position, transform.rotation, transform);

                Debug.Log("I am le dead");
                // The 1.5 second delay lets the death clip and the explosion, which is parented to
                // this object, play before all of them are removed together.
                Destroy(this.gameObject, 1.5f);
            }
        }
    }
}
