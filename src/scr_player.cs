/*
 * Holds the player's stats and score, applies damage from Enemy and Mine triggers, and, once
 * health drops to zero, plays death effects and slows time. reset restores position, score, health
 * and time scale, and clears leftover Particle-tagged objects for a new game.
 */
using UnityEngine;
// Require components
[RequireComponent(typeof(scr_inputHandler))]


public class scr_player : MonoBehaviour
{
    public GameObject modelSub;
    public GameObject smokeParticle;
    public GameObject deathParticle;
    public AudioClip death;
    public AudioClip hit;
    public AudioSource deathSource;

    // Game Stats
    public bool canMove = false;
    /// <summary>
    /// Starting at 0 leaves the game manager in its game-over state until the first reset sets
    /// health to 10.
    /// </summary>
    public float health = 0.0f;
    public float speed = 5.0f;
    public float rotSpeed = 50.0f;
    public float fireDelay = 0.2f;

    //Setting up projectile prefab
    public Transform projectile;
    //Empty object to deploy projectile
    public Transform projSpawn;

    // Slow down time variable
    public float slowTime = 0.45f;
    public float Score = 0;

    // Death collision
    private void OnTriggerEnter(Collider other)
    {
        // Only the hit that takes the health to 0 or below kills.
        bool wasAlive = health > 0;
        if (other.CompareTag("Enemy"))
        {
            Debug.Log("Hit by enemy");
            deathSource.clip = hit;
            deathSource.Play();
            // From the reset value of 10, five enemy hits or two mine hits bring health to zero.
            health -= 2.0f;
            Instantiate(deathParticle, transform.position, transform.rotation, transform);
        }else if (other.CompareTag("Mine"))
        {
            health -= 5.0f;
        }

        //Death sound and distructions
        if (health <= 0 && wasAlive)
        {
            deathSource.clip = death;
            deathSource.Play();

            Debug.Log("You died! Press space to play again.");
            Instantiate(smokeParticle, transform.position, transform.rotation, transform);
            // slowTime stays in effect until reset sets timeScale back to 1.
            Time.timeScale = slowTime;
        }
    }

    public void addToScore(float amount)
    {
        Score += amount;
    }

    #region Resetting Player
    public void reset()
    {
        transform.position = new Vector3(0, 0, 0);
        Score = 0;
        health =  10.0f;
        canMove = true;
        Time.timeScale = 1.0f;

        // Objects found by this tag are destroyed, so effects from the last game don't carry over.
        GameObject[] particles = GameObject.FindGameObjectsWithTag("Particle");
        foreach(GameObject part in particles)
        {
            Destroy(part);
        }
    }
    #endregion

}
