/*
 * Drives the game end to end through the scene that its start builds: tests feed input lines to
 * scr_scene.play, then check health, score, counts, music, HUD text and tagged objects. xUnit
 * makes a new scr_gameTests for each test, so each test gets its own scr_scene. Physics contacts,
 * Time.timeScale and object searches go through static engine state, which is why tests do not run
 * in parallel. until steps single frames until a condition holds, startQuiet starts a game with
 * spawning stopped, and place drops a prefab at a chosen z on the world z axis.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The scene is shared state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One short test a job, through the scene that the start builds and its input lines.
/// </summary>
public class scr_gameTests
{
    private readonly scr_scene scene = new scr_scene();

    #region Helpers
    private GameObject[] tagged(string tag)
    {
        return GameObject.FindGameObjectsWithTag(tag);
    }

    /// <summary>
    /// Plays one frame at a time until done holds and returns how many frames ran: 0 if done is
    /// already true, 3 if it turns true after the third frame. The test fails once more than most
    /// frames would be needed.
    /// </summary>
    private int until(Func<bool> done, int most = 1200)
    {
        int frames = 0;
        while (!done())
        {
            Assert.True(++frames <= most, "timed out");
            scene.play("1");
        }
        return frames;
    }

    // Starts a game with no spawning, so that a test places its own threats.
    private void startQuiet()
    {
        scene.play("1 Space");
        scene.spawner.stopSpawning();
    }

    /// <summary>
    /// Places the prefab at (0, 0, z) with no rotation and returns its T component. The player
    /// starts at the origin, so z is the distance to the player along z.
    /// </summary>
    private T place<T>(GameObject prefab, float z) where T : Component
    {
        return Object.Instantiate(prefab, new Vector3(0, 0, z), Quaternion.identity).GetComponent<T>();
    }
    #endregion

    [Fact]
    public void spaceStartsAGameWithMenuThenGameMusic()
    {
        AudioSource music = scene.manager.GetComponent<AudioSource>();
        scene.play("1 Space");
        Assert.Equal(scene.manager.menuMusic, music.clip);
        scene.play("1");
        // After the second frame a game is running with full health of 10, no score, 30 mines, 3
        // subs and round 1.
        Assert.Equal((10.0f, 0.0f, 30, 3, 1), (scene.player.health, scene.player.Score, scene.manager.tempMineCount, scene.manager.tempSubCount, scene.manager.round));
        Assert.False(scene.manager.UI_start.activeSelf);
        Assert.Equal(scene.manager.gameMusic, music.clip);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void hudShowsHealthScoreMinesSubsAndRound()
    {
        scene.play("2 Space");
        scene.player.addToScore(5);
        scene.play("1");
        Text[] hud = { scene.manager.UI_heath, scene.manager.UI_score, scene.manager.UI_mineCount, scene.manager.UI_subCount, scene.manager.UI_round };
        Assert.Equal(new[] { "10", "Score: 5", "Mines: 30", "Subs: 3", "Round 1" }, hud.Select(text => text.text));
    }

    [Fact]
    public void verticalMovesAlongTheFacingAndHorizontalTurnsSubAndWheel()
    {
        startQuiet();
        // At the 60 frames a second that the scene plays, 54 frames are 0.9 s, and a turn to 45
        // degrees means 50 degrees per second.
        scene.play("54 Horizontal=1");
        Assert.Equal(45.0f, scene.player.transform.rotation.eulerAngles.y, 1);
        Assert.Equal(99.0f, scene.wheel.transform.rotation.eulerAngles.y, 1);
        scene.play("60 Vertical=1");
        Vector3 moved = scene.player.transform.position;
        Assert.Equal(0.5f, scene.player.GetComponent<Rigidbody>().velocity.magnitude, 3);
        // Equal x and z show the sub moved along its 45 degree heading, not along world z.
        Assert.Equal(moved.x, moved.z, 3);

        // A second at 30 frames a second turns as far as at 60.
        Host.SetAxis("Horizontal", 1);
        for (int frame = 0; frame < 30; frame++)
        {
            Host.Frame(1.0f / 30.0f);
        }
        // 45 degrees plus one second at 50 degrees per second gives 95, so the turn rate is scaled
        // by the frame time.
        Assert.Equal(95.0f, scene.player.transform.rotation.eulerAngles.y, 1);
    }

    [Fact]
    public void spaceDuringPlayStopsTheSubWithoutRestarting()
    {
        startQuiet();
        scene.play("60 Vertical=1");
        scene.play("1 Space");
        Vector3 stopped = scene.player.transform.position;
        scene.play("30");
        // A second Space during play stops the sub but does not reset the game, so the sub stays
        // where it stopped.
        Assert.Equal(stopped, scene.player.transform.position);
        Assert.Equal(Vector3.zero, scene.player.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void fFiresALevelShotAlongTheFacingOncePerFireDelay()
    {
        startQuiet();
        // 36 frames at 50 degrees per second is 0.6 s, a 30 degree heading, so the shot's x/z
        // ratio must be tan 30 degrees.
        scene.play("36 Horizontal=1");
        scene.play("1 F");
        scene.play("5 F");
        // The six frames holding F give one shot, because they fall inside the fire delay.
        GameObject shot = Assert.Single(tagged("PlayerWeapon"));
        Vector3 flight = shot.transform.position - scene.player.projSpawn.position;
        Assert.Equal(0.0f, flight.y);
        Assert.Equal(MathF.Tan(MathF.PI / 6), flight.x / flight.z, 3);
        until(() => tagged("PlayerWeapon").Length == 0, 120);
    }

    [Fact]
    public void spawnerDripsTheRequestedCountsOneCooldownApartFromItsPoints()
    {
        scene.spawner.startSpawningMines(3, 0.5f);
        scene.spawner.startSpawningSubs(2, 1.0f);
        var mines = new System.Collections.Generic.List<(GameObject mine, int frame)>();
        for (int frame = 0; frame < 240; frame++)
        {
            scene.play("1");
            foreach (GameObject mine in tagged("Mine").Where(m => !mines.Any(seen => seen.mine == m)))
            {
                Assert.Contains(scene.spawner.SpawnerArray, point => Vector3.Distance(point.position, mine.transform.position) < 0.1f);
                mines.Add((mine, frame));
            }
        }
        Assert.Equal(3, mines.Count);
        // A 0.5 s cooldown at 60 frames a second puts mines 30 frames apart; 31 allows for
        // rounding in the frame clock.
        Assert.InRange(mines[2].frame - mines[1].frame, 30, 31);
        Assert.Equal(2, tagged("Enemy").Count(go => go.GetComponent<scr_enemy>() != null));

        scene.spawner.destroyAll();
        scene.spawner.startSpawningMines(5, 0.5f);
        scene.play("1");
        // After destroyAll, no mine appears within one frame of the restart, so the first mine
        // also waits a cooldown.
        Assert.Empty(tagged("Mine").Concat(tagged("Enemy")));
        scene.spawner.stopSpawning();
        scene.play("120");
        Assert.Empty(tagged("Mine"));
    }

    [Fact]
    public void mineFliesAtThePlayerCountsDownOnceAndScoresOnlyWhenShot()
    {
        startQuiet();
        scr_explosive mine = place<scr_explosive>(scene.mine, 10);
        // The mine flies to the player and explodes. The player loses 5 health but gains no score,
        // since the mine was not shot.
        until(() => scene.manager.tempMineCount == 29, 120);
        Assert.Equal((5.0f, 0.0f), (scene.player.health, scene.player.Score));
        Assert.False(mine.model.activeSelf);
        // The placed copy hides its model, but the prefab's model stays active, so each instance
        // has its own model object.
        Assert.True(scene.mine.GetComponent<scr_explosive>().model.activeSelf);
        Assert.NotNull(mine.GetComponentInChildren<scr_timedDeath>());
        scene.play("60");
        // Sixty more frames leave the count at 29, so one mine counts down only once even while
        // its explosion lingers.
        Assert.Equal(29, scene.manager.tempMineCount);
        scene.play("35");
        Assert.DoesNotContain(mine.gameObject, tagged("Mine"));

        place<scr_explosive>(scene.mine, 15);
        scene.play("1 F");
        until(() => scene.manager.tempMineCount == 28, 120);
        Assert.Equal((5.0f, 5.0f), (scene.player.health, scene.player.Score));
    }

    [Fact]
    public void enemyClosesHoldsFiresAndDiesOnTheThirdHit()
    {
        startQuiet();
        scr_enemy enemy = place<scr_enemy>(scene.enemy, 8);
        // The enemy closes until it is 5 units from the player and then holds its place.
        until(() => enemy.transform.position.z <= 5.0f + 1e-3f);
        scene.play("1");
        Vector3 held = enemy.transform.position;
        until(() => scene.player.health == 8.0f, 400);
        Assert.Equal(held, enemy.transform.position);
        int torpedoFrames = until(() => scene.player.health == 6.0f, 400);
        // The second hit comes 175 to 185 frames after the first, about three seconds at 60 frames
        // a second.
        Assert.InRange(torpedoFrames, 175, 185);

        for (int shot = 1; shot <= 4; shot++)
        {
            scene.play("1 F");
            scene.play("20");
            // The sub count drops only at the third hit, and a fourth hit does not drop it again.
            Assert.Equal(shot < 3 ? 3 : 2, scene.manager.tempSubCount);
        }
        scene.play("90");
        Assert.DoesNotContain(enemy.gameObject, tagged("Enemy"));
    }

    [Fact]
    public void placedSubSweepsOutOfRangePursuesInsideItAndDiesOnContact()
    {
        Rigidbody sub = scene.enemySub.GetComponent<Rigidbody>();
        until(() => sub.angularVelocity.y > 0, 5);
        // The sub's turn first goes one way and then reverses, while its position stays at z = 15:
        // a sweep in place.
        until(() => sub.angularVelocity.y < 0, 600);
        Assert.Equal(Vector3.zero, sub.transform.position - new Vector3(0, 0, 15));

        // A sub placed turned sweeps about its own heading.
        GameObject turned = Object.Instantiate(scene.enemySub.gameObject, new Vector3(0, 0, -15), Quaternion.Euler(0, 90, 0));
        Rigidbody turnedBody = turned.GetComponent<Rigidbody>();
        turnedBody.angularVelocity = Vector3.zero;
        until(() => turnedBody.angularVelocity.y < 0, 200);
        // Starting at yaw 90, the first reversal comes at 150 to 170 degrees, so the sweep is
        // measured from the sub's own heading.
        Assert.InRange(turnedBody.rotation.eulerAngles.y, 150, 170);
        Object.Destroy(turned);

        sub.transform.position = new Vector3(0, 0, 8);
        sub.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
        sub.angularVelocity = Vector3.zero;
        until(() => sub.velocity.z < -0.5f, 120);
        until(() => sub.velocity.z < -3.1f || scene.player.health < 0, 300);
        // This passes only if the wait ended on the health condition, so the sub never reached a
        // speed of 3.1 toward the player.
        Assert.True(sub.velocity.z > -3.1f);
        Assert.False(scene.enemySub.model.activeSelf);
        scene.play("100");
        Assert.Empty(tagged("Enemy"));
    }

    [Fact]
    public void playerLosesTwoToAnEnemyAndFiveToAMineAndDiesSlowly()
    {
        startQuiet();
        place<scr_enemy>(scene.enemy, 0);
        scene.play("1");
        Assert.Equal(8.0f, scene.player.health);
        place<scr_explosive>(scene.mine, 0);
        scene.play("1");
        // An enemy touching the player costs 2 health and a mine costs 5: 10 − 2 = 8, then 8 − 5 =
        // 3. Time still runs at full speed.
        Assert.Equal(3.0f, scene.player.health);
        Assert.Equal(1.0f, Time.timeScale);
        place<scr_explosive>(scene.mine, 0);
        scene.play("1");
        Assert.Equal(scene.player.death, scene.player.deathSource.clip);
        Assert.Contains(tagged("Particle"), particle => particle.name == "Smoke(Clone)");
        // A second mine takes health from 3 to −2. That plays the death clip, leaves smoke and
        // slows time to 0.45.
        Assert.Equal(0.45f, Time.timeScale);
    }

    [Fact]
    public void gameOverShowsAfterItsDelayAndSpaceRestartsClean()
    {
        startQuiet();
        place<scr_explosive>(scene.mine, 0);
        place<scr_explosive>(scene.mine, 0);
        place<scr_enemy>(scene.enemy, 9);
        scene.play("1");
        Image gameOver = scene.manager.UI_gameOver.GetComponent<Image>();
        int frames = until(() => gameOver.enabled, 200);
        // Two mines take 10 health to 0, and the game over image shows about 100 frames later.
        Assert.InRange(frames, 99, 101);
        Assert.Equal(scene.manager.menuMusic, scene.manager.GetComponent<AudioSource>().clip);

        scene.play("1 Space");
        scene.play("1");
        Assert.Empty(tagged("Mine").Concat(tagged("Enemy")).Concat(tagged("Particle")));
        Assert.False(gameOver.enabled);
        // After Space restarts the game, threats, particles and the game over image are gone, and
        // health and time scale are back to their starting values.
        Assert.Equal((10.0f, 1.0f), (scene.player.health, Time.timeScale));
    }

    [Fact]
    public void nextRoundStartsWhenTheLastMineAndSubAreDown()
    {
        startQuiet();
        scene.manager.tempMineCount = 1;
        scene.manager.tempSubCount = 0;
        place<scr_explosive>(scene.mine, 3);
        until(() => scene.manager.round == 2, 60);
        // Clearing the last mine, with no subs left, starts round 2 with 30 and 3 doubled to 60
        // and 6. The spawner gets the same counts.
        Assert.Equal((60, 6), (scene.manager.tempMineCount, scene.manager.tempSubCount));
        Assert.Equal((60, 6), (scene.spawner.numberOfMines, scene.spawner.numberOfSubs));
    }

    [Fact]
    public void particlesAreRemovedAfterTheirLifetime()
    {
        Object.Instantiate(scene.explosion, Vector3.zero, Quaternion.identity);
        int frames = until(() => tagged("Particle").Length == 0, 300);
        // 180 frames at 60 frames a second give each particle effect a three second lifetime.
        Assert.InRange(frames, 180, 181);
    }

    [Fact]
    public void escapeQuitsTheStart()
    {
        Console.SetIn(new StringReader("1 Escape\n1 Space\n"));
        scr_scene.Main();
        Assert.True(Host.quitRequested);
        // Health still 0 shows that the Space line after Escape started no game.
        Assert.Equal(0.0f, Object.FindObjectOfType<scr_player>().health);
    }

    #region Rules
    [Fact]
    public void controlsDoNothingBeforeAGameOrAfterDeath()
    {
        scene.play("30 Vertical=1 Horizontal=1 F");
        scene.play("1 F");
        startQuiet();
        scene.player.health = 0;
        scene.play("30 Vertical=1 Horizontal=1 F");
        scene.play("1 F");
        // Neither before a game nor after the player's health reaches 0 do moving, turning or
        // firing have any effect.
        Assert.Equal((Vector3.zero, 0.0f), (scene.player.transform.position, scene.player.transform.rotation.eulerAngles.y));
        Assert.Empty(tagged("PlayerWeapon"));
    }

    [Fact]
    public void enemyIsHurtOnlyByPlayerWeapons()
    {
        startQuiet();
        scr_enemy enemy = place<scr_enemy>(scene.enemy, 4);
        place<scr_explosive>(scene.mine, 4);
        scene.play("1");
        // An enemy and a mine placed on the same spot leave the enemy's health at 3, so a mine's
        // blast does not hurt it.
        Assert.Equal(3.0f, enemy.health);
    }

    [Fact]
    public void unreadableLinesRunNothing()
    {
        foreach (string line in new[] { "", "Space", "0", "1 Jump", "1 Vertical=fast", "1 Sideways=1" })
        {
            Assert.False(scene.play(line));
        }
        // An empty round label shows that none of these lines started a game.
        Assert.Equal("", scene.manager.UI_round.text);
    }
    #endregion
}
