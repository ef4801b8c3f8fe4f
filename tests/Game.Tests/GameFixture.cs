using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game from its first scene in a fresh save folder, and plays it as a player would.
public abstract class GameTest : IDisposable
{
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));

    protected void StartGame()
    {
        // A fresh process: the store that Purchaser keeps in a static field is gone.
        typeof(Purchaser).GetField("_storeController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Program.StartGame(saveFolder);
    }

    // Restarts the game on the same saves, as a player who quits and comes back.
    protected void RestartGame()
    {
        StartGame();
        Assert.True(Host.RunUntil(Program.MainMenuIsShown, 30f));
    }

    protected void StartAtMainMenu()
    {
        StartGame();
        Assert.True(Host.RunUntil(Program.MainMenuIsShown, 30f));
    }

    protected static void Click(string path)
    {
        Assert.True(Host.Click(Host.Find<Selectable>(path)), "could not click " + path);
        Host.Advance(0.5f);
    }

    protected static string TextOf(string path)
    {
        return Host.Find<Text>(path).text;
    }

    protected static bool IsOpen(string path)
    {
        return Host.Find<CanvasGroup>(path).alpha == 1f;
    }

    protected static string Say(string key)
    {
        return LanguageManager.singleton.GetString(key);
    }

    public void Dispose()
    {
        Assert.Empty(Host.errors);
        Host.Reset();
        if (Directory.Exists(saveFolder))
        {
            Directory.Delete(saveFolder, true);
        }
    }
}
