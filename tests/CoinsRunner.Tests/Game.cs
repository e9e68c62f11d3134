// Test helper: a fresh engine, a temp data folder and the example's scenes; drives the game as the player does.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base for every test. The tests drive shared static engine state (Host, MainController.i,
/// Physics2D), so the assembly attribute above runs them one at a time.
/// </summary>
public abstract class Game : IDisposable {
    protected readonly string dataFolder;

    protected Game() {
        // A new folder per test keeps one test's save.gd from leaking into the next.
        dataFolder = Path.Combine(Path.GetTempPath(), "coinsrunner-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataFolder);
        Host.Reset();
        // A fixed seed of 1 makes each test see the same generator choices on every run.
        Host.SetSeed(1);
        Host.DataPath = dataFolder;
        // The private static field is set by name. If it is renamed, GetField returns null and
        // SetValue throws a NullReferenceException before any test body runs.
        typeof(GameWorldController).GetField("MOVE_WORLD", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    public void Dispose() {
        Host.Reset();
        // Restores the default screen size, since a scenery test switches to 1024x768.
        Host.SetScreen(1920, 1080);
        Directory.Delete(dataFolder, true);
    }

    // The game scene as the loading screen hands it over, and its first frames.
    protected void StartGame() {
        Host.Load(Scenes.BuildGame);
        Host.Run(0.5f);
    }

    protected void Do(string command) {
        // Command returns null on success. Anything else is the error text, which the failed
        // assertion then shows.
        Assert.Null(Program.Command(command));
    }

    protected string Screen() {
        return Program.ScreenText();
    }

    protected string SavePath { get { return Path.Combine(dataFolder, "save.gd"); } }

    /// <summary>
    /// Starts from PlayerData's defaults, so fields the edit leaves alone keep their default
    /// values. Call it before StartGame so the game loads it.
    /// </summary>
    protected void Save(Action<PlayerController.PlayerData> edit) {
        PlayerController.PlayerData data = new PlayerController.PlayerData();
        edit(data);
        File.WriteAllText(SavePath, JsonUtility.ToJson(data));
    }

    protected PlayerController.PlayerData Saved() {
        return JsonUtility.FromJson<PlayerController.PlayerData>(File.ReadAllText(SavePath));
    }

    // The player quits and starts the game again on the same data folder.
    protected void Restart() {
        // The data folder is kept, so the save written by the previous session is what gets
        // loaded.
        Host.Reset();
        StartGame();
    }

    // From the menu to a moving world: Play, then the instructions (first start) or the countdown.
    protected void StartRun() {
        Do("click Play");
        Do("wait 1.5");
        // The instructions button exists only on a first start. FindButton gives null when it is
        // absent.
        if (Program.FindButton("Instructions", 0) != null) Do("click Instructions");
        // Capped at 300 frames so a countdown that never finishes fails the assertion below
        // instead of hanging.
        for (int i = 0; i < 300 && !GameWorldController.IsWorldMoving(); i++) Host.RunFrame();
        Assert.True(GameWorldController.IsWorldMoving());
    }

    // Moves what the generator put on the road far ahead; the generator waits until it comes back.
    protected void ClearRoad() {
        foreach (Movable m in World.obstacleContainer.movables) m.t.localPosition += new Vector3(1000, 0, 0);
    }

    protected Obstacle Place(int prefab, float x) {
        Obstacle o = UnityEngine.Object.Instantiate(World.obstacleContainer.obstaclePrefabs[prefab], World.obstacleContainer.transform);
        World.obstacleContainer.addOnPosition(o, x, true);
        return o;
    }

    protected Collectable Drop(int prefab, float x) {
        Collectable c = UnityEngine.Object.Instantiate(World.obstacleContainer.collectablePrefabs[prefab], World.obstacleContainer.transform);
        World.obstacleContainer.addOnPosition(c, x, true);
        return c;
    }

    protected static MainController Main { get { return MainController.i; } }
    protected static GameWorldController World { get { return MainController.i.gameWorldController; } }
    protected static CharacterController Runner { get { return MainController.i.characterController; } }
}
