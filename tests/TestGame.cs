// Starts the game as the example does, on a fresh PlayerPrefs folder; tests share the engine's global state, so they run one at a time.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    /// <summary>
    /// Clears the engine, points PlayerPrefs at a new temporary folder and registers the example's scenes.
    /// </summary>
    public static string Reset()
    {
        UnityHost.Reset();
        Time.timeScale = 1;
        var prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(prefs);
        UnityHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        UnityHost.PlayerPrefsPath = prefs;
        Scenes.Register();
        return prefs;
    }

    /// <summary>
    /// Starts scene 0, whose GameEntryPoint loads the first level, and lets it settle.
    /// </summary>
    public static void Start()
    {
        Reset();
        SceneManager.LoadScene(0);
        UnityHost.Seconds(1);
    }

    /// <summary>
    /// A restart: a fresh engine on the same PlayerPrefs folder, started as Start does.
    /// </summary>
    public static void Restart()
    {
        var prefs = UnityHost.PlayerPrefsPath;
        UnityHost.Reset();
        UnityHost.PlayerPrefsPath = prefs;
        Scenes.Register();
        SceneManager.LoadScene(0);
        UnityHost.Seconds(1);
    }
}
