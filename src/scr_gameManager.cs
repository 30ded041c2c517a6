/*
 * Runs the game loop as two states chosen by the player's health. While health is zero or less, it
 * waits for Space to reset the player, counts and spawner and start round 1, and it shows the
 * game-over image after gameOverDelay, except before the first game. While the player is alive, it
 * starts the next round once both remaining counts reach zero, doubling the mine and sub counts
 * and restarting the spawner. Whenever the gamePlaying flag disagrees with the current state, it
 * swaps the music between the menu and game clips.
 */
using UnityEngine;
using UnityEngine.UI;

public class scr_gameManager : MonoBehaviour
{
    private scr_player Player;
    private scr_Spawner Spawner;

    public int round;
    private bool gamePlaying = false;

    #region Audio Vars
    public AudioClip menuMusic;
    public AudioClip gameMusic;
    #endregion

    #region UI Variables
    public Text UI_heath;
    public Text UI_score;
    public Text UI_mineCount;
    public Text UI_subCount;
    public Text UI_round;

    public GameObject UI_start;
    public GameObject UI_gameOver;
    #endregion

    #region Hard Vars
    // Mines
    public int mineCount = 30;
    /// <summary>
    /// Counts still to be destroyed this round, decremented by scr_explosive and scr_enemy; the
    /// round ends only when both are exactly zero.
    /// </summary>
    public int tempMineCount = 30;
    public float mineDelay = 1.0f;

    // Subs
    public int subCount = 3;
    public int tempSubCount = 3;
    public float subDelay = 10.0f;

    /// <summary>
    /// Stays true until the first game starts, so the game-over image stays hidden at launch, when
    /// the player's health begins at zero.
    /// </summary>
    private bool freshStart = true;
    #endregion

    private float gameOverDelay = 0.75f;
    private float gameOverTime = 0.0f;

    private AudioSource audioSource;
    // Start is called before the first frame update

    void Start()
    {
        Debug.Log("Hit space to play!");
        Player = FindObjectOfType<scr_player>();
        Spawner = FindObjectOfType<scr_Spawner>();
        audioSource = GetComponent<AudioSource>();
        round = 0;
    }

    // Update is called once per frame
    void Update()
    {
        updateUI();

        if (isGameOver())
        {
            if (!freshStart)
            {
                gameOverTime += Time.deltaTime;
                if (gameOverTime > gameOverDelay)
                {
                    UI_gameOver.GetComponent<Image>().enabled = true;
                }
            }

            // Start/Reset game
            if(Input.GetKeyDown(KeyCode.Space))
            {
                gameOverTime = 0.0f;
                freshStart = false;
                UI_gameOver.GetComponent<Image>().enabled = false;
                UI_start.SetActive(false);
                gamePlaying = true;
                reset();
                // reset sets round to 0, so the first round shown is 1.
                round++;
                Debug.Log("Starting new game!");

                if (!audioSource.isPlaying)
                    audioSource.Play();
            }

            // isGameOver was read before reset, so on the frame Space is pressed this branch also
            // runs and sets menu music; the next frame takes the else branch and switches to game
            // music.
            if (gamePlaying && audioSource.isPlaying)
            {
                gamePlaying = false;
                audioSource.Stop();
                audioSource.clip = menuMusic;
                audioSource.Play();
            }
        }else
        {
            if(!gamePlaying && audioSource.isPlaying)
            {
                gamePlaying = true;
                audioSource.Stop();
                audioSource.clip = gameMusic;
                audioSource.Play();
            }

            // Continue to next round?
            if (isRoundOver())
            {
                amplify();
                Debug.Log("Starting round " + round + "!");
                Spawner.startSpawningMines(mineCount, mineDelay);
                Spawner.startSpawningSubs(subCount, subDelay);
            }
        }
    }

    private bool isGameOver()
    {
        if (Player.health <= 0)
            return true;
        else
            return false;
    }

    public bool isRoundOver()
    {
        if(tempSubCount == 0 && tempMineCount == 0)
        {
            return true;
        }else
            return false;
    }

    public void reset()
    {
        Player.reset();
        mineCount = 30;
        tempMineCount = mineCount;
        subCount = 3;
        tempSubCount = subCount;
        mineDelay = 1.0f;
        subDelay = 10.0f;
        round = 0;

        Spawner.destroyAll();
        Spawner.startSpawningMines(mineCount, mineDelay);
        Spawner.startSpawningSubs(subCount, subDelay);
    }

    public void amplify()
    {
        // From reset, mines go 30, 60, 120 and subs go 3, 6, 12 over rounds 1 to 3.
        mineCount *= 2;
        tempMineCount = mineCount;

        subCount *= 2;
        tempSubCount = subCount;

        // Each round the delay d becomes d / 2 + 0.5, which moves values above 1 toward 1 (3.0 to
        // 2.0 to 1.5); the reset value 1.0 stays 1.0.
        mineDelay /= 2;
        mineDelay += 0.5f;

        round++;
    }

    public void updateUI()
    {
        UI_heath.text = "" + Player.health;
        UI_mineCount.text = "Mines: " + tempMineCount;
        UI_subCount.text = "Subs: " + tempSubCount;
        UI_round.text = "Round " + round;
        UI_score.text = "Score: " + Player.Score;
    }
}
