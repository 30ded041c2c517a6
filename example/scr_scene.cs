/*
 * Builds one game scene in code and then drives it from standard input. Prefabs for the particles,
 * projectiles, the mine and the enemy are kept out of the scene. The live player, enemy sub,
 * spawner, walls and game manager are placed in it. Main reads one line at a time: play turns it
 * into a frame count, key presses and axis values, hands them to Host and runs that many frames,
 * and print then writes the HUD texts, the two screen states and each active object that carries a
 * listed tag. The constructor calls Host.Clear before making any object, and it makes the prefabs
 * before the scene objects that hold references to them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part, which Unity would play: builds the objects a scene would hold with the game's
/// scripts, runs frames on typed input and prints the HUD. The renderer's plain stand-in is a line
/// for each active tagged object.
/// </summary>
public class scr_scene
{
    #region Scene Objects
    public scr_player player;
    public scr_wheelInput wheel;
    public scr_enemySub enemySub;
    public scr_Spawner spawner;
    public scr_gameManager manager;
    #endregion

    #region Prefabs
    public GameObject shot;
    public GameObject torpedo;
    public GameObject mine;
    public GameObject enemy;
    public GameObject explosion;
    public GameObject smoke;
    public GameObject hit;
    #endregion

    /// <summary>
    /// print walks these tags in this order, so the listing groups objects by tag; walls and the
    /// untagged children never appear.
    /// </summary>
    private static readonly string[] tags = { "Player", "Enemy", "Mine", "PlayerWeapon", "Particle" };

    public static void Main()
    {
        var scene = new scr_scene();
        string line;
        // The quit flag is checked before reading, so a quit raised during the last line's frames
        // ends the loop without waiting for input; end of input also ends it.
        while (!Host.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (!scene.play(line))
            {
                // A rejected line runs no frame and prints no HUD, so the scene keeps its state
                // for the next line.
                Console.WriteLine("Can't read \"" + line + "\": write <frames> [Key ...] [Axis=value ...]");
                continue;
            }
            // The repeat count of the last logged line is written first, so "(xN)" lands under
            // that line and not after the HUD.
            Host.FlushLog();
            scene.print();
        }
    }

    public scr_scene()
    {
        Host.Clear();
        // Particles and projectiles come first because the player, mine and enemy below keep
        // references to them.
        explosion = particle("Explosion");
        smoke = particle("Smoke");
        hit = particle("Hit");
        shot = projectile("Shot", "PlayerWeapon", 20.0f);
        // The torpedo is tagged "Enemy" and moves at half the shot's speed of 20.
        torpedo = projectile("Torpedo", "Enemy", 10.0f);

        GameObject playerObject = make("Player", "Player", Vector3.zero, null);
        // scr_player brings scr_inputHandler, which brings scr_rbMover and scr_rotation.
        player = playerObject.AddComponent<scr_player>();
        playerObject.AddComponent<scr_weapon>();
        playerObject.AddComponent<Rigidbody>();
        playerObject.AddComponent<CapsuleCollider>().radius = 1.0f;
        player.deathSource = playerObject.AddComponent<AudioSource>();
        player.hit = new AudioClip("hit");
        player.death = new AudioClip("death");
        // These objects are children of the player, so they follow its transform; projSpawn sits
        // 1.6 ahead on the player's local z.
        player.modelSub = make("modelSub", "Untagged", Vector3.zero, playerObject.transform);
        player.projSpawn = make("projSpawn", "Untagged", new Vector3(0, 0, 1.6f), playerObject.transform).transform;
        wheel = make("wheel", "Untagged", Vector3.zero, playerObject.transform).AddComponent<scr_wheelInput>();
        player.projectile = shot.transform;
        player.smokeParticle = smoke;
        // The player's death particle is the "Hit" prefab, while the mine, enemy and sub use the
        // explosion.
        player.deathParticle = hit;

        mine = make("Mine", "Mine", Vector3.zero, null);
        var explosive = mine.AddComponent<scr_explosive>();
        mine.AddComponent<Rigidbody>();
        mine.AddComponent<SphereCollider>();
        mine.AddComponent<AudioSource>().clip = new AudioClip("mineExplosion");
        explosive.model = make("model", "Untagged", Vector3.zero, mine.transform);
        explosive.explosion = explosion;
        // The mine becomes a prefab only after its model child is attached, so the model leaves
        // the scene with it.
        Host.MakePrefab(mine);

        enemy = make("Enemy", "Enemy", Vector3.zero, null);
        var enemyScript = enemy.AddComponent<scr_enemy>();
        enemy.AddComponent<Rigidbody>();
        enemy.AddComponent<CapsuleCollider>().radius = 1.0f;
        enemy.AddComponent<AudioSource>();
        enemyScript.model = make("model", "Untagged", Vector3.zero, enemy.transform);
        enemyScript.projectileSpawn = make("projectileSpawn", "Untagged", new Vector3(0, 0, 1.6f), enemy.transform).transform;
        enemyScript.hit = new AudioClip("enemyHit");
        enemyScript.death = new AudioClip("enemyDeath");
        enemyScript.explosion = explosion;
        enemyScript.projectile = torpedo.transform;
        // As with the mine, the model and projectileSpawn children go out of the scene with the
        // enemy prefab.
        Host.MakePrefab(enemy);

        // The sub is a live object 15 ahead on z and tagged "Enemy", so print lists it from the
        // first line.
        GameObject subObject = make("EnemySub", "Enemy", new Vector3(0, 0, 15), null);
        enemySub = subObject.AddComponent<scr_enemySub>();
        enemySub.accel = 2.0f;
        enemySub.topSpeed = 3.0f;
        enemySub.turnSpeed = 2.0f;
        enemySub.discoverDistance = 10.0f;
        enemySub.scanAngle = 45.0f;
        enemySub.scanAccel = 60.0f;
        enemySub.scanTopSpeed = 2.0f;
        subObject.AddComponent<Rigidbody>();
        subObject.AddComponent<CapsuleCollider>().radius = 1.0f;
        subObject.AddComponent<AudioSource>().clip = new AudioClip("subExplosion");
        enemySub.model = make("model", "Untagged", Vector3.zero, subObject.transform);
        enemySub.explosion = explosion;

        GameObject spawnerObject = make("Spawner", "Untagged", Vector3.zero, null);
        spawner = spawnerObject.AddComponent<scr_Spawner>();
        spawner.Mine = mine;
        // The spawner's enemySub gets the enemy prefab, not the live sub made above.
        spawner.enemySub = enemy;
        // Eight points at 45-degree steps on a circle of radius 20 around the origin. For i = 2,
        // (0,0,20) is turned 90 degrees about y, which gives about (20,0,0).
        spawner.SpawnerArray = Enumerable.Range(0, 8).Select(i => make("spawnPoint", "Untagged", Quaternion.Euler(0, i * 45, 0) * new Vector3(0, 0, 20), spawnerObject.transform).transform).ToArray();

        // Four walls around the ring of spawn points.
        for (int i = 0; i < 4; i++)
        {
            // Each wall sits 26 out, beyond the spawn ring at 20. Turning it by the same i * 90
            // lays its 54-unit side across the direction it lies in.
            GameObject wall = make("Wall", "Untagged", Quaternion.Euler(0, i * 90, 0) * new Vector3(0, 0, 26), null);
            wall.transform.rotation = Quaternion.Euler(0, i * 90, 0);
            wall.AddComponent<BoxCollider>().size = new Vector3(54, 4, 2);
        }

        GameObject managerObject = make("GameManager", "Untagged", Vector3.zero, null);
        manager = managerObject.AddComponent<scr_gameManager>();
        var music = managerObject.AddComponent<AudioSource>();
        manager.menuMusic = new AudioClip("menuMusic");
        manager.gameMusic = new AudioClip("gameMusic");
        manager.UI_heath = make("UI_health", "Untagged", Vector3.zero, null).AddComponent<Text>();
        manager.UI_score = make("UI_score", "Untagged", Vector3.zero, null).AddComponent<Text>();
        manager.UI_mineCount = make("UI_mineCount", "Untagged", Vector3.zero, null).AddComponent<Text>();
        manager.UI_subCount = make("UI_subCount", "Untagged", Vector3.zero, null).AddComponent<Text>();
        manager.UI_round = make("UI_round", "Untagged", Vector3.zero, null).AddComponent<Text>();
        manager.UI_start = make("UI_start", "Untagged", Vector3.zero, null);
        manager.UI_gameOver = make("UI_gameOver", "Untagged", Vector3.zero, null);
        // The game-over image starts disabled and print reports it hidden; the start object stays
        // active and is reported shown.
        manager.UI_gameOver.AddComponent<Image>().enabled = false;
        // The menu music plays as the scene loads.
        music.clip = manager.menuMusic;
        music.Play();
    }

    /// <summary>
    /// Reads one line, <frames> [Key ...] [Axis=value ...], and runs it: keys go down on the first
    /// frame, axes hold for all frames. False, with nothing run, when the line can't be read.
    /// </summary>
    public bool play(string line)
    {
        // Empty entries are dropped, so repeated spaces are fine; only the space character
        // separates words.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var keys = new List<KeyCode>();
        // Both axes reset to 0 on every line, so an axis left out is set back to 0 and not kept
        // from the previous line.
        var axes = new Dictionary<string, float> { ["Horizontal"] = 0, ["Vertical"] = 0 };
        // The frame count must be a whole number of at least 1, so "0", "-3" and "2.5" are
        // rejected.
        if (words.Length == 0 || !int.TryParse(words[0], out int frames) || frames < 1)
        {
            return false;
        }
        foreach (string word in words.Skip(1))
        {
            string[] axis = word.Split('=');
            // A word counts as an axis only if it has one '=', names Horizontal or Vertical, and
            // parses with '.' as the decimal point. "Vertical=0.5" sets 0.5, while "Vertical=0,5"
            // and "Speed=1" fall through to the key check and fail. Host.SetAxis later clamps a
            // value such as 2 to 1.
            if (axis.Length == 2 && axes.ContainsKey(axis[0]) && float.TryParse(axis[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                axes[axis[0]] = value;
            }
            else if (Enum.IsDefined(typeof(KeyCode), word))
            {
                // Names are matched exactly, so "Space" passes but "space" and "1" do not; a
                // repeated key is harmless because Host keeps keys in a set.
                keys.Add(Enum.Parse<KeyCode>(word));
            }
            else
            {
                // One bad word rejects the whole line before any axis or key is set, because both
                // are applied only after the loop.
                return false;
            }
        }
        foreach (KeyValuePair<string, float> axis in axes)
        {
            Host.SetAxis(axis.Key, axis.Value);
        }
        // Keys are pressed once and Host clears them after the first frame, so "30 Space" presses
        // Space only on frame one.
        Host.PressKeys(keys);
        // The loop stops early once a frame asks to quit but still returns true, so Main flushes
        // and prints once more before it checks the flag.
        for (int i = 0; i < frames && !Host.quitRequested; i++)
        {
            Host.Frame();
        }
        return true;
    }

    public void print()
    {
        Text[] hud = { manager.UI_heath, manager.UI_score, manager.UI_mineCount, manager.UI_subCount, manager.UI_round };
        // Only the first text gets a label here; the rest are joined by " | " in the order of hud.
        Console.WriteLine("HUD: health " + string.Join(" | ", hud.Select(text => text.text)));
        Console.WriteLine("Start screen: " + (manager.UI_start.activeSelf ? "shown" : "hidden") + " | Game over: " + (manager.UI_gameOver.GetComponent<Image>().enabled ? "shown" : "hidden"));
        // Only active objects in the scene are found, so prefabs and deactivated objects are left
        // out.
        foreach (GameObject tagged in tags.SelectMany(GameObject.FindGameObjectsWithTag))
        {
            Console.WriteLine("  " + tagged.name + " " + tagged.transform.position);
        }
    }

    private static GameObject make(string name, string tag, Vector3 position, Transform parent)
    {
        var made = new GameObject(name) { tag = tag };
        // The parent is set before the position, so the position given is always in world space.
        made.transform.parent = parent;
        made.transform.position = position;
        return made;
    }

    private static GameObject particle(string name)
    {
        GameObject made = make(name, "Particle", Vector3.zero, null);
        made.AddComponent<scr_timedDeath>();
        Host.MakePrefab(made);
        return made;
    }

    private static GameObject projectile(string name, string tag, float speed)
    {
        GameObject made = make(name, tag, Vector3.zero, null);
        made.AddComponent<scr_projectile>().speed = speed;
        made.AddComponent<Rigidbody>();
        made.AddComponent<SphereCollider>().radius = 0.25f;
        Host.MakePrefab(made);
        return made;
    }
}
