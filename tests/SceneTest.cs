using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game's statics are shared: the tests run one at a time, each in a scene of its own.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test: the example's scene with a fresh persistentDataPath, 1/60 s frames, a fixed seed, the log captured.</summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// A fresh folder per test, so no save files carry over. Dispose deletes it.
    /// </summary>
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "paca-tests", Guid.NewGuid().ToString("N"));
    protected readonly StringWriter Log = new StringWriter();
    readonly TextWriter _console = Console.Out;
    protected GameScene Scene;

    /// <summary>
    /// The game's console output is captured into Log. Dispose restores the console.
    /// </summary>
    protected SceneTest() { Console.SetOut(Log); }

    public void Dispose()
    {
        Console.SetOut(_console);
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }

    /// <summary>Builds the scene; with load, loads it and runs half a second.</summary>
    protected GameScene Launch(bool load = true)
    {
        // Every Launch builds a new scene over the same DataPath, which acts as a relaunch that
        // reads the earlier saves.
        Scene = new GameScene(DataPath);
        // Seeded before Load so that each launch draws the same random values.
        UnityEngine.Random.InitState(7);
        if (load) { Scene.Load(); Scene.Run(0.5f); }
        return Scene;
    }

    protected GameManager Game { get { return Scene.Game; } }
    protected int Score { get { return Game.ScoreManager.Score; } }
    protected int Coins { get { return Game.SaveManager.currentSave.Coins; } }

    /// <summary>Play on the main menu, then the landing on the first cloud.</summary>
    protected void Play()
    {
        Assert.True(GameScene.Press(Scene.PlayButton));
        Scene.Run(1);
    }

    /// <summary>Space for one frame, then the flight to the next cloud.</summary>
    protected void Jump()
    {
        Input.PressKey(KeyCode.Space);
        Scene.Run(2);
    }

    /// <summary>Stands still until the cloud gives way and the run ends.</summary>
    protected void Die()
    {
        // Nine seconds is enough for the cloud to give way and for the game-over screen to show.
        Scene.Run(9);
        Assert.Equal(Menu.MenuState.GameoverMenu, Scene.Screen);
    }
}
