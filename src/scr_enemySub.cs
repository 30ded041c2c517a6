/*
 * Steers a sub that chases the player only while inside discoverDistance, coasts to a halt once
 * the player leaves that range, and, when fully stopped, sweeps its heading back and forth around
 * its starting yaw. Start captures the sweep limits once, as the spawn rotation turned by plus and
 * minus scanAngle, and the TurningMode field remembers which limit the sub last reached. Any
 * trigger contact hides the model, disables the collider and destroys the object after deathTime.
 */
using UnityEngine;

public class scr_enemySub : MonoBehaviour
{
    #region Speed Variables
    public float accel;
    public float topSpeed;
    public float turnSpeed;
    #endregion

    #region Distance Variables
    public float discoverDistance;
    public float scanAngle;
    public float scanAccel;
    public float scanTopSpeed;
    #endregion

    #region Objects
    public GameObject model;
    public GameObject explosion;
    private GameObject Player;
    private Transform playerPos;
    #endregion

    #region Important Physics Objects
    private Rigidbody enemyRigidBody;
    private Collider capsuleCollider;
    #endregion

    #region Enemy Scanning Variables
    private Transform originalTrans;
    private Quaternion outerTurnL;
    private Quaternion outerTurnR;
    private TurningMode tm;
    private const float TURN_MARGIN = 10.0f;
    #endregion

    #region Death Variables
    public float deathTime = 1.5f;
    private AudioSource audioSource;
    #endregion


    // Start is called before the first frame update
    void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player");
        playerPos = Player.transform;
        enemyRigidBody = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();
        capsuleCollider = GetComponent<CapsuleCollider>();
        // Stores a reference to this Transform, so it follows the sub as it turns; the two limit
        // rotations below are computed from it at Start and kept as values.
        originalTrans = this.transform;
        outerTurnL = originalTrans.rotation;
        outerTurnL *= Quaternion.Euler(0, scanAngle, 0);
        outerTurnR = originalTrans.rotation;
        outerTurnR *= Quaternion.Euler(0, -scanAngle, 0);
        tm = TurningMode.FIRST;
    }

    // Update is called once per frame
    void Update()
    {
        playerPos = Player.transform;
        // Set up movement
        Move();
        //Set up raycast
        RaycastHit hit;
        Ray forwardRay = new Ray(transform.position, transform.forward);
        // See if raycast hit target
        if (Physics.Raycast(forwardRay, out hit, discoverDistance))
        {
            if (hit.collider.tag == "Player")
            {
            }
        }
    }

    private void Move()
    {
        // forwardForce is scaled by accel below and added only while speed is under topSpeed, so
        // speed is capped by skipping pushes rather than by clamping velocity.
        Vector3 forwardForce = transform.forward.normalized;
        //See if player is within distance to pursue
        if (Mathf.Abs(Vector3.Distance(transform.position, playerPos.position)) < discoverDistance)
        {
            // Pursue player
            Quaternion rotGoal = Quaternion.LookRotation(playerPos.transform.position - transform.position);
            // Slerp by turnSpeed * deltaTime turns a fraction of the remaining angle each frame,
            // so the turn slows as the sub lines up with the player.
            transform.rotation = Quaternion.Slerp(transform.rotation, rotGoal, turnSpeed * Time.deltaTime);
            // Create a vector to move foward
            forwardForce.Scale(new Vector3(accel, accel, accel));
            // Check to see if out of range
            if (Mathf.Abs(Vector3.Distance(transform.position, playerPos.position)) < discoverDistance / 0.9)
            {
                // Move if not at top speed
                if (enemyRigidBody.velocity.magnitude < topSpeed)
                    enemyRigidBody.AddForce(forwardForce);
            }
        }
        //Out of range stop moving
        else if (enemyRigidBody.velocity != Vector3.zero)
        {
            // Slow to stop
            enemyRigidBody.velocity = Vector3.Slerp(enemyRigidBody.velocity, Vector3.zero, Time.deltaTime * turnSpeed);
        }
        else
        { 
            // Is idle
            IdleMovement();
        }
    }

    /// <summary>
    /// Move calls this only once velocity equals zero. Within TURN_MARGIN degrees of the left
    /// limit, the mode flips to RIGHT and negative torque turns the sub back; near the right limit
    /// it flips to LEFT. The != checks stop a limit from re-triggering while the sub is still
    /// inside its margin, so the torque branch can carry it out. Torque is added only while angular
    /// speed is below scanTopSpeed.
    /// </summary>
    private void IdleMovement()
    {
        // Check to see if scanning directions
        if(Mathf.Abs(Mathf.DeltaAngle(enemyRigidBody.rotation.eulerAngles.y, outerTurnL.eulerAngles.y)) < TURN_MARGIN && tm != TurningMode.RIGHT)
        {
            tm = TurningMode.RIGHT;
        }
        else if(Mathf.Abs(Mathf.DeltaAngle(enemyRigidBody.rotation.eulerAngles.y, outerTurnR.eulerAngles.y)) < TURN_MARGIN && tm != TurningMode.LEFT)
        {
            tm = TurningMode.LEFT;
        }
        else
        {
            // Turn right
            if(tm == TurningMode.LEFT || tm == TurningMode.FIRST)
            {
                if (enemyRigidBody.angularVelocity.y < scanTopSpeed)
                    enemyRigidBody.AddTorque(0, Time.deltaTime * scanAccel, 0);
            }
            // Turn left
            else if(tm == TurningMode.RIGHT)
            {
                if (enemyRigidBody.angularVelocity.y > -scanTopSpeed)
                    enemyRigidBody.AddTorque(0, -Time.deltaTime * scanAccel, 0);
            }
        }
    }
    /// <summary>
    /// Reacts to any trigger, with no tag check; disabling the collider keeps the sub from reacting
    /// again during the deathTime delay.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        // Play death sound
        audioSource.Play();
        // Hide model
        model.SetActive(false);
        capsuleCollider.enabled = false;
        // Explotion effect
        Instantiate(explosion, transform.position, transform.rotation, transform);

        // Kill the enemy
        Destroy(this.gameObject, deathTime);
    }

    private enum TurningMode
    {
        LEFT,
        RIGHT,
        /// <summary>
        /// FIRST is the state before either limit is reached and turns the same way as LEFT.
        /// </summary>
        FIRST
    }
}
