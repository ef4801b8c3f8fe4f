/*
 * Drives the main menu through Host from a fresh start: the logo's wait, creating a profile and
 * its empty-name prompt, texts and font under a Chinese UI culture, the profile slots, the
 * configuration panel and the two mode buttons. Most tests end with RestartGame on the same save
 * folder, so what was chosen must have been written to disk and read back. Dispose fails a test if
 * Host logged any error, so every step here, including reading a damaged settings file, has to run
 * without one.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : GameTest
{
    /// <summary>
    /// BattleTest keeps the same prefixes, but this class derives from GameTest, so it declares its
    /// own.
    /// </summary>
    const string Menu = "MainMenuCanvas/";
    const string Modal = "ModalPanelCanvas/ModalPanel/Dialogue/";

    [Fact]
    public void LogoWaitsForItsBackgroundThenOpensTheCreateProfilePanel()
    {
        StartGame();
        // With this full-screen white image present, the logo animator must stay in Idle. The
        // anchors from zero to one stretch the image to fill.
        GameObject cover = new GameObject("Cover", typeof(RectTransform));
        ((RectTransform)cover.transform).anchorMin = Vector2.zero;
        ((RectTransform)cover.transform).anchorMax = Vector2.one;
        cover.AddComponent<Image>().color = Color.white;
        Host.Advance(2f);
        Assert.Equal("Idle", Host.Find<Animator>("LogoCanvas").currentStateName);

        // Once the image is gone the main menu appears. In a fresh save folder it shows the
        // create-profile panel, and the start panel stays closed.
        Object.Destroy(cover);
        Assert.True(Host.RunUntil(Program.MainMenuIsShown, 10f));
        Assert.True(IsOpen(Menu + "CreatePlayerProfilePanel"));
        Assert.False(IsOpen(Menu + "StartPanel"));
    }

    [Fact]
    public void CreatedProfileIsSavedAndSurvivesARestart()
    {
        StartAtMainMenu();
        // Confirming with the name field left empty shows the MainMenuCanvas_002 prompt. After
        // that prompt is dismissed, the current profile's name is still empty, so nothing was
        // created.
        Click(Menu + "CreatePlayerProfilePanel/ConfirmButton");
        Assert.Equal(Say("MainMenuCanvas_002"), TextOf(Modal + "QuestionBackground/QuestionText"));
        Click(Modal + "ConfirmButton");
        Assert.False(IsOpen("ModalPanelCanvas/ModalPanel"));
        Assert.Equal(string.Empty, GameDataManager.singleton.currentPlayerProfile.playerName);

        CreateProfile("Alice", "hard");
        Assert.True(IsOpen(Menu + "StartPanel"));
        // Creating a profile must leave a file named AppIcon.png in the save folder. The restart
        // below then shows that both the name and the hard difficulty survive.
        Assert.True(File.Exists(Path.Combine(saveFolder, "AppIcon.png")));

        RestartGame();
        Assert.True(IsOpen(Menu + "StartPanel"));
        Assert.Equal("Alice", GameDataManager.singleton.currentPlayerProfile.playerName);
        Assert.Equal(GameDifficulty.hard, GameDataManager.singleton.currentPlayerProfile.gameDifficulty);
    }

    [Fact]
    public void TextsAndFontFollowAChineseSystem()
    {
        // The culture is restored in finally, so a failed assertion cannot leave zh-CN in place
        // for the tests that run afterwards.
        CultureInfo culture = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
        try
        {
            // The start comes after the culture change, because the test expects the Chinese font
            // to be chosen at start.
            StartAtMainMenu();
            Assert.Same(LanguageManager.singleton.chineseFont, LanguageManager.singleton.currentFont);
            Click(Menu + "CreatePlayerProfilePanel/ConfirmButton");
            // The literal Chinese text is checked instead of Say(...). That way the test fails if
            // the wrong language table is loaded, even when key lookup itself works.
            Assert.Equal("请输入名字。", TextOf(Modal + "QuestionBackground/QuestionText"));
            Click(Modal + "ConfirmButton");
            CreateProfile("Alice");
            Click(Menu + "StartPanel/ChangePlayerProfileButton");
            Assert.Equal("名字：Alice", TextOf(Menu + "PlayerProfilesPanel/PlayerProfile0/ExistingPlayerProfile/PlayerName"));
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void ProfilesPanelShowsSwitchesDeletesAndCreatesSlots()
    {
        StartAtMainMenu();
        CreateProfile("Alice");
        Click(Menu + "StartPanel/ChangePlayerProfileButton");
        string slot0 = Menu + "PlayerProfilesPanel/PlayerProfile0/";
        string slot1 = Menu + "PlayerProfilesPanel/PlayerProfile1/";
        // Each slot line is a localized label followed by its value. A new profile shows the
        // PlayerProfilePanel_201 text for progress, 0 wins, and "-" as the win rate of a player
        // with no games.
        Assert.Equal(Say("PlayerProfilePanel_101") + "Alice", TextOf(slot0 + "ExistingPlayerProfile/PlayerName"));
        Assert.Equal(Say("PlayerProfilePanel_102") + Say("PlayerProfilePanel_201"), TextOf(slot0 + "ExistingPlayerProfile/SinglePlayerProgress"));
        Assert.Equal(Say("PlayerProfilePanel_103") + "0", TextOf(slot0 + "ExistingPlayerProfile/MultiplayerWins"));
        Assert.Equal(Say("PlayerProfilePanel_104") + "-", TextOf(slot0 + "ExistingPlayerProfile/MultiplayerWinRate"));
        Assert.False(Host.Find(slot1 + "ExistingPlayerProfile").activeSelf);

        // Creating Bob from slot 1 returns to the profiles panel rather than the start panel, and
        // makes the new profile current (index 1), marked by its CurrentProfileLabel.
        Click(slot1 + "CreatePlayerProfileButton");
        CreateProfile("Bob");
        Assert.True(IsOpen(Menu + "PlayerProfilesPanel"));
        Assert.Equal(1, GameDataManager.singleton.myGameData.currentPlayerProfileIndex);
        Assert.True(Host.Find(slot1 + "ExistingPlayerProfile/CurrentProfileLabel").activeSelf);

        Click(slot0 + "ExistingPlayerProfile/SwitchButton");
        Assert.Equal("Alice", GameDataManager.singleton.currentPlayerProfile.playerName);
        // The current slot hides its own SwitchButton.
        Assert.False(Host.Find(slot0 + "ExistingPlayerProfile/SwitchButton").activeSelf);

        Click(slot1 + "ExistingPlayerProfile/DeleteButton");
        Assert.Equal(Say("MainMenuCanvas_001"), TextOf(Modal + "QuestionBackground/QuestionText"));
        Click(Modal + "CancelButton");
        Assert.Equal("Bob", GameDataManager.singleton.myGameData.playerProfiles[1].playerName);

        // Confirming the delete empties the slot's name but keeps its entry in the array, and the
        // slot shows CreatePlayerProfileButton again.
        Click(slot1 + "ExistingPlayerProfile/DeleteButton");
        Click(Modal + "ConfirmButton");
        Assert.Equal(string.Empty, GameDataManager.singleton.myGameData.playerProfiles[1].playerName);
        Assert.True(Host.Find(slot1 + "CreatePlayerProfileButton").activeSelf);

        RestartGame();
        Assert.Equal(string.Empty, GameDataManager.singleton.myGameData.playerProfiles[1].playerName);
    }

    [Fact]
    public void ConfigurationShowsAndSavesTheSettings()
    {
        StartAtMainMenu();
        CreateProfile("Alice");
        Click(Menu + "StartPanel/ConfigurationButton");
        string panel = Menu + "ConfigurationPanel/";
        // A new profile starts with music and sound on, performance off, and the difficulty
        // CreateProfile gave it.
        Assert.True(Host.Find<Toggle>(panel + "MusicToggle").isOn);
        Assert.True(Host.Find<Toggle>(panel + "SoundEffectsToggle").isOn);
        Assert.False(Host.Find<Toggle>(panel + "PerformanceToggle").isOn);
        Assert.True(Host.Find<Toggle>(panel + "DifficultyToggles/normal").isOn);

        // Each toggle acts at once, before ConfirmButton. Music off puts the mixer's MusicVol at
        // -80 dB, performance mode sets the fixed physics step to 0.08 s, and easy is written to
        // the profile while normal is cleared.
        Click(panel + "MusicToggle");
        Click(panel + "PerformanceToggle");
        Click(panel + "DifficultyToggles/easy");
        float musicVolume;
        GameAudioManager.singleton.masterMixer.GetFloat("MusicVol", out musicVolume);
        Assert.Equal(-80f, musicVolume);
        Assert.Equal(0.08f, Time.fixedDeltaTime);
        Assert.Equal(GameDifficulty.easy, GameDataManager.singleton.currentPlayerProfile.gameDifficulty);
        Assert.False(Host.Find<Toggle>(panel + "DifficultyToggles/normal").isOn);

        Click(panel + "ConfirmButton");
        Click(Menu + "StartPanel/CreditsButton");
        Assert.True(IsOpen(Menu + "CreditsPanel"));
        Click(Menu + "CreditsPanel/ReturnButton");
        Assert.True(IsOpen(Menu + "StartPanel"));

        RestartGame();
        // The fixed step is checked after a restart, so performance mode must be reapplied from
        // the saved settings at start, not only by the toggle.
        Host.Advance(1f);
        Assert.Equal(0.08f, Time.fixedDeltaTime);
        Click(Menu + "StartPanel/ConfigurationButton");
        Assert.False(Host.Find<Toggle>(panel + "MusicToggle").isOn);
        Assert.True(Host.Find<Toggle>(panel + "SoundEffectsToggle").isOn);
        Assert.True(Host.Find<Toggle>(panel + "PerformanceToggle").isOn);
        Assert.True(Host.Find<Toggle>(panel + "DifficultyToggles/easy").isOn);
    }

    [Fact]
    public void ACutOffAudioSettingsFileIsReplacedAndTheMusicToggleIsSaved()
    {
        // The settings file of an earlier run, cut off as by a crash while it was saved.
        StartAtMainMenu();
        string settings = Path.Combine(saveFolder, "Logo.png");
        byte[] saved = File.ReadAllBytes(settings);
        // Only the first half of the file is kept, e.g. 200 of 400 bytes. The next start must read
        // it without a logged error and fall back to music on.
        File.WriteAllBytes(settings, saved[..(saved.Length / 2)]);

        RestartGame();
        CreateProfile("Alice");
        Click(Menu + "StartPanel/ConfigurationButton");
        string panel = Menu + "ConfigurationPanel/";
        Assert.True(Host.Find<Toggle>(panel + "MusicToggle").isOn);
        Click(panel + "MusicToggle");
        float musicVolume;
        GameAudioManager.singleton.masterMixer.GetFloat("MusicVol", out musicVolume);
        Assert.Equal(-80f, musicVolume);

        // Music stays off after a second restart, so the file was written whole again when the
        // toggle changed.
        RestartGame();
        Click(Menu + "StartPanel/ConfigurationButton");
        Assert.False(Host.Find<Toggle>(panel + "MusicToggle").isOn);
    }

    [Theory]
    [InlineData("SinglePlayerButton", "Menu_Single_Player")]
    [InlineData("MultiplayerButton", "Menu_Multiplayer")]
    public void ModeButtonsFadeTheLoadingScreenInAndLoadTheirMenu(string button, string scene)
    {
        StartAtMainMenu();
        CreateProfile("Alice");
        // The target scene is registered with an empty body, so only the transition is checked.
        // The loading screen's Visible flag is set at the click, and its CanvasGroup is fully
        // opaque by the time the scene is active.
        Host.RegisterScene(scene, () => { });
        Click(Menu + "StartPanel/" + button);
        Assert.True(Host.Find<Animator>("SceneLoadingCanvas/LoadingScreen").GetBool("Visible"));
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, 2f));
        Assert.Equal(1f, Host.Find<CanvasGroup>("SceneLoadingCanvas/LoadingScreen").alpha);
    }
}
