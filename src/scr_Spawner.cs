/*
 * Runs two independent timed spawn queues, one for mines and one for enemy subs, which the game
 * manager fills through startSpawningMines and startSpawningSubs. Each frame Update advances both
 * timers. When a queue is active and its cooldown has passed, it instantiates one prefab at a
 * random spawn point, as a child of this object, and lowers the remaining count by one. destroyAll
 * and stopSpawning let the manager clear the scene and halt the queues on reset.
 */
using UnityEngine;

public class scr_Spawner : MonoBehaviour
{
    #region Time Stuff
    [SerializeField]
    private float mineUpTime = 0.0f;
    [SerializeField]
    private float subUpTime = 0.0f;
    public float mineCooldown = 0.5f;
    public float subCooldown = 3.0f;
    #endregion

    #region Important Objects + Vars
    public Transform[] SpawnerArray;
    public GameObject Mine;
    public GameObject enemySub;

    public int numberOfMines = 0;
    public int numberOfSubs = 0;

    public bool finishedSpawningMines = true;
    public bool finishedSpawningSubs = true;
#endregion


    // Update is called once per frame
    void Update()
    {
        mineUpTime += Time.deltaTime;
        subUpTime += Time.deltaTime;

        // The count drops before the spawn, so a queue started with 3 spawns three objects, the
        // third on the frame the count reaches 0 and the queue is marked finished.
        if(mineUpTime > mineCooldown && !finishedSpawningMines)
        {
            numberOfMines--;
            if(numberOfMines <= 0)
            {
                finishedSpawningMines = true;
            }
            mineUpTime = 0;
            spawnMine();
        }

        if(subUpTime > subCooldown && !finishedSpawningSubs)
        {
            numberOfSubs--;
            if (numberOfSubs <= 0)
            {
                finishedSpawningSubs = true;
            }
            subUpTime = 0;
            spawnSub();
        }
    }

    private void spawnMine()
    {
        // Any of the spawn points.
        int randomIndex = Random.Range(0, SpawnerArray.Length);
        // Random.Range with int arguments excludes the upper bound, so every index is in range; an
        // empty SpawnerArray would throw here.
        Transform target = SpawnerArray[randomIndex];
        Instantiate(Mine, target.position, target.rotation, transform);
    }

    private void spawnSub()
    {
        Debug.Log("Spawning a sub!");
        int randomIndex = Random.Range(0, SpawnerArray.Length);
        Transform target = SpawnerArray[randomIndex];
        Instantiate(enemySub, target.position, target.rotation, transform);
    }

    public void destroyAll()
    {
        // Finds objects by tag, so it removes every Mine and Enemy tagged object in the scene, not
        // only the ones this spawner created.
        GameObject[] mines = GameObject.FindGameObjectsWithTag("Mine");
        foreach(GameObject thisMine in mines)
        {
            Destroy(thisMine);
        }

        GameObject[] subs = GameObject.FindGameObjectsWithTag("Enemy");
        foreach(GameObject sub in subs)
        {
            Destroy(sub);
        }
    }

    public void startSpawningMines(int mineCount, float newCooldown)
    {
        numberOfMines = mineCount;
        finishedSpawningMines = false;
        mineUpTime = 0;
        mineCooldown = newCooldown;
    }

    public void startSpawningSubs(int subCount, float newCooldown)
    {
        numberOfSubs = subCount;
        finishedSpawningSubs = false;
        subUpTime = 0;
        subCooldown = newCooldown;
    }

    public void stopSpawning()
    {
        finishedSpawningMines = true;
        finishedSpawningSubs = true;
        mineUpTime = 0;
        subUpTime = 0;
    }
}
