/*
 * Builds one playable level in code, drives it from typed commands and reports its state as a
 * single line. Start writes the save-slot prefs, creates the two managers and runs a frame so they
 * wake, then calls Load. Load clears the previous scene, places colliders and behaviours, fills
 * their private fields by name through Engine.Set, and ends with a frame that runs every new Awake
 * and Start. Play turns a command into held axes and a count of frames. State reads the static
 * fields that Load fills.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

// The host's part: the level scene, built as Unity would load it from a scene file, and the keyboard.
public static class Level
{
    /// <summary>
    /// Layer numbers given to the boxes; PlayerMovement receives each one as a one-bit mask, e.g.
    /// Ground 8 becomes 1 &lt;&lt; 8 = 256, which Physics2D.OverlapCircleAll tests with (mask &amp;
    /// 1 &lt;&lt; layer) != 0.
    /// </summary>
    private const int Ground = 8;
    private const int Death = 9;
    private const int Dasher = 10;
    private const int Water = 11;

    /// <summary>
    /// These statics are reassigned by every Load and read by State, so they always point at the
    /// objects of the most recent level.
    /// </summary>
    public static GameObject[] coins;
    public static ParticleSystem deathParticles;
    public static ParticleSystem dasherParticles;
    public static ParticleSystem snow;
    public static Tilemap heatmap;
    public static Teleporter teleporter;
    public static GameObject pauseScreen;
    public static GameObject finishScreen;

    // What the map does first: the save slot, the level and the saves, kept across scenes.
    public static void Start(bool easy)
    {
        PlayerPrefs.SetString("currentGame", "1");
        PlayerPrefs.SetInt("level", 0);
        PlayerPrefs.SetInt("isEasyMode", easy ? 1 : 0);
        // Both managers are created before Load's scene change, and the Engine.Frame below runs
        // their Awake and Start before Load calls SaveLoadSystem.instance.LoadAll.
        new GameObject("SaveLoadSystem").AddComponent<SaveLoadSystem>();
        new GameObject("SettingsManager").AddComponent<SettingsManager>();
        Engine.Frame();
        Load();
    }

    // Choosing the level on the map.
    public static void Load()
    {
        SaveLoadSystem.instance.LoadAll();
        // With the shown SceneManager this happens at once: every root object not marked kept is
        // destroyed, including the previous level's, and the active scene is renamed. Everything
        // built below therefore replaces the old level rather than adding to it.
        SceneManager.LoadSceneAsync("Level");

        // A solid 1×1 box on layer 0 centred at (2, 1). Its bottom edge is at y 0.5 and the ground
        // top is at y 0, so the player starts half a unit in the air and falls.
        var player = Box("Player", 2, 1, 1, 1, 0, false);
        // Collectable checks for this tag when its trigger is entered.
        player.tag = "Player";
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<TrailRenderer>();
        // Two children at the player's bottom corners (the box spans x 1.5 to 2.5, bottom y 0.5).
        // Place sets their world position before parenting, and the parent's later moves carry
        // them along.
        foreach (var x in new[] { 1.6f, 2.4f })
        {
            Place(new GameObject("GroundCheck"), x, 0.5f).transform.parent = player.transform;
        }

        var movement = player.AddComponent<PlayerMovement>();
        // Engine.Set looks the field up by its exact name, public or private; a misspelt name
        // makes GetField return null and the call throw NullReferenceException.
        Engine.Set(movement, "groundLayer", new LayerMask { value = 1 << Ground });
        Engine.Set(movement, "deathLayer", new LayerMask { value = 1 << Death });
        Engine.Set(movement, "dasher", new LayerMask { value = 1 << Dasher });
        Engine.Set(movement, "water", new LayerMask { value = 1 << Water });

        // The two ground pieces span x −5 to 40 and 52 to 100, both with their top at y 0, which
        // leaves a 12-unit gap from 40 to 52.
        Box("Ground", 17.5f, -1, 45, 2, Ground, false);
        Box("Ground", 76, -1, 48, 2, Ground, false);
        // A solid wall from x 60 to 61 and y 0 to 20; the teleporter at x 56 has its teleportTo
        // target set at x 66, beyond it.
        Box("Wall", 60.5f, 10, 1, 20, Ground, false);
        // Exactly fills that gap (46 ± 6) but starts inactive, so Physics2D ignores it;
        // LevelLoader receives it in showOnEasyMode below.
        var bridge = Box("Bridge", 46, -0.5f, 12, 1, Ground, false);
        bridge.SetActive(false);
        // A trigger on the Death layer at x 10, kept in a local so it can be listed in
        // hideOnEasyMode below.
        var spikes = Box("Spikes", 10, 0.25f, 1, 0.5f, Death, true);
        Box("Water", 17, 1.5f, 6, 3, Water, true);
        // Sits above the gap at x 43; Dashers carries only a speed value.
        Box("Dasher", 43, 0.5f, 1, 1, Dasher, true).AddComponent<Dashers>();

        // Three trigger coins at x 6, 24 and 82 on layer 0. The array order is the order that
        // State and LevelLoader.collectables both see.
        coins = new[] { 6f, 24f, 82f }.Select(x => Box("Coin", x, 0.5f, 1, 1, 0, true)).ToArray();
        foreach (var coin in coins)
        {
            // Collectable.SetCollected reads this SpriteRenderer through GetComponent, so a coin
            // without one would throw when it is collected.
            coin.AddComponent<SpriteRenderer>();
            coin.AddComponent<Collectable>();
        }

        // Trigger columns ten units tall (y 0 to 10), so the player crosses them whether on the
        // ground or in the air below y 10.
        var wind = Box("Wind", 27, 5, 1, 10, 0, true).AddComponent<EnvironmentTrigger>();
        Engine.Set(wind, "windDirection", new Vector2(-2, 0));
        Engine.Set(wind, "snowing", true);
        var calm = Box("Calm", 33, 5, 1, 10, 0, true).AddComponent<EnvironmentTrigger>();
        Engine.Set(calm, "keepPreviousSnowSettings", true);

        teleporter = Box("Teleporter", 56, 1.5f, 1, 3, 0, true).AddComponent<Teleporter>();
        Engine.Set(teleporter, "teleportTo", Place(new GameObject("TeleportTarget"), 66, 1).transform);

        // lockToPlayer is a public field and is set directly; the other options are private and
        // are set by name.
        var zoom = Box("CameraZone", 70, 5, 1, 10, 0, true).AddComponent<CameraTrigger>();
        zoom.lockToPlayer = true;
        Engine.Set(zoom, "min_x", 66f);
        Engine.Set(zoom, "fov", 8f);
        Engine.Set(zoom, "lockY", true);
        Engine.Set(zoom, "setPosition", true);
        Engine.Set(zoom, "position", new Vector2(75, 4));
        Engine.Set(zoom, "changeColor", true);
        Engine.Set(zoom, "color", new Color(0.2f, 0.2f, 0.3f));
        var back = Box("CameraZone", 90, 5, 1, 10, 0, true).AddComponent<CameraTrigger>();
        back.lockToPlayer = true;
        Engine.Set(back, "changeColor", true);
        Engine.Set(back, "changeToDefault", true);

        // The start and stop triggers at x 76 and 88 bracket the Rubble object placed at x 80
        // below, which carries the Earthquake behaviour.
        Box("EarthquakeStart", 76, 5, 1, 10, 0, true).AddComponent<EarthquakeTrigger>();
        Engine.Set(Box("EarthquakeStop", 88, 5, 1, 10, 0, true).AddComponent<EarthquakeTrigger>(), "isStopEarthquake", true);

        Box("AltFinish", 92, 7, 1, 1, 0, true).tag = "AltFinish";
        Box("Finish", 96, 1.5f, 1, 3, 0, true).tag = "Finish";

        // A z of −10 matches the depth CameraMovement writes every LateUpdate. The background
        // colour is set here, before the next frame's Start, so CameraMovement records it as its
        // default.
        var camera = Place(new GameObject("Main Camera"), 2, 1, -10);
        camera.AddComponent<Camera>().backgroundColor = new Color(0.5f, 0.7f, 1);
        camera.AddComponent<CameraMovement>();

        var screens = new GameObject("Screens").AddComponent<PauseFinishManager>();
        pauseScreen = new GameObject("PauseScreen");
        finishScreen = new GameObject("FinishScreen");
        // Both screens start hidden; PauseFinishManager is only handed references to them.
        pauseScreen.SetActive(false);
        finishScreen.SetActive(false);
        Engine.Set(screens, "pauseScreen", pauseScreen);
        Engine.Set(screens, "finishScreen", finishScreen);

        // State reports this tilemap's tileCount. The gradient runs from yellow at 0 to red at 1;
        // with the shown Gradient, 0.5 gives (1, 0.46, 0.008).
        heatmap = new GameObject("Heatmap").AddComponent<Tilemap>();
        var drawDeaths = heatmap.gameObject.AddComponent<DrawDeaths>();
        Engine.Set(drawDeaths, "tilemap", heatmap);
        Engine.Set(drawDeaths, "whiteTile", new Tile());
        Engine.Set(drawDeaths, "gradient", new Gradient
        {
            colorKeys = new[] { new GradientColorKey(Color.yellow, 0), new GradientColorKey(Color.red, 1) }
        });

        // Kept as statics as well as given to Particles, so State can add up how many times each
        // system was played.
        deathParticles = new GameObject("DeathParticles").AddComponent<ParticleSystem>();
        dasherParticles = new GameObject("DasherParticles").AddComponent<ParticleSystem>();
        var particles = new GameObject("Particles").AddComponent<Particles>();
        Engine.Set(particles, "deathParticles", deathParticles);
        Engine.Set(particles, "dasherParticles", dasherParticles);

        // State prints how many particles this system has emitted.
        snow = new GameObject("Snow").AddComponent<ParticleSystem>();
        Engine.Set(new GameObject("Environment").AddComponent<Environment>(), "snow", snow);
        Place(new GameObject("Rubble"), 80, 6).AddComponent<Earthquake>();

        var loader = new GameObject("LevelLoader").AddComponent<LevelLoader>();
        loader.collectables = coins;
        loader.hideOnEasyMode = new[] { spikes };
        loader.showOnEasyMode = new[] { bridge };

        // This frame runs Awake, then Start, for every behaviour added above whose object is
        // active, so all Engine.Set values are in place before either runs. It also applies the
        // first physics step.
        Engine.Frame();
    }

    // One typed line: "N key…" holds keys for N frames, or esc, menu, level, setting NAME VALUE.
    public static void Play(string line)
    {
        // RemoveEmptyEntries drops repeated spaces. An empty or blank line gives no words, so
        // FirstOrDefault returns null and the case below does nothing.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "esc":
                // The key counts as down for this one frame only, because Frame clears Input.down
                // at its end.
                Input.PressKey(KeyCode.Escape);
                Engine.Frame();
                break;
            case "menu":
                PauseFinishManager.instance.Menu();
                break;
            case "level":
                Load();
                break;
            case "setting":
                // Setting names are matched without regard to case. A missing word or an unknown
                // name throws, and Program's loop catches the exception and prints it.
                SettingsManager.instance.ChangeSetting(Enum.Parse<Setting>(words[1], true), words[2]);
                break;
            default:
                // Example: "30 right dash" sets Horizontal and Jump to 1, runs 30 frames (0.6 s at
                // 0.02 s each), then releases every axis.
                Hold(words);
                for (var i = 0; i < int.Parse(words[0]); i++)
                {
                    Engine.Frame();
                }

                // With no keys, every axis returns to 0, so nothing stays held into the next line.
                Hold();
                break;
        }
    }

    public static string State()
    {
        var scene = SceneManager.GetActiveScene().name;
        var player = PlayerMovement.Instance;
        // Before a player exists, or once it is destroyed (the stub's == treats destroyed objects
        // as null), only time and scene are reported.
        if (player == null) return $"t={Time.time:F2} scene={scene}";

        // Every read below depends on Load having run: coins, the singletons, and the particle,
        // snow and heatmap statics. Numbers use F2 under the invariant culture Program sets, e.g.
        // (2.00, 0.50).
        return $"t={Time.time:F2} pos={Show(player.transform.position)} vel={Show(player._rigidbody2D.velocity)}"
            + $" coins={coins.Count(c => c.GetComponent<Collectable>().collected)} deaths={player.deathPositions.Count}"
            + $" paused={PauseFinishManager.instance.paused} finished={PauseFinishManager.instance.finished}"
            + $" camera={Show(Camera.main.transform.position)} scene={scene} wind={Show(Environment.instance.windDirection)}"
            + $" snow={Environment.instance.snowing}/{snow.emitted} earthquake={Earthquake.instance.running}"
            + $" particles={deathParticles.played + dasherParticles.played} tiles={heatmap.tileCount}";
    }

    private static void Hold(params string[] keys)
    {
        // Opposite keys cancel: "left right" gives 1 − 1 = 0. An axis that is not named is set to
        // 0 rather than left as it was.
        Input.SetAxis("Horizontal", (keys.Contains("right") ? 1 : 0) - (keys.Contains("left") ? 1 : 0));
        Input.SetAxis("Vertical", (keys.Contains("up") ? 1 : 0) - (keys.Contains("down") ? 1 : 0));
        // The word "dash" drives the Jump axis.
        Input.SetAxis("Jump", keys.Contains("dash") ? 1 : 0);
    }

    /// <summary>
    /// z defaults to 0; only the camera is placed at another depth.
    /// </summary>
    private static GameObject Place(GameObject gameObject, float x, float y, float z = 0)
    {
        gameObject.transform.position = new Vector3(x, y, z);
        return gameObject;
    }

    private static GameObject Box(string name, float x, float y, float width, float height, int layer, bool isTrigger)
    {
        // Position is the box's centre, so width 45 at x 17.5 spans x −5 to 40.
        var box = Place(new GameObject(name) { layer = layer }, x, y);
        var collider = box.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(width, height);
        // In Physics2D.Step, triggers do not block movement and send OnTriggerEnter2D instead;
        // solid boxes stop bodies.
        collider.isTrigger = isTrigger;
        return box;
    }

    /// <summary>
    /// Two decimals per axis. A Vector3 argument is converted implicitly and its z is dropped.
    /// </summary>
    private static string Show(Vector2 v) => $"({v.x:F2}, {v.y:F2})";
}
