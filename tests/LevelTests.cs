/*
 * Drives one level through the same typed lines the console start uses, then checks movement,
 * dashing, water, wind, death, coins, finishing, pausing, saves, settings, teleporting, the
 * camera, the earthquake and the death heatmap. xUnit makes a new instance for each test, so the
 * constructor resets the engine, clears PlayerPrefs and starts the normal level before every test.
 * The static properties read the player, slot-0 save and coin flags afresh on each use, so they
 * follow any level reloaded by "level". Tests run one at a time because all this state is static.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state and PlayerPrefs are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs, through the level that the start builds and its typed lines.
public class LevelTests
{
    /// <summary>
    /// Expression-bodied, so after a "level" reload it returns whichever player instance is
    /// current.
    /// </summary>
    private static PlayerMovement Player => PlayerMovement.Instance;
    private static Vector3 Position => Player.transform.position;
    private static Vector2 Velocity => Player._rigidbody2D.velocity;
    /// <summary>
    /// Reads slot 0 from PlayerPrefs each time, so it shows only what the level has saved so far.
    /// </summary>
    private static Save Saved => SaveLoadSystem.instance.Load(0);
    /// <summary>
    /// One flag per coin in level order, taken from each coin's Collectable.
    /// </summary>
    private static bool[] Coins => Level.coins.Select(c => c.GetComponent<Collectable>().collected).ToArray();

    /// <summary>
    /// Starts from a cleared engine, no prefs and normal mode, so no test sees another test's saves
    /// or objects.
    /// </summary>
    public LevelTests()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Level.Start(false);
    }

    /// <summary>
    /// Lines run in order, and nothing here catches an exception, so a throwing line fails the test
    /// and skips the rest.
    /// </summary>
    private static void Play(params string[] lines)
    {
        foreach (var line in lines)
        {
            Level.Play(line);
        }
    }

    /// <summary>
    /// Moves the transform only; velocity and other player state stay as they were.
    /// </summary>
    private static void Put(float x, float y) => Player.transform.position = new Vector3(x, y);

    [Fact]
    public void LevelStartLoadsTheSaveAndEasyMode()
    {
        // Replaces the constructor's level with an easy-mode one.
        Engine.Reset();
        Level.Start(true);
        SaveLoadSystem.instance.Save(0, new Save(false, new[] { true, false, true }, new[] { 12, 3 }));
        // "level" reloads from slot 0, so the coins and checkpoint x of 12 come from the save
        // written just above.
        Play("level");

        Assert.Equal(new[] { true, false, true }, Coins);
        Assert.False(Level.coins[0].GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(12, Position.x);
        Assert.False(LevelLoader.instance.hideOnEasyMode[0].activeSelf);
        Assert.True(LevelLoader.instance.showOnEasyMode[0].activeSelf);
    }

    [Fact]
    public void RunAndJumpInCoyoteTimeAndOnceMore()
    {
        Assert.Equal(2, Position.x); // a saved checkpoint of (0, 0) is not restored
        Play("10 right");
        // Ten steps of "right" reach the running speed of 8.
        Assert.Equal(8, Velocity.x);

        // Waits two steps, then presses up once; a jump shows as a vertical velocity of exactly
        // 30.
        bool Jumped()
        {
            Play("2", "1 up");
            return Velocity.y == 30;
        }

        Assert.True(Jumped()); // grounded
        Assert.True(Jumped()); // coyote time
        Assert.True(Jumped()); // double jump
        // Ground, coyote time and the double jump are used up, so a fourth jump fails until the
        // reset below.
        Assert.False(Jumped());
        Player.ResetDoubleJump();
        Assert.True(Jumped());
    }

    [Fact]
    public void DashThenCoolDownFasterOnTheGround()
    {
        Put(62, 0.53f);
        Play("10 right", "2 right dash");
        // The dash sets speed 24 and turns gravity off and the trail on.
        Assert.Equal(24, Velocity.x);
        Assert.Equal(0, Player._rigidbody2D.gravityScale);
        Assert.True(Player.GetComponent<TrailRenderer>().emitting);

        // After 16 steps the dash is over, and the dash asked for right away is refused by the
        // cooldown, leaving speed 8 and gravity 10.
        Play("16 right", "1 right dash");
        Assert.Equal(8, Velocity.x);
        Assert.Equal(10, Player._rigidbody2D.gravityScale);
        Assert.False(Player.GetComponent<TrailRenderer>().emitting);

        Play("1 right dash"); // 1.5 s of cooldown over in 0.4 s on the ground
        Assert.Equal(24, Velocity.x);

        Play("16 right");
        // ResetDash ends the cooldown at once, so the next dash starts straight after the 16
        // steps.
        Player.ResetDash();
        Play("1 right dash");
        Assert.Equal(24, Velocity.x);
    }

    [Fact]
    public void SwimUpSinkAndDashInTheWater()
    {
        Put(17, 1.5f);
        Play("40 up");
        // In water gravity is off and holding up makes the player rise.
        Assert.Equal(0, Player._rigidbody2D.gravityScale);
        Assert.True(Velocity.y > 1);

        Play("20");
        // With no input the player sinks slowly, by no more than 0.5.
        Assert.InRange(Velocity.y, -0.5f, 0);

        Play("10 right");
        var before = Velocity.x;
        Play("1 right dash");
        // A water dash triples the speed plus 0.15: from 2 it gives 3 × 2.15 = 6.45, checked to 3
        // decimals.
        Assert.Equal(3 * (before + 0.15f), Velocity.x, 3);
    }

    [Fact]
    public void DasherSendsThePlayerOnUntilAWall()
    {
        Put(38, 0.53f);
        Play("5 right", "1 right dash", "10 right");
        // The dasher sets speed 20 with gravity off and plays its particles once.
        Assert.Equal(20, Velocity.x);
        Assert.Equal(0, Player._rigidbody2D.gravityScale);
        Assert.Equal(1, Level.dasherParticles.played);

        Play("30");
        // Thirty idle steps carry the player on until a wall stops it between x 51 and 53, and the
        // trail stops there.
        Assert.InRange(Position.x, 51, 53);
        Assert.False(Player.GetComponent<TrailRenderer>().emitting);
    }

    [Fact]
    public void WindPushesAndSnowFallsOrIsKept()
    {
        Put(25, 0.53f);
        Play("20 right", "10");
        // Inside the wind zone the wind is (-2, 0) and pushes the running player back, and snow is
        // emitted.
        Assert.Equal(new Vector2(-2, 0), Environment.instance.windDirection);
        Assert.True(Velocity.x < 0);
        Assert.True(Level.snow.emitted > 0);

        Put(32, 0.53f);
        Play("10 right");
        // A further zone clears the wind but keeps the snow falling.
        Assert.Equal(Vector2.zero, Environment.instance.windDirection);
        Assert.True(Environment.instance.snowing);
    }

    [Fact]
    public void DeathGivesBackCoinsAndRespawnsAtTheCheckpoint()
    {
        Play("50 right");
        Assert.Single(Player.deathPositions);
        // Dying returns every coin taken since the checkpoint, plays the death particles and hides
        // the player.
        Assert.Equal(new[] { false, false, false }, Coins);
        Assert.Empty(Player.collectedAfterCheck);
        Assert.Equal(1, Level.deathParticles.played);
        Assert.False(Player.GetComponent<SpriteRenderer>().enabled);

        Play("72");
        Assert.True(Player.GetComponent<SpriteRenderer>().enabled);
        // After 72 steps the player shows again at the checkpoint, between x 2 and 3.
        Assert.InRange(Position.x, 2, 3);

        Put(45, 0);
        Play("200");
        // Left idle at (45, 0) for 200 steps, the player dies a second time.
        Assert.Equal(2, Player.deathPositions.Count);
    }

    [Fact]
    public void CoinsAreCollectedOnce()
    {
        Play("40 right");
        Assert.Equal(new[] { true, false, false }, Coins);
        Assert.False(Level.coins[0].GetComponent<SpriteRenderer>().enabled);
        // The coin counts as taken after the checkpoint, so a death would give it back.
        Assert.Single(Player.collectedAfterCheck);

        SaveLoadSystem.instance.Save(0, new Save(false, new[] { true, false, false }, new[] { 0, 0 }));
        Play("level", "50 right");
        Assert.Single(Player.deathPositions);
        // A coin that came from the save stays taken when the player dies.
        Assert.Equal(new[] { true, false, false }, Coins);
    }

    [Fact]
    public void FinishSavesDrawsDeathsAndFreesTheCamera()
    {
        // Dies, waits for the respawn, then runs from x 80 to the finish, collecting only the
        // third coin.
        Play("50 right", "80");
        Put(80, 0.53f);
        Play("150 right");
        Assert.True(PauseFinishManager.instance.finished);
        Assert.True(Level.finishScreen.activeSelf);
        Assert.True(Saved.completed);
        Assert.Equal(new[] { false, false, true }, Saved.coinsCollected);
        Assert.Equal(1, Level.heatmap.tileCount);
        // The one death fills its tile with the whole share, so that tile is full red.
        Assert.Equal(Color.red, Level.heatmap.GetColor(new Vector3Int(9, 1, 0)));

        var camera = Camera.main.transform.position;
        Play("10 up");
        // Finishing removes CameraMovement, and "up" then moves the camera up by 2.
        Assert.Null(Camera.main.GetComponent<CameraMovement>());
        Assert.Equal(camera.y + 2, Camera.main.transform.position.y, 3);

        Level.finishScreen.SetActive(false);
        // After the finish, esc brings the finish screen back instead of pausing.
        Play("esc");
        Assert.True(Level.finishScreen.activeSelf);
        Assert.False(PauseFinishManager.instance.paused);

        Play("level");
        Put(92, 7);
        Play("1");
        // Finishing from (92, 7) marks the hidden finish and keeps the level completed.
        Assert.True(Saved.hiddenCompleted);
        Assert.True(Saved.completed);
    }

    [Fact]
    public void PauseFreezesAndMenuSavesOnlyWhenPaused()
    {
        var before = PlayerPrefs.GetString("save-1");
        Play("menu");
        // Going to the menu unpaused leaves the stored saves unchanged and loads the Map scene.
        Assert.Equal(before, PlayerPrefs.GetString("save-1"));
        Assert.Equal("Map", SceneManager.GetActiveScene().name);

        SaveLoadSystem.instance.Save(0, new Save(true, new bool[3], new[] { 0, 0 }));
        Play("level", "40 right", "esc", "1");
        Assert.True(Level.pauseScreen.activeSelf);
        var position = Position;
        Play("10 right");
        // While paused, ten steps of input leave the player where it was.
        Assert.Equal(position, Position);

        Play("esc");
        Assert.False(Level.pauseScreen.activeSelf);
        Assert.True(Player._rigidbody2D.simulated);

        // Going to the menu from pause saves the checkpoint, the coins and completion, then
        // destroys the player.
        Play("esc", "menu");
        Assert.Equal(new[] { 2, 1 }, Saved.checkpoint);
        Assert.Equal(new[] { true, false, false }, Saved.coinsCollected);
        Assert.True(Saved.completed);
        Assert.True(PlayerMovement.Instance == null);
    }

    [Fact]
    public void SaveSlotsKeepThirtyLevels()
    {
        var saves = SaveLoadSystem.instance;
        saves.Save(4, true, new[] { true, false, true }, new Vector2(3.4f, 5.6f), true);
        saves.Save(5, new Save(true, new[] { false, true, false }, new[] { 7, 8 }));
        // The checkpoint is stored rounded: (3.4, 5.6) becomes [3, 6].
        Assert.Equal(new[] { 3, 6 }, saves.Load(4).checkpoint);
        Assert.True(saves.Load(4).hiddenCompleted);
        Assert.Equal(new[] { false, true, false }, saves.Load(5).coinsCollected);
        Assert.Equal(30, saves.LoadAll().Length);

        saves.SaveBlank();
        Assert.False(saves.Load(4).completed);

        // A stored string that holds one save and a trailing separator makes LoadAll give
        // uncompleted saves for every slot, even the one whose JSON says completed.
        PlayerPrefs.SetString(saves.prefName, JsonUtility.ToJson(new Save(true, new bool[3], new[] { 1, 1 })) + "<SEP>");
        Assert.All(saves.LoadAll(), save => Assert.False(save.completed));
    }

    [Fact]
    public void SettingsHaveDefaultsAndChange()
    {
        var settings = SettingsManager.instance;
        // With no stored settings, fps defaults to 60.
        Assert.Equal(60, settings.GetSettings().fps);
        settings.SetSettings(false, false, false, true, 30);
        Assert.True(settings.GetSettings().forceFps);
        settings.SetSettings(new Settings(true, true, true, false, 60));
        Play("setting Fps 144");
        Assert.Equal(144, settings.GetSettings().fps);
        // A setting that cannot be parsed throws FormatException, and an unknown Setting throws
        // ArgumentOutOfRangeException.
        Assert.Throws<FormatException>(() => settings.ChangeSetting(Setting.ShowTrails, "maybe"));
        Assert.Throws<ArgumentOutOfRangeException>(() => settings.ChangeSetting((Setting)99, "true"));

        // With particles off a death still counts but plays no particles.
        Play("setting ShowParticles false", "50 right");
        Assert.Single(Player.deathPositions);
        Assert.Equal(0, Level.deathParticles.played);
    }

    [Fact]
    public void TeleporterMovesToItsTargetOrOneAxis()
    {
        Put(55.1f, 0.53f);
        Play("2");
        // By default the teleporter moves the player on both axes.
        Assert.InRange(Position.x, 66, 66.5f);
        Assert.InRange(Position.y, 0.9f, 1);

        // With moveX only x changes and y stays near 0.53; with moveY only y changes.
        Engine.Set(Level.teleporter, "moveX", true);
        Put(55.1f, 0.53f);
        Play("2");
        Assert.InRange(Position.x, 66, 66.5f);
        Assert.InRange(Position.y, 0.5f, 0.6f);

        Engine.Set(Level.teleporter, "moveX", false);
        Engine.Set(Level.teleporter, "moveY", true);
        Put(55.1f, 0.53f);
        Play("2");
        Assert.InRange(Position.x, 55, 55.5f);
        Assert.InRange(Position.y, 0.9f, 1);
    }

    [Fact]
    public void CameraZoneMovesZoomsAndHoldsTheCamera()
    {
        Put(68.5f, 0.53f);
        Play("5 right", "100");
        var camera = Camera.main;
        Assert.True(CameraMovement.instance.reachedTarget);
        // In the zone the camera follows x, holds y at 4, zooms toward 8 and tints the background.
        Assert.Equal(new Vector3(Position.x, 4, -10), camera.transform.position);
        Assert.InRange(camera.orthographicSize, 7.9f, 8);
        Assert.Equal(0.2f, camera.backgroundColor.r, 2);

        Put(63, 0.53f);
        Play("1");
        // Here the zone clamps the camera's x to 66.
        Assert.Equal(66, camera.transform.position.x);

        Put(89, 0.53f);
        Play("10 right");
        // Leaving through the last zone restores the default colour and frees y.
        Assert.Equal(CameraMovement.instance.defaultColor, CameraMovement.instance.targetColor);
        Assert.False(CameraMovement.instance.lockY);
    }

    [Fact]
    public void EarthquakeShakesUntilStopped()
    {
        var rubble = Earthquake.instance.transform;
        Put(74, 0.53f);
        Play("30 right");
        Assert.True(Earthquake.instance.running);
        // While the quake runs the rubble moves off (80, 6); stopping it puts the rubble back
        // exactly.
        Assert.NotEqual(new Vector3(80, 6), rubble.position);

        Put(86, 0.53f);
        Play("30 right");
        Assert.False(Earthquake.instance.running);
        Assert.Equal(new Vector3(80, 6), rubble.position);
    }

    [Fact]
    public void SaveLevelWithFewerThanThreeCoinsSavesBlankCoins()
    {
        // Only two collectables, so SaveLevel keeps completion but stores blank coin flags.
        LevelLoader.instance.collectables = Level.coins[..2];
        var save = LevelLoader.instance.SaveLevel();
        Assert.True(save.completed);
        Assert.Equal(new bool[3], save.coinsCollected);
    }

    [Fact]
    public void DeathsSharingATileAreColouredByTheirShare()
    {
        Player.deathPositions.AddRange(new[] { new Vector2(3.2f, 1), new Vector2(2.9f, 0.8f), new Vector2(7, 1) });
        DrawDeaths.instance.Draw();
        Assert.Equal(2, Level.heatmap.tileCount);
        // The first two deaths share tile (3, 1), giving 2 of 3 deaths and a yellow-to-red lerp of
        // 2/3; the lone death at (7, 1) gives 1/3.
        Assert.Equal(Color.Lerp(Color.yellow, Color.red, 2 / 3f), Level.heatmap.GetColor(new Vector3Int(3, 1, 0)));
        Assert.Equal(Color.Lerp(Color.yellow, Color.red, 1 / 3f), Level.heatmap.GetColor(new Vector3Int(7, 1, 0)));
    }
}
