using System;
using System.IO;
using System.Reflection;
using SinglePlayerMode;
using UnityEngine;
using UnityEngine.SceneManagement;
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

    // Fills in and confirms the main menu's create-profile panel.
    protected static void CreateProfile(string name = "Alice", string difficulty = "normal")
    {
        Host.Type(Host.Find<InputField>("MainMenuCanvas/CreatePlayerProfilePanel/PlayerNameInputField"), name);
        Click("MainMenuCanvas/CreatePlayerProfilePanel/DifficultyToggles/" + difficulty);
        Click("MainMenuCanvas/CreatePlayerProfilePanel/ConfirmButton");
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

// A battle against the AI reached from the start: the single-player menu, a story stage or a
// challenge map, and what the player sees and does there.
public abstract class BattleTest : GameTest
{
    protected const string Menu = "SinglePlayerMenuCanvas/";
    protected const string UI = "InGameUICanvas/";
    protected const string HUD = UI + "HUDPanel/";
    protected const string Selection = UI + "CharacterSelectionPanel/";
    protected const string GameOver = UI + "GameOverPanel/";
    protected const string Modal = "ModalPanelCanvas/ModalPanel/Dialogue/";

    protected static PlayerProfile Profile
    {
        get { return GameDataManager.singleton.currentPlayerProfile; }
    }

    protected static GameMaster Master
    {
        get { return GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>(); }
    }

    protected static string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    protected static CrystalTree Tree(int index)
    {
        return Host.Find<CrystalTree>("Map/CrystalTreeGroup" + index + "/CrystalTree" + index);
    }

    protected static string SpawnPoint(int tree, int point)
    {
        return "Map/CrystalTreeGroup" + tree + "/PortalSpawnPoint" + point;
    }

    protected static int TreeOf(PlayerList owner)
    {
        return Array.FindIndex(Master.mapCrystalTrees, tree => tree.owner == owner);
    }

    protected static int Crystals()
    {
        return int.Parse(TextOf(HUD + "MagicalCrystalText"));
    }

    protected static void Tap(string path)
    {
        Assert.True(Host.Tap(Host.Find(path)), "could not tap " + path);
        Host.Advance(0.5f);
    }

    // A new profile in performance mode (the coarser physics step plays a battle faster), with
    // the story progress and challenge net wins given, then Menu_Single_Player.
    protected void EnterSinglePlayerMenu(string difficulty = "normal", int progress = 0, int netWins = 0)
    {
        StartAtMainMenu();
        CreateProfile("Alice", difficulty);
        Click("MainMenuCanvas/StartPanel/ConfigurationButton");
        Click("MainMenuCanvas/ConfigurationPanel/PerformanceToggle");
        Click("MainMenuCanvas/ConfigurationPanel/ConfirmButton");
        Profile.UpdateSinglePlayerProgress(progress);
        if (netWins > 0)
        {
            Profile.UpdateChallengeNetWins(netWins);
            RestartGame();
        }
        Click("MainMenuCanvas/StartPanel/SinglePlayerButton");
        Assert.True(Host.RunUntil(() => Scene == "Menu_Single_Player" && IsOpen(Menu + "StartPanel"), 5f));
    }

    // The stage's button and its pre-game manga, then the battle until the clock runs, the help
    // panel of a first play closed.
    protected static void PlayStoryStage(int stage)
    {
        Click(Menu + "StartPanel/StoryModeButton");
        Click(Menu + "StoryModePanel/Stage" + stage);
        int pages = SinglePlayerDataManager.singleton.storyModeDataArray[stage].preGameMangaPageIndexArray.Length;
        for (int i = 0; i < pages * Scenes.MangaFramesPerPage; i++)
        {
            Host.Advance(i % Scenes.MangaFramesPerPage == 0 ? 1f : 0f);
            Click(Menu + "MangaPanel/TapButton");
        }
        Assert.True(Host.RunUntil(() => Scene == "Single_Story_Stage_" + stage, 3f));
        Host.Advance(1f);
        if (IsOpen(UI + "HelpPanel"))
        {
            Click(UI + "HelpPanel/CloseButton");
        }
    }

    protected static void StartChallenge()
    {
        Click(Menu + "StartPanel/ChallengeModeButton");
        Click(Menu + "ChallengeModePanel/StartButton");
        Assert.True(Host.RunUntil(() => Array.IndexOf(Scenes.ChallengeMapScenes, Scene) >= 0, 3f));
        Host.Advance(1f);
    }

    protected static void SelectPortals(params int[] types)
    {
        foreach (int type in types)
        {
            Click(Selection + "PortalToggle" + type);
        }
    }

    protected static void BuildPortal(int tree, int point, int type)
    {
        Tap(SpawnPoint(tree, point));
        Click(UI + "PortalPanel/PortalButton" + type);
    }

    protected static int UnitsOf(PlayerList owner)
    {
        int count = 0;
        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("MagicalGirl"))
        {
            BaseCharacter character = unit.GetComponent<BaseCharacter>();
            if (character._ownerInt == (int)owner && !character.isHero && character.myState != BaseCharacter.CharacterState.Retreat)
            {
                count++;
            }
        }
        return count;
    }

    protected static string Clock()
    {
        return TextOf(HUD + "CountDownTimerText");
    }

    protected static void RunClockTo(string time)
    {
        Assert.True(Host.RunUntil(() => Clock() == time, 400f), "the clock did not reach " + time);
    }

    // The award after the bonus entry that the panel shows (a sum or a factor).
    protected static int Blessed(int award)
    {
        string bless = TextOf(GameOver + "BonusEntryText");
        string plus = Say("GameOverPanelDisplayForChallenge_001");
        return bless.StartsWith(plus) ? award + int.Parse(bless.Substring(plus.Length)) : award * int.Parse(bless.Substring(2));
    }

    protected static void ConfirmResult()
    {
        Click(GameOver + "ConfirmButton");
        Assert.True(Host.RunUntil(() => Scene == "Menu_Single_Player" && IsOpen(Menu + "ChallengeModePanel"), 5f));
    }
}
