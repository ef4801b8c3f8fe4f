/*
 * Drives two-player matches from the main menu to the result screen, playing Alice through the
 * host's UI and Bob through Commands sent on his connection. The helpers build on each other:
 * StartMatch hosts a map, connects Bob and loads the map scene; StartSelection adds Bob's
 * scene-loaded report and waits for the selection panel; StartPlay adds both confirmations and
 * Bob's hero. Each test starts from the deepest helper it needs, then advances time with
 * Host.Advance or Host.RunUntil and checks UI text, the GameMaster and both PlayerControllers. The
 * _bob connection is set by StartMatch, so Bob only has meaning after that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MultiplayerMode;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// A two-player match on this host: the other player is the stand-in remote client that joined
// the lobby, whose Commands the test delivers (Host.RemoteCommand). ClientRpcs run on the host's
// shared objects, so what the remote player's own machine shows is not played here.
public class MultiplayerMatchTests : GameTest
{
    /// <summary>
    /// Each path constant ending in a slash is the panel's path plus "/": the bare panel path goes
    /// to IsOpen, and child paths are built by appending a name to the slashed one.
    /// </summary>
    const string Menu = "MultiplayerMenuCanvas/";
    const string UI = "InGameUICanvas/";
    const string HUDPanel = UI + "HUDPanel";
    const string HUD = HUDPanel + "/";
    const string SelectionPanel = UI + "CharacterSelectionPanel";
    const string Selection = SelectionPanel + "/";
    const string GameOverPanel = UI + "GameOverPanel";
    const string GameOver = GameOverPanel + "/";

    /// <summary>
    /// The connection that Host.ConnectRemoteClient returned in StartMatch; Bob and every
    /// RemoteCommand or disconnect for him go through it.
    /// </summary>
    NetworkConnection _bob;

    static GameMaster Master
    {
        get { return GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>(); }
    }

    static string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    // Alice's game player (this host's local player) and the remote player Bob's.
    static PlayerController Alice
    {
        // Alice is looked up the same way as Bob, but through the host's own client connection.
        get { return Host.RemotePlayer(NetworkManager.singleton.client.connection).GetComponent<PlayerController>(); }
    }

    /// <summary>
    /// An instance property, unlike Alice, because it needs the _bob connection that this test
    /// object holds.
    /// </summary>
    PlayerController Bob
    {
        get { return Host.RemotePlayer(_bob).GetComponent<PlayerController>(); }
    }

    static CrystalTree Tree(int index)
    {
        return Host.Find<CrystalTree>("Map/CrystalTreeGroup" + index + "/CrystalTree" + index);
    }

    // A new profile hosts the map, Bob joins the lobby, and Alice starts the game (Bob may leave
    // as it fades in).
    void StartMatch(int map, bool bobLeaves = false)
    {
        StartAtMainMenu();
        CreateProfile();
        Click("MainMenuCanvas/StartPanel/MultiplayerButton");
        // The multiplayer menu is its own scene, so the click is only done once that scene is
        // active and its start panel is open.
        Assert.True(Host.RunUntil(() => Scene == "Menu_Multiplayer" && IsOpen(Menu + "StartPanel"), 5f));
        Click(Menu + "StartPanel/HostGameButton");
        Click(Menu + "HostGamePanel/SelectMapButton");
        Click(Menu + "SelectMapPanel/MapButton" + map);
        Click(Menu + "HostGamePanel/GoToLobbyButton");
        // One second lets the lobby come up before Bob connects and names his lobby player.
        Host.Advance(1f);
        _bob = Host.ConnectRemoteClient();
        Assert.True(Host.RemoteCommand(Host.RemotePlayer(_bob).GetComponent<NorvinixNetworkLobbyPlayer>(), "CmdSetPlayerName", "Bob"));
        Host.Advance(1f);
        Click(Menu + "LobbyPanel/StartGameButton");
        // Bob drops right after the start click, before the map scene has loaded.
        if (bobLeaves)
        {
            Host.DisconnectRemoteClient(_bob);
        }
        // The map index picks the scene name from Scenes.MultiplayerMapScenes, so the same index
        // selects both the map button and the expected scene.
        Assert.True(Host.RunUntil(() => Scene == Scenes.MultiplayerMapScenes[map], 2f));
    }

    // Bob's game reports its scene loaded with his profile's hero weights, all on the hero given.
    void BobLoads(int hero)
    {
        // Every hero weight is zero except the one given, which is 1; for example hero 4 sends a 1
        // at index 4, and the first test then finds 4 as Bob's hero index.
        int[] weights = new int[StaticVariables.totalHeroCount];
        weights[hero] = 1;
        Assert.True(Host.RemoteCommand(Bob, "CmdSceneLoaded", weights));
    }

    // From the lobby to the character selection.
    void StartSelection(int map, int hero)
    {
        StartMatch(map);
        BobLoads(hero);
        Assert.True(Host.RunUntil(() => IsOpen(SelectionPanel), 5f));
    }

    static void SelectPortals(params int[] types)
    {
        foreach (int type in types)
        {
            Click(Selection + "PortalToggle" + type);
        }
    }

    static bool[] PortalButtonsShown()
    {
        // Reads which of the eleven portal buttons, 0 to 10, are active, in an array shaped like
        // the one Selected returns, so the two can be compared whole.
        return Enumerable.Range(0, 11).Select(i => Host.Find(UI + "PortalPanel/PortalButton" + i).activeSelf).ToArray();
    }

    static bool[] Selected(params int[] types)
    {
        // Selected(0, 3, 6, 8) is an array of eleven flags that is true at 0, 3, 6 and 8 only.
        return Enumerable.Range(0, 11).Select(types.Contains).ToArray();
    }

    static string Clock()
    {
        return TextOf(HUD + "CountDownTimerText");
    }

    static int Crystals()
    {
        return int.Parse(TextOf(HUD + "MagicalCrystalText"));
    }

    static string PathOf(Component component)
    {
        // Builds the full hierarchy path by prepending each parent's name up to the root: an
        // object named P under A/B gives "A/B/P", which Host.Find and Tap accept.
        string path = component.name;
        for (Transform t = component.transform.parent; t != null; t = t.parent)
        {
            path = t.name + "/" + path;
        }
        return path;
    }

    static void Tap(string path)
    {
        Assert.True(Host.Tap(Host.Find(path)), "could not tap " + path);
        Host.Advance(0.5f);
    }

    static int UnitsOf(PlayerList owner)
    {
        // Counts only non-hero units of that owner whose instance is on the server; unlike the
        // single-player count, retreating units are not excluded.
        return GameObject.FindGameObjectsWithTag("MagicalGirl").Select(u => u.GetComponent<BaseCharacter>()).Count(u => u._ownerInt == (int)owner && !u.isHero && u.isServer);
    }

    // From the lobby into play: both confirm the first four types, and Bob's game summons his
    // hero as the start tells it to.
    void StartPlay(int map, int hero)
    {
        StartSelection(map, hero);
        // Alice picks the first four types and confirms; Bob's confirmation then closes the
        // selection, and his hero comes afterwards with his own Command.
        SelectPortals(0, 1, 2, 3);
        Click(Selection + "ConfirmButton");
        Assert.True(Host.RemoteCommand(Bob, "CmdCharacterSelectionDone"));
        Host.Advance(1f);
        Assert.True(Host.RemoteCommand(Bob, "CmdSummonHero"));
    }

    static void BuildPortal(PortalSpawnPoint point, int type)
    {
        Tap(PathOf(point));
        Click(UI + "PortalPanel/PortalButton" + type);
    }

    // What a won fight for a tree does (CrystalTree.TakeDamage on the server).
    static void Capture(CrystalTree tree, PlayerList winner)
    {
        // Calls the tree's owner-change ClientRpc directly on the host instead of fighting for it,
        // then gives it half a second before the caller checks.
        tree.RpcOnOwnerChange((int)winner);
        Host.Advance(0.5f);
    }

    static CrystalTree NeutralTree()
    {
        // Finds the first of the six trees still owned by Neutral; each Capture takes one away, so
        // repeated calls return different trees, and First throws once none is left.
        return Enumerable.Range(0, 6).Select(Tree).First(t => t.owner == PlayerList.Neutral);
    }

    static void AssertResult(string key, int aliceTrees, int bobTrees)
    {
        // The game-over texts are checked only after the panel is open, with trees listed Player1
        // then Player2.
        Assert.True(Host.RunUntil(() => IsOpen(GameOverPanel), 2f));
        Assert.Equal(Say(key), TextOf(GameOver + "GameResultText"));
        Assert.Equal(new[] { aliceTrees.ToString(), bobTrees.ToString() }, new[] { TextOf(GameOver + "Player1CrystalTreeCountText"), TextOf(GameOver + "Player2CrystalTreeCountText") });
    }

    // After the result the host stops, back to the multiplayer menu, which shows the profile.
    static void AssertBackInTheMenuWith(string wins, string winRate)
    {
        Assert.True(Host.RunUntil(() => Scene == "Menu_Multiplayer" && IsOpen(Menu + "StartPanel"), 7f));
        // An inactive NetworkManager shows the host stopped once the match ended.
        Assert.False(NetworkManager.singleton.isNetworkActive);
        // Wins and win rate are read as shown, from the profile the menu displays.
        Assert.Equal(new[] { wins, winRate }, new[] { TextOf(Menu + "StartPanel/Wins"), TextOf(Menu + "StartPanel/WinRate") });
    }

    // Job 1.
    [Fact]
    public void TheMapWaitsForBothPlayersThenSetsUpControllersTreesHeroesAndSelection()
    {
        StartMatch(3);
        Assert.Equal(new[] { 0, 1 }, new[] { Alice.slot, Bob.slot });
        Assert.True(Alice.isLocalPlayer);
        Assert.False(Bob.isLocalPlayer);
        // Alice's game reported itself on starting; Bob's hasn't yet, so nothing is set up.
        Host.Advance(5f);
        Assert.False(IsOpen(SelectionPanel));
        // Alice stays Neutral until both players have reported their scenes loaded.
        Assert.Equal(PlayerList.Neutral, Alice.player);

        BobLoads(4);
        Assert.True(Host.RunUntil(() => IsOpen(SelectionPanel), 5f));
        Assert.Equal(new[] { "Player1", "Player2" }, new[] { Alice.name, Bob.name });
        Assert.Equal(new[] { PlayerList.Player1, PlayerList.Player2 }, new[] { Alice.player, Bob.player });
        Assert.Same(Alice, Master.localPlayerBaseController);
        // Before any portal is built, the HUD shows the starting crystal amount.
        Assert.Equal(Scenes.ChallengeStartMagicalCrystal.ToString(), TextOf(HUD + "MagicalCrystalText"));
        // Alice's hero index is one of the first two, matching the two hero types expected in the
        // second test.
        Assert.Contains(Master.heroIndices[0], new[] { 0, 1 });
        Assert.Equal(4, Master.heroIndices[1]);
        Assert.Equal(4, Bob.myHeroIndex);
        Assert.Same(Master.heroIconSprites[4], Host.Find<Image>(Selection + "Player2HeroIcon").sprite);
        // The selection clock starts at thirty seconds.
        Assert.Equal("00 : 30", TextOf(Selection + "TimerText"));
        Assert.Equal(string.Format(Say("CharacterSelectionPanel_001"), Scenes.SpecifiedPortalButtonCount), TextOf(Selection + "WindowTitleText"));
        // Confirm stays disabled while no portal type is chosen.
        Assert.False(Host.Find<Button>(Selection + "ConfirmButton").interactable);
        Assert.All(Enumerable.Range(0, 6), i => Assert.Equal(PlayerList.Neutral, Tree(i).owner));
    }

    // Bob's slot is empty when the map loads: Alice's selection still opens.
    [Fact]
    public void TheMapSetsUpTheSelectionWhenBobLeftAsItStarted()
    {
        StartMatch(1, true);
        // A longer wait than in StartSelection, as the selection here opens without Bob's report.
        Assert.True(Host.RunUntil(() => IsOpen(SelectionPanel), 10f));
        Assert.Equal(PlayerList.Player1, Alice.player);
        Assert.Contains(Master.heroIndices[0], new[] { 0, 1 });
    }

    // Job 2.
    [Fact]
    public void SelectionEndsWhenBothConfirmAndEachPlayerStartsOnATreeWithItsHero()
    {
        StartSelection(0, 2);
        SelectPortals(0, 3, 6, 8);
        Click(Selection + "ConfirmButton");
        // After confirming, Alice waits for Bob with her toggles locked.
        Assert.True(Host.Find(Selection + "WaitingForOthersText").activeSelf);
        Assert.False(Host.Find<Toggle>(Selection + "PortalToggle0").interactable);
        // Five seconds on, the panel is still open because Bob has not confirmed.
        Host.Advance(5f);
        Assert.True(IsOpen(SelectionPanel));

        Assert.True(Host.RemoteCommand(Bob, "CmdCharacterSelectionDone"));
        Host.Advance(1f);
        Assert.False(IsOpen(SelectionPanel));
        Assert.True(IsOpen(HUDPanel));
        // The HUD offers exactly the four types Alice chose.
        Assert.Equal(Selected(0, 3, 6, 8), PortalButtonsShown());
        Assert.Equal("05 : 00", Clock());
        Assert.Equal(new[] { "1", "1" }, new[] { TextOf(HUD + "Player1CrystalTreeCountText"), TextOf(HUD + "Player2CrystalTreeCountText") });
        // The start trees are apart: neither is the other's neighbour.
        CrystalTree aliceTree = Assert.Single(Alice.myCrystalTrees);
        CrystalTree bobTree = Assert.Single(Bob.myCrystalTrees);
        Assert.DoesNotContain(bobTree, aliceTree.targetCrystalTrees);
        // Casting to Vector2 drops z, so only the camera's x and y must match the start tree.
        Assert.Equal((Vector2)aliceTree.transform.position, (Vector2)Camera.main.transform.position);

        // Alice's hero came with the start, hers to command; Bob's comes with his Command, once.
        Assert.Equal(new[] { typeof(ChiYuDuanHero), typeof(XiaoNuanHero) }[Master.heroIndices[0]], Alice.myHero.GetType());
        Assert.True(Alice.myHero.hasAuthority);
        Assert.Null(Bob.myHero);
        // The Command is sent twice; the count of two MagicalGirl objects below shows that only
        // one hero was summoned for Bob.
        Assert.True(Host.RemoteCommand(Bob, "CmdSummonHero"));
        Assert.True(Host.RemoteCommand(Bob, "CmdSummonHero"));
        Host.Advance(1f);
        Assert.IsType<ShiTianJiFengHero>(Bob.myHero);
        // Bob's hero is owned by his connection, so the host has no authority over it.
        Assert.Same(_bob, Bob.myHero.GetComponent<NetworkIdentity>().clientAuthorityOwner);
        Assert.False(Bob.myHero.hasAuthority);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("MagicalGirl").Length);
        Assert.True(((Vector2)(Bob.myHero.transform.position - bobTree.transform.position)).magnitude < 10f);
    }

    // Job 3, into play by the selection's time-out, which fills up Alice's selection.
    [Fact]
    public void EachPlayersCommandsBuildUpgradeSellAndDirectOnItsSideAndTheServerSpawnsTheUnits()
    {
        StartSelection(1, 0);
        SelectPortals(1, 2, 5);
        // Alice chose only three types; running out the selection time adds type 0 to them, as the
        // shown buttons prove.
        Host.Advance(Scenes.CharacterSelectionTimeInSecond);
        Assert.False(IsOpen(SelectionPanel));
        Assert.Equal(Selected(0, 1, 2, 5), PortalButtonsShown());

        // Alice taps, Bob's game sends his Commands (his crystals are counted on his machine).
        string alicePoint = PathOf(Alice.myPortalSpawnPoints[0]);
        Tap(alicePoint);
        Click(UI + "PortalPanel/PortalButton0");
        // Alice's portal is paid on her side; upgrading then costs 150 here (400 → 250) and
        // selling returns 125.
        Assert.Equal(400, Crystals());
        PortalSpawnPoint bobPoint = Bob.myPortalSpawnPoints[0];
        Assert.True(Host.RemoteCommand(Bob, "CmdSpawnAPortal", 3, bobPoint.netId, 0));
        Assert.True(Host.RemoteCommand(Bob, "CmdSpawnAPortal", 3, Alice.myPortalSpawnPoints[0].netId, 1));
        Assert.Empty(Alice.myPortalSpawnPoints[0].GetComponentsInChildren<BasePortal>());
        // Whichever of Bob's two commands for his own point took effect, a single portal stands
        // there afterwards, tied to his tree.
        Assert.True(Host.RemoteCommand(Bob, "CmdSpawnAPortal", 3, bobPoint.netId, 1));
        BasePortal alicePortal = Host.Find<BasePortal>(alicePoint + "/Portal0(Clone)");
        BasePortal bobPortal = Assert.Single(bobPoint.GetComponentsInChildren<BasePortal>());
        Assert.Same(Bob.myCrystalTrees[0], bobPortal.myCrystalTree);
        // 5.5 s is long enough for each new portal to summon one unit.
        Host.Advance(5.5f);
        Assert.Equal(new[] { 1, 1 }, new[] { UnitsOf(PlayerList.Player1), UnitsOf(PlayerList.Player2) });

        string panel = alicePoint + "/Portal0(Clone)/PortalUpgradePanel/Portal Upgrade Button Panel/";
        Tap(alicePoint + "/Portal0(Clone)");
        Click(panel + "Upgrade Button");
        Assert.True(Host.RemoteCommand(Bob, "CmdSetUpForUpgradePortal", bobPortal.netId));
        Host.Advance(1f);
        Assert.Equal(new[] { 2, 2 }, new[] { alicePortal.myLevel, bobPortal.myLevel });
        Assert.Equal(250, Crystals());

        // Each tree sends its units to a neighbour; the change lands half a second on.
        CrystalTree aliceTree = Alice.myCrystalTrees[0];
        CrystalTree bobTree = Bob.myCrystalTrees[0];
        // Each player takes the first direction that has a neighbouring tree.
        int aliceWay = Array.FindIndex(aliceTree.targetCrystalTrees, t => t != null);
        int bobWay = Array.FindIndex(bobTree.targetCrystalTrees, t => t != null);
        Tap(PathOf(aliceTree));
        Click(PathOf(aliceTree) + "/CrystalTreePanel/ButtonPanel/DirectionButton" + aliceWay);
        // The change is stamped half a second after the current game time, and a second is
        // advanced before both targets are checked.
        Assert.True(Host.RemoteCommand(Bob, "CmdChangeTargetCrystalTree", bobTree.netId, bobWay, Master.realGameTime + 0.5f));
        Host.Advance(1f);
        Assert.Same(aliceTree.targetCrystalTrees[aliceWay].gameObject, aliceTree.targetCrystalTree);
        Assert.Same(bobTree.targetCrystalTrees[bobWay].gameObject, bobTree.targetCrystalTree);

        // Bob's game can't sell Alice's portal.
        Assert.True(Host.RemoteCommand(Bob, "CmdSetUpForSellPortal", alicePortal.netId));
        Host.Advance(1f);
        Assert.Contains(alicePortal, aliceTree.myPortals);

        Tap(alicePoint + "/Portal0(Clone)");
        Click(panel + "Sell Button");
        Click(panel + "Sell Confirm Button");
        Assert.Equal(250 + 125, Crystals());
        Assert.True(Host.RemoteCommand(Bob, "CmdSetUpForSellPortal", bobPortal.netId));
        // Three seconds for both sold portals to be removed from their spawn points.
        Host.Advance(3f);
        Assert.Null(Host.Find(alicePoint + "/Portal0(Clone)"));
        Assert.Empty(bobPoint.GetComponentsInChildren<BasePortal>());
        // Nor one that is gone.
        Assert.True(Host.RemoteCommand(Bob, "CmdSetUpForSellPortal", bobPortal.netId));
    }

    // Job 4.
    [Fact]
    public void IncomeAndTheClockReachAliceAndHerUnitsTakeANeutralTreeInAFight()
    {
        StartPlay(2, 1);
        // The clock counts on through the server's syncs every 5 s, which restart its countdown.
        Assert.True(Host.RunUntil(() => Clock() == "04 : 45", 20f));
        // Fifteen seconds in, one production has been added to the starting crystals.
        Assert.Equal(Scenes.ChallengeStartMagicalCrystal + Scenes.CrystalTreeProductRate, Crystals());
        // Bob's crystals are his game's to count.
        Assert.Equal(Scenes.ChallengeStartMagicalCrystal, Bob.magicalCrystal);

        CrystalTree aliceTree = Alice.myCrystalTrees[0];
        // The first direction from Alice's tree that leads to a neutral tree; its units are then
        // sent there.
        int way = Array.FindIndex(aliceTree.targetCrystalTrees, t => t != null && t.owner == PlayerList.Neutral);
        CrystalTree neutral = aliceTree.targetCrystalTrees[way];
        foreach (PortalSpawnPoint point in Alice.myPortalSpawnPoints.ToArray())
        {
            BuildPortal(point, 0);
        }
        Tap(PathOf(aliceTree));
        Click(PathOf(aliceTree) + "/CrystalTreePanel/ButtonPanel/DirectionButton" + way);
        // Up to a minute for Alice's units to win the fight, after which the HUD counts two trees
        // for her.
        Assert.True(Host.RunUntil(() => neutral.owner == PlayerList.Player1, 60f));
        Assert.Equal("2", TextOf(HUD + "Player1CrystalTreeCountText"));
        Assert.Contains(neutral, Alice.myCrystalTrees);
    }

    // Bob's ZiYan strikes around her target with her skill: Alice's Flame units come for his tree,
    // and his Frozen beside them never lose her flame 70 × 2/10 × 1/1.2 → 11.
    [Fact]
    public void BobsZiYanSkillSparesHisOwnUnits()
    {
        StartPlay(0, 4);
        CrystalTree bobTree = Bob.myCrystalTrees[0];
        // A neutral neighbour of Bob's tree is handed to Alice, so her units march straight to
        // him.
        CrystalTree aliceTree = bobTree.targetCrystalTrees.First(t => t != null && t.owner == PlayerList.Neutral);
        Capture(aliceTree, PlayerList.Player1);
        // Alice builds Flame portals only on the spawn points that belong to the captured tree.
        foreach (PortalSpawnPoint point in Alice.myPortalSpawnPoints.Where(p => p.myCrystalTree == aliceTree).ToArray())
        {
            BuildPortal(point, 0);
        }
        foreach (PortalSpawnPoint point in Bob.myPortalSpawnPoints.ToArray())
        {
            // Bob fills every one of his spawn points with the same portal.
            Assert.True(Host.RemoteCommand(Bob, "CmdSpawnAPortal", 3, point.netId, 1));
        }
        Tap(PathOf(aliceTree));
        Click(PathOf(aliceTree) + "/CrystalTreePanel/ButtonPanel/DirectionButton" + Array.IndexOf(aliceTree.targetCrystalTrees, bobTree));

        // Each frame this poll records every Frozen unit's health and notes any drop as a loss;
        // losses end only after Bob's hero has cast her skill three times.
        Dictionary<BaseCharacter, int> health = new Dictionary<BaseCharacter, int>();
        List<int> losses = new List<int>();
        int skills = 0;
        string clip = "";
        Assert.True(Host.RunUntil(() =>
        {
            foreach (FrozenCharacter unit in GameObject.FindGameObjectsWithTag("MagicalGirl").Select(u => u.GetComponent<BaseCharacter>()).OfType<FrozenCharacter>())
            {
                int before;
                // A drop is kept only if the unit survives it, so a killing blow is left out of
                // the losses.
                if (health.TryGetValue(unit, out before) && unit.CurHealth < before && unit.CurHealth > 0)
                {
                    losses.Add(before - unit.CurHealth);
                }
                health[unit] = unit.CurHealth;
            }
            string state = Bob.myHero.GetComponent<Animator>().currentStateName;
            // A skill is counted on entering SkillClip, not for each frame spent in it: states
            // Idle, SkillClip, SkillClip, Idle, SkillClip count two.
            skills += state == "SkillClip" && clip != state ? 1 : 0;
            clip = state;
            return skills == 3;
        }, 90f));
        Assert.NotEmpty(losses);
        // At least one hit landed on Bob's units, and none of them was the 11 that her flame would
        // deal.
        Assert.DoesNotContain(11, losses);
    }

    // The unit cap: four portals summon one each every 5 s, and units live longer than the wait.
    [Fact]
    public void AlicesPortalsSummonUpToTheCapAndNoFurther()
    {
        StartPlay(0, 0);
        foreach (PortalSpawnPoint point in Alice.myPortalSpawnPoints.ToArray())
        {
            BuildPortal(point, 0);
        }
        // Units are counted after 42 s; the count must equal the cap, reached and not passed.
        Host.Advance(42f);
        Assert.Equal(Scenes.MaxNumberOfMagicalGirls, UnitsOf(PlayerList.Player1));
    }

    // Job 5.
    [Fact]
    public void TakingBobsLastTreeWinsAtOnceAndTheSavedWinIsShownBackInTheMenu()
    {
        StartPlay(4, 3);
        // Bob's only tree falls to Alice, leaving her two trees and him none, which ends the match
        // at once.
        Capture(Bob.myCrystalTrees[0], PlayerList.Player1);
        AssertResult("GameOverPanel_001", 2, 0);
        Assert.Equal("BattleEndingWin", Host.Find<AudioSource>("BackgroundMusic").clip.name);
        // One win gives a rate of 100.0% in the "P1" format.
        AssertBackInTheMenuWith("1", string.Format("{0:P1}", 1f));
        // The restart reloads the profile from the save folder, so the win must have been saved.
        RestartGame();
        Assert.Equal(1, GameDataManager.singleton.currentPlayerProfile.multiplayerWins);
    }

    // Surrender is offered once the first minute is gone and only to a player behind on trees;
    // it ends the match, which Alice, behind, loses.
    [Fact]
    public void AliceMaySurrenderOnlyBehindAfterTheFirstMinuteAndLoses()
    {
        StartPlay(5, 0);
        // The button is kept from before, so its state can be read each time the option panel
        // opens.
        Button surrender = Host.Find<Button>(UI + "OptionPanel/SurrenderButton");
        // Bob is ahead 2 to 1, but the first minute is not over, so surrender stays disabled.
        Capture(NeutralTree(), PlayerList.Player2);
        Click(HUD + "OptionButton");
        Assert.False(surrender.interactable);
        Click(UI + "OptionPanel/ResumeButton");
        Host.Advance(Scenes.MinChallengeGameTimeInSecond);
        // Alice now draws level at 2 to 2; being behind is needed, so it is still disabled.
        Capture(NeutralTree(), PlayerList.Player1);
        Click(HUD + "OptionButton");
        Assert.False(surrender.interactable);
        Click(UI + "OptionPanel/ResumeButton");
        // Bob leads 3 to 2 after the first minute, so Alice may surrender.
        Capture(NeutralTree(), PlayerList.Player2);
        Click(HUD + "OptionButton");
        Click(UI + "OptionPanel/SurrenderButton");
        AssertResult("GameOverPanel_002", 2, 3);
        Assert.Equal("BattleEndingLose", Host.Find<AudioSource>("BackgroundMusic").clip.name);
        // A loss with no wins shows a rate of 0.0%.
        AssertBackInTheMenuWith("0", string.Format("{0:P1}", 0f));
    }

    // Even trees when the clock runs out: a draw, which the profile doesn't count.
    [Fact]
    public void TheClockEndsTheMatchInADrawOnEvenTreesAndNothingIsRecorded()
    {
        StartPlay(0, 1);
        // The whole match time plus five seconds is allowed before the game-over panel must open.
        Assert.True(Host.RunUntil(() => IsOpen(GameOverPanel), Scenes.ChallengeGameTimeInSecond + 5f));
        Assert.Equal("00 : 00", Clock());
        AssertResult("GameOverPanel_003", 1, 1);
        // With no counted match the win rate shows "-" rather than a percentage.
        AssertBackInTheMenuWith("0", "-");
    }
}
