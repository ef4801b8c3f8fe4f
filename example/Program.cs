// The start: plays the engine's part. It registers the scene builders, loads the first scene
// (the logo and the persistent managers), runs the frame loop until the logo has brought up
// Menu_Main, and plays the main menu: with a name on the command line it creates that profile
// when there is none yet. Then it prints the current profile and the scene it reached.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        StartGame(Path.Combine(Environment.CurrentDirectory, "PersistentData"));
        if (!Host.RunUntil(() => MainMenuIsShown(), 30f))
        {
            Console.WriteLine("The main menu did not open.");
            return 1;
        }

        MainMenuCanvasDisplay mainMenu = UnityEngine.Object.FindObjectOfType<MainMenuCanvasDisplay>();
        if (args.Length > 0 && !GameDataManager.singleton.hasDefaultCurrentPlayerProfile)
        {
            Host.Type(mainMenu.createPlayerNameInputField, args[0]);
            Host.Click(Host.Find<UnityEngine.UI.Button>("MainMenuCanvas/CreatePlayerProfilePanel/ConfirmButton"));
            Host.Advance(1f);
        }

        PlayerProfile profile = GameDataManager.singleton.currentPlayerProfile;
        Console.WriteLine("Profile: " + (profile.playerName == string.Empty ? "(none)" : profile.playerName) + ", difficulty " + profile.gameDifficulty);
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
        return Host.errors.Count == 0 ? 0 : 1;
    }

    // Starts the game from its first scene with saves in the folder given.
    public static void StartGame(string persistentDataPath)
    {
        Host.Reset();
        Directory.CreateDirectory(persistentDataPath);
        Application.persistentDataPath = persistentDataPath;
        Scenes.Register();
        Host.LoadFirstScene(Scenes.FirstScene);
    }

    public static bool MainMenuIsShown()
    {
        if (SceneManager.GetActiveScene().name != "Menu_Main")
        {
            return false;
        }
        MainMenuCanvasDisplay mainMenu = UnityEngine.Object.FindObjectOfType<MainMenuCanvasDisplay>();
        return mainMenu != null && (mainMenu.startPanelCanvasGroup.alpha == 1f || mainMenu.createPlayerProfilePanelCanvasGroup.alpha == 1f);
    }
}
