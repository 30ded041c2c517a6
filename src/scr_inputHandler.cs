/*
 * Reads keyboard input each frame and passes it to the sibling rotation, mover and weapon
 * components. Escape always quits; turning, thrusting, braking and firing happen only while the
 * player can move and has health above zero.
 */
using UnityEngine;
// Require components
[RequireComponent(typeof(scr_rbMover))]
[RequireComponent(typeof(scr_rotation))]

public class scr_inputHandler : MonoBehaviour
{
    private scr_rbMover mover;
    private scr_player player;
    private scr_weapon weapon;
    private scr_rotation rotator;

    private float upTime = 0.0f;

    void Start()
    {
        mover = GetComponentInChildren<scr_rbMover>();
        player = GetComponent<scr_player>();
        weapon = GetComponent<scr_weapon>();
        rotator = GetComponent<scr_rotation>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        if (player.canMove && player.health > 0)
        {
            checkMovement();
            checkBreaks();
            checkFire();
        }
    }

    private void checkMovement()
    {
        // Scaled by deltaTime, so the turn and thrust per second don't vary with frame rate.
        float horizVelocity = Input.GetAxisRaw("Horizontal") * Time.deltaTime;
        float vertVelocity = Input.GetAxisRaw("Vertical") * Time.deltaTime;

        if (horizVelocity > 0 || horizVelocity < 0)
        {
            // With rotSpeed 50 and the axis held at 1, this yaws 50 degrees per second.
            rotator.rotate(horizVelocity * player.rotSpeed);
        }

        if (vertVelocity > 0 || vertVelocity < 0)
        {
            mover.move(vertVelocity, player.speed);
        }
    }

    private void checkBreaks()
    {
        // Space also starts a new game in scr_gameManager, but this check runs only while the
        // player is alive.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            mover.stop();
        }
    }

    private void checkFire()
    {
        upTime += Time.deltaTime;
        // upTime grows only while input is enabled; with fireDelay 0.2, at most about five shots
        // per second are possible.
        if (Input.GetKeyDown(KeyCode.F) && upTime > player.fireDelay)
        {
            weapon.spawnProjectile(player.projectile, player.projSpawn);
            upTime = 0;
        }
    }
}
