using System;
using System.Collections.Generic;
using SinglePlayerMode;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The battle against the AI, from the single-player menu to the result and back. Attacks land
// (CombatTests): an idle player loses its tree in about two minutes, so a test that plays to the
// clock defends it; where a rule needs a tree to change hands at a given moment, the test
// captures it the way a won fight does (CrystalTree.RpcOnOwnerChange).
public class BattleTests : BattleTest
{
    // What a won fight for a tree does, at once.
    static void Capture(int tree, PlayerList winner)
    {
        Tree(tree).RpcOnOwnerChange((int)winner);
    }

    // Four portals of the type given at the player's tree, whose units hold it against the AI's
    // to the end of the clock.
    static void Defend(int type)
    {
        for (int point = 0; point < 4; point++)
        {
            BuildPortal(TreeOf(PlayerList.Player), point, type);
        }
    }

    static bool[] PortalButtonsShown()
    {
        bool[] shown = new bool[11];
        for (int i = 0; i < shown.Length; i++)
        {
            shown[i] = Host.Find(UI + "PortalPanel/PortalButton" + i).activeSelf;
        }
        return shown;
    }

    static bool[] Selected(params int[] types)
    {
        bool[] selected = new bool[11];
        foreach (int type in types)
        {
            selected[type] = true;
        }
        return selected;
    }

    // What a controller has paid for the portals it holds.
    static int PaidFor(CrystalTree tree)
    {
        int paid = 0;
        foreach (BasePortal portal in tree.myPortals)
        {
            CharacterData data = UnitsDataManager.singleton.characterDataArray[portal.characterIndex];
            paid += data.levelOneAttributes.cost + (portal.myLevel > 1 ? data.levelTwoAttributes.cost : 0) + (portal.myLevel > 2 ? data.levelThreeAttributes.cost : 0);
        }
        return paid;
    }

    // Job 1.
    [Fact]
    public void StoryStageStartsWithItsXmlSetupAndSummonsBothHeroes()
    {
        EnterSinglePlayerMenu("hard", 3);
        PlayStoryStage(3);
        // Stage_3.xml, hard: 400 crystals, tree 0 against tree 1, heroes 0 and 1, five portal types.
        Assert.False(IsOpen(UI + "CharacterSelectionPanel"));
        Assert.True(IsOpen(UI + "HUDPanel"));
        Assert.Equal(400, Crystals());
        Assert.Equal("05 : 00", TextOf(HUD + "CountDownTimerText"));
        Assert.Equal("1", TextOf(HUD + "Player1CrystalTreeCountText"));
        Assert.Equal("1", TextOf(HUD + "Player2CrystalTreeCountText"));
        Assert.Equal(PlayerList.Player, Tree(0).owner);
        Assert.Equal(PlayerList.AI, Tree(1).owner);
        Assert.Equal(Selected(0, 1, 3, 4, 6), PortalButtonsShown());
        Assert.True(Host.Find(HUD + "HeroToggle").activeSelf);
        Assert.Same(Master.heroIconSprites[0], Host.Find<Image>(HUD + "HeroToggle/HeroIcon").sprite);
        BaseController[] controllers = Master.baseControllers;
        Assert.IsType<ChiYuDuanHero>(controllers[0].myHero);
        Assert.IsType<XiaoNuanHero>(controllers[1].myHero);
        // The AI spent its 600 crystals on portals of its own types (1, 2 and 5) at once.
        Assert.NotEmpty(Tree(1).myPortals);
        Assert.All(Tree(1).myPortals, portal => Assert.Contains(portal.characterIndex, new[] { 1, 2, 5 }));
        int spent = 0;
        foreach (BasePortal portal in Tree(1).myPortals)
        {
            spent += UnitsDataManager.singleton.characterDataArray[portal.characterIndex].levelOneAttributes.cost;
        }
        Assert.Equal(600 - spent, controllers[1].magicalCrystal);
    }

    // Job 2.
    [Fact]
    public void PortalTypesArePickedAtTheExactCountAndFilledUpOnTimeOut()
    {
        EnterSinglePlayerMenu("normal", 5);
        PlayStoryStage(5);
        Assert.True(IsOpen(UI + "CharacterSelectionPanel"));
        Assert.Equal(string.Format(Say("CharacterSelectionPanel_001"), Scenes.SpecifiedPortalButtonCount), TextOf(Selection + "WindowTitleText"));
        Assert.Same(Master.heroIconSprites[2], Host.Find<Image>(Selection + "Player2HeroIcon").sprite);
        Assert.True(Host.Find(Selection + "PortalToggle8").activeSelf);
        Assert.False(Host.Find(Selection + "PortalToggle9").activeSelf);
        Button confirm = Host.Find<Button>(Selection + "ConfirmButton");
        SelectPortals(7, 2, 5);
        Assert.False(confirm.interactable);
        SelectPortals(8);
        Assert.True(confirm.interactable);
        SelectPortals(1);
        Assert.False(confirm.interactable);
        SelectPortals(1, 8);
        Host.Advance(Scenes.CharacterSelectionTimeInSecond);
        // Three chosen, the first unlocked type fills the fourth place.
        Assert.False(IsOpen(UI + "CharacterSelectionPanel"));
        Assert.Equal(Selected(0, 2, 5, 7), PortalButtonsShown());
        Assert.True(IsOpen(UI + "HUDPanel"));
    }

    // Job 3.
    [Fact]
    public void AFreeOwnSpawnPointBuildsAPortalThatSummonsUpToTheCap()
    {
        EnterSinglePlayerMenu();
        PlayStoryStage(0);
        Tap(SpawnPoint(1, 0));
        Assert.False(IsOpen(UI + "PortalPanel"));
        Tap(SpawnPoint(0, 0));
        Assert.True(IsOpen(UI + "PortalPanel"));
        Assert.Equal("100", TextOf(UI + "PortalPanel/PortalButton0/CostText"));
        Click(UI + "PortalPanel/PortalButton0");
        Assert.Equal(400, Crystals());
        Assert.NotNull(Host.Find(SpawnPoint(0, 0) + "/Portal0(Clone)"));
        Tap(SpawnPoint(0, 0));
        Assert.False(IsOpen(UI + "PortalPanel"));
        Host.Advance(3.5f);
        Assert.Equal(0, UnitsOf(PlayerList.Player));
        Host.Advance(1f);
        Assert.Equal(1, UnitsOf(PlayerList.Player));
        for (int point = 1; point < 4; point++)
        {
            BuildPortal(0, point, 0);
        }
        Assert.Equal(100, Crystals());
        // Four portals summon one each every 5 s; a unit lives 50 s, so only the cap stops them.
        Host.Advance(42f);
        Assert.Equal(Scenes.MaxNumberOfMagicalGirls, UnitsOf(PlayerList.Player));
    }

    // Job 4.
    [Fact]
    public void PortalsAreUpgradedAndSoldFromTheirPanelsAndTheTreesAndTheTreeDirectsItsUnits()
    {
        EnterSinglePlayerMenu("normal", 2);
        PlayStoryStage(2);
        BuildPortal(0, 0, 0);
        BuildPortal(0, 1, 0);
        string portal = SpawnPoint(0, 0) + "/Portal0(Clone)";
        string panel = portal + "/PortalUpgradePanel/Portal Upgrade Button Panel";
        Tap(portal);
        Assert.True(IsOpen(panel));
        Assert.Equal("150", TextOf(panel + "/Upgrade Button/Image/Text"));
        Assert.Equal("50", TextOf(panel + "/Sell Button/Image/Text"));
        int crystals = Crystals();
        Click(panel + "/Upgrade Button");
        Assert.Equal(crystals - 150, Crystals());
        Host.Advance(1.5f);
        Assert.Equal(2, Host.Find<BasePortal>(portal).myLevel);
        Tap(portal);
        Assert.Equal("200", TextOf(panel + "/Upgrade Button/Image/Text"));
        Click(panel + "/Sell Button");
        Click(panel + "/Sell Confirm Button");
        // Half of the 100 and 150 paid.
        Assert.Equal(crystals - 150 + 125, Crystals());
        Host.Advance(3f);
        Assert.Null(Host.Find(portal));
        Assert.Single(Tree(0).myPortals);

        string tree = "Map/CrystalTreeGroup0/CrystalTree0";
        string buttons = tree + "/CrystalTreePanel/ButtonPanel/";
        Tap(tree);
        Assert.True(IsOpen(buttons.TrimEnd('/')));
        Assert.False(Host.Find(buttons + "DirectionButton0").activeSelf);
        Assert.Equal("150", TextOf(buttons + "PortalUpgradeButtonPanel/UpgradeButton/Text"));
        crystals = Crystals();
        Click(buttons + "PortalUpgradeButtonPanel/UpgradeButton");
        Assert.Equal(crystals - 150, Crystals());
        Host.Advance(1.5f);
        Assert.Equal(2, Tree(0).myPortals[0].myLevel);

        // Tree 2 is up and to the right of tree 0 (direction 1): its units go there.
        Tap(tree);
        Click(buttons + "DirectionButton1");
        Assert.True(Host.Find(tree + "/CrystalTreePanel/DirectionMarker1").activeSelf);
        Host.Advance(1f);
        Assert.Same(Tree(2).gameObject, Tree(0).targetCrystalTree);
        Host.Advance(15f);
        Assert.Contains(GameObject.FindGameObjectsWithTag("MagicalGirl"), unit => ((Vector2)(unit.transform.position - Tree(2).transform.position)).magnitude < 15f);
        Tap(tree);
        Click(buttons + "StayButton");
        Host.Advance(1f);
        Assert.Same(Tree(0).gameObject, Tree(0).targetCrystalTree);
        Assert.True(Host.Find(tree + "/CrystalTreePanel/DirectionMarker8").activeSelf);

        Tap(tree);
        Assert.Equal("125", TextOf(buttons + "PortalUpgradeButtonPanel/SellButton/Text"));
        crystals = Crystals();
        Click(buttons + "PortalUpgradeButtonPanel/SellButton");
        Click(buttons + "PortalUpgradeButtonPanel/SellConfirmButton");
        Assert.Equal(crystals + 125, Crystals());
        Host.Advance(3f);
        Assert.Empty(Tree(0).myPortals);
        Tap(SpawnPoint(0, 1));
        Assert.True(IsOpen(UI + "PortalPanel"));
    }

    // Job 5.
    [Fact]
    public void IncomeComesEvery15SecondsLessUpkeepAndTheAiBuildsUpgradesAndRetargets()
    {
        EnterSinglePlayerMenu("normal", 2);
        PlayStoryStage(2);
        Assert.Equal(500, Crystals());
        RunClockTo("04 : 45");
        Assert.Equal(510, Crystals());
        BuildPortal(0, 0, 0);
        RunClockTo("04 : 30");
        Assert.Equal(415, Crystals());
        BuildPortal(0, 1, 0);
        RunClockTo("04 : 15");
        Assert.Equal(315, Crystals());

        // The AI (Stage_2.xml, normal: 500 crystals, types 6 and 7) builds at once and then
        // spends on each income tick: its upkeep eats its tree's yield, its rate of 110 adds 30,
        // and at the third the neutral tree it took adds (20 - 15) × 110/100 → 5.
        BaseController ai = Master.baseControllers[1];
        Host.Advance(1f);
        Assert.InRange(Tree(1).myPortals.Count, 3, 4);
        Assert.All(Tree(1).myPortals, portal => Assert.Contains(portal.characterIndex, new[] { 6, 7 }));
        Assert.Equal(500 + 3 * 30 + 5, ai.magicalCrystal + PaidFor(Tree(1)));
        HashSet<GameObject> targets = new HashSet<GameObject>();
        for (int i = 0; i < 12; i++)
        {
            Host.Advance(7f);
            targets.Add(Tree(1).targetCrystalTree);
        }
        // From 04 : 17 it takes the neutral trees, which add to its income and take portals too.
        RunClockTo("02 : 29");
        Assert.Contains(Tree(1).myPortals, portal => portal.myLevel > 1);
        // Every 7 s it sends its tree's units at one of its neighbours, those it doesn't own or,
        // once it owns them, those nearer the front; while the tree is at the front it keeps them
        // home every other 10 s, from the start.
        Assert.True(targets.SetEquals(new[] { Tree(1).gameObject, Tree(4).gameObject, Tree(5).gameObject }));
    }

    // Job 6.
    [Fact]
    public void OptionsPauseAndSaveTheSoundHelpPagesTurnAndAStorySurrenderLoses()
    {
        EnterSinglePlayerMenu();
        PlayStoryStage(0);
        string options = UI + "OptionPanel/";
        Click(HUD + "OptionButton");
        Assert.True(IsOpen(UI + "OptionPanel"));
        Assert.Equal(0f, Time.timeScale);
        string paused = Clock();
        Host.Advance(5f);
        Assert.Equal(paused, Clock());
        Assert.True(Host.Find<Toggle>(options + "MusicToggle").isOn);
        Click(options + "MusicToggle");
        Click(options + "SoundEffectsToggle");
        Click(options + "ResumeButton");
        Assert.Equal(1f, Time.timeScale);
        Host.Advance(2f);
        Assert.NotEqual(paused, Clock());

        string help = UI + "HelpPanel/";
        Click(HUD + "HelpButton");
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Host.Find(help + "LeftButton").activeSelf);
        Click(help + "RightButton");
        Click(help + "RightButton");
        Assert.Equal(new[] { 0f, 0f, 1f }, new[] { Host.Find<CanvasGroup>(help + "Page0").alpha, Host.Find<CanvasGroup>(help + "Page1").alpha, Host.Find<CanvasGroup>(help + "Page2").alpha });
        Assert.False(Host.Find(help + "RightButton").activeSelf);
        Click(help + "LeftButton");
        Assert.Equal(1f, Host.Find<CanvasGroup>(help + "Page1").alpha);
        Assert.True(Host.Find(help + "RightButton").activeSelf);
        Click(help + "CloseButton");
        Assert.Equal(1f, Time.timeScale);

        // A story surrender is always allowed, and loses whatever the trees.
        Click(HUD + "OptionButton");
        Assert.False(Host.Find<Toggle>(options + "MusicToggle").isOn);
        Assert.False(Host.Find<Toggle>(options + "SoundEffectsToggle").isOn);
        Click(options + "SurrenderButton");
        Host.Advance(1f);
        Assert.True(IsOpen(UI + "GameOverPanel"));
        Assert.Equal(Say("GameOverPanel_002"), TextOf(GameOver + "GameResultText"));
        Assert.Equal("1", TextOf(GameOver + "Player1CrystalTreeCountText"));
        Assert.Equal("BattleEndingLose", Host.Find<AudioSource>("BackgroundMusic").clip.name);
        Assert.Equal(0, Profile.singlePlayerProgress);

        RestartGame();
        Assert.False(GameAudioManager.singleton.myAudioSettingData.musicOn);
        Assert.False(GameAudioManager.singleton.myAudioSettingData.sfxOn);
    }

    // Job 7, and stage 4's unlock, which asks for more trees than the AI's.
    [Fact]
    public void StoryClockEndWinsByTheStagesConditionAndGoesBackToTheStoryPanelAndManga()
    {
        EnterSinglePlayerMenu("normal", 4);
        PlayStoryStage(4);
        Defend(3);
        // Stage 4 is won holding at least one tree: the player's only one, when the clock runs out.
        Assert.True(Host.RunUntil(() => IsOpen(UI + "GameOverPanel"), 310f));
        Assert.Equal("00 : 00", Clock());
        Assert.Equal(Say("GameOverPanel_001"), TextOf(GameOver + "GameResultText"));
        Assert.Equal("1", TextOf(GameOver + "Player1CrystalTreeCountText"));
        Assert.Equal("5", TextOf(GameOver + "Player2CrystalTreeCountText"));
        Assert.Equal("BattleEndingWin", Host.Find<AudioSource>("BackgroundMusic").clip.name);
        Assert.Equal(5, Profile.singlePlayerProgress);
        Assert.False(Profile.charactersUnlocked[9]);

        Click(GameOver + "ConfirmButton");
        Assert.True(Host.RunUntil(() => Scene == "Menu_Single_Player" && IsOpen(Menu + "StoryModePanel"), 5f));
        Host.Advance(1f);
        Assert.NotNull(Host.Find(Menu + "MangaPanel/Content/Manga_Page_16(Clone)"));
        Assert.True(Host.Find<Button>(Menu + "StoryModePanel/Stage5").interactable);
        for (int i = 0; i < Scenes.MangaFramesPerPage; i++)
        {
            Click(Menu + "MangaPanel/TapButton");
        }
        Host.Advance(2f);

        // Again, taking the AI's tree: the battle ends at once, and the two monsters unlock.
        Click(Menu + "StoryModePanel/ReturnButton");
        PlayStoryStage(4);
        Capture(1, PlayerList.Player);
        Host.Advance(1f);
        Assert.Equal(Say("GameOverPanel_001"), TextOf(GameOver + "GameResultText"));
        Assert.True(Profile.charactersUnlocked[9]);
        Assert.True(Profile.charactersUnlocked[10]);
    }

    // Stage 1 asks for more trees than the AI's, stage 3 for all of them: taking all but the AI's
    // at the end is not enough. The player holds its tree with the units that beat the AI's.
    [Theory]
    [InlineData(1, 6, false)]
    [InlineData(3, 3, true)]
    public void StoryClockEndLosesWhenTheStagesConditionFails(int stage, int defender, bool takeAllButTheAIs)
    {
        EnterSinglePlayerMenu("normal", stage);
        PlayStoryStage(stage);
        Defend(defender);
        if (takeAllButTheAIs)
        {
            RunClockTo("00 : 02");
            foreach (int tree in new[] { 2, 3, 4, 5 })
            {
                Capture(tree, PlayerList.Player);
            }
        }
        Assert.True(Host.RunUntil(() => IsOpen(UI + "GameOverPanel"), 310f));
        Assert.Equal("00 : 00", Clock());
        Assert.Equal(Say("GameOverPanel_002"), TextOf(GameOver + "GameResultText"));
        Assert.Equal(takeAllButTheAIs ? "5" : "1", TextOf(GameOver + "Player1CrystalTreeCountText"));
        Assert.Equal(stage, Profile.singlePlayerProgress);
        Click(GameOver + "ConfirmButton");
        Assert.True(Host.RunUntil(() => Scene == "Menu_Single_Player" && IsOpen(Menu + "StoryModePanel"), 5f));
        Host.Advance(1f);
        Assert.Equal(0f, Host.Find<CanvasGroup>(Menu + "MangaPanel").alpha);
    }

    // Job 8.
    [Fact]
    public void ChallengePerfectWinShowsAndSavesTheAwardAndPromotes()
    {
        EnterSinglePlayerMenu("normal", 0, 2);
        ShopDataManager.singleton.myShopData.PostBuyDoubleAwardBadge();
        StartChallenge();
        Assert.True(IsOpen(UI + "CharacterSelectionPanel"));
        SelectPortals(0, 1, 2, 3);
        Click(Selection + "ConfirmButton");
        Host.Advance(1f);
        Assert.Equal(Selected(0, 1, 2, 3), PortalButtonsShown());
        Assert.Equal(Scenes.ChallengeStartMagicalCrystal, Crystals());
        Assert.Equal("04 : 59", Clock());
        Capture(TreeOf(PlayerList.AI), PlayerList.Player);
        Host.Advance(1f);

        // Rank 1 (difficulty 0): base 10, a perfect win +5, the AI's hero 0 or 1 +1, the bonus
        // entry, then the badge doubles it.
        int hero = Master.heroIndices[1];
        Assert.Equal(Say("GameOverPanel_001"), TextOf(GameOver + "GameResultText"));
        Assert.Equal(new[] { true, false, false, false }, Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => Host.Find(GameOver + "Rank/Star" + i).activeSelf));
        Assert.Equal("\u00D7 10", TextOf(GameOver + "RankAwardText"));
        Assert.Equal(Say("GameOverPanelDisplayForChallenge_003"), TextOf(GameOver + "GameResultFactorTitleText"));
        Assert.Equal(Say("GameOverPanelDisplayForChallenge_001") + "5", TextOf(GameOver + "GameResultFactorText"));
        Assert.Equal(Say("GameOverPanelDisplayForChallenge_007") + Say("HeroData_" + hero + "_Name"), TextOf(GameOver + "HeroBonusLine/HeroBonusTitleText"));
        Assert.Equal(Say("GameOverPanelDisplayForChallenge_001") + "1", TextOf(GameOver + "HeroBonusLine/HeroBonusText"));
        Assert.Equal("\u00D7 2", TextOf(GameOver + "DoubleAwardBadgeText"));
        int award = Blessed(10 + 5 + 1) * 2;
        Assert.Equal("\u00D7 " + award, TextOf(GameOver + "TotalAwardText"));
        Assert.Equal(award, Profile.moonlightStone);
        Assert.Equal(4, Profile.challengeNetWins);
        Assert.Equal(2, DailyAwardManager.singleton.myDailyAwardData.ChallengeWinRequired());

        ConfirmResult();
        Assert.Equal(Say("SinglePlayerMenuCanvas_005"), TextOf(Modal + "QuestionBackground/QuestionText"));
        Assert.Equal("\u00D7 12", TextOf(Menu + "ChallengeModePanel/VictoryAward"));
        Assert.Equal("\u00D7 " + award, TextOf(Menu + "ChallengeModePanel/MoonlightStonePanel/Amount"));
    }

    // A tie when the clock runs out, then a loss by surrender, which the rules allow only after
    // the first minute and to a player behind on trees.
    [Fact]
    public void ChallengeTieHalvesTheAwardAndASurrenderLosesByTheTimeLeft()
    {
        // Rank 2 (difficulty 1): base 12, a start costs a net win, which a tie gives back.
        EnterSinglePlayerMenu("normal", 0, 3);
        StartChallenge();
        Host.Advance(Scenes.CharacterSelectionTimeInSecond);
        // The AI takes every other tree; the player evens the count just before the end, when a
        // surrender, past the first minute but not behind, is refused.
        Defend(3);
        RunClockTo("00 : 03");
        while (Master.baseControllers[1].myCrystalTrees.Count > Master.baseControllers[0].myCrystalTrees.Count)
        {
            Capture(TreeOf(PlayerList.AI), PlayerList.Player);
        }
        Click(HUD + "OptionButton");
        Assert.False(Host.Find<Button>(UI + "OptionPanel/SurrenderButton").interactable);
        Click(UI + "OptionPanel/ResumeButton");
        Assert.True(Host.RunUntil(() => IsOpen(UI + "GameOverPanel"), 10f));
        Assert.Equal(Say("GameOverPanel_003"), TextOf(GameOver + "GameResultText"));
        Assert.Equal("\u00F7 2", TextOf(GameOver + "GameResultFactorText"));
        Assert.False(Host.Find(GameOver + "HeroBonusLine").activeSelf);
        int award = Blessed((12 + 1) / 2);
        Assert.Equal("\u00D7 " + award, TextOf(GameOver + "TotalAwardText"));
        Assert.Equal(award, Profile.moonlightStone);
        Assert.Equal(3, Profile.challengeNetWins);
        Assert.Equal(3, DailyAwardManager.singleton.myDailyAwardData.ChallengeWinRequired());
        ConfirmResult();

        Click(Menu + "ChallengeModePanel/StartButton");
        Assert.True(Host.RunUntil(() => Array.IndexOf(Scenes.ChallengeMapScenes, Scene) >= 0, 3f));
        Host.Advance(1f);
        Host.Advance(Scenes.CharacterSelectionTimeInSecond);
        Click(HUD + "OptionButton");
        Assert.False(Host.Find<Button>(UI + "OptionPanel/SurrenderButton").interactable);
        Click(UI + "OptionPanel/ResumeButton");
        // After the first minute the AI has taken more trees than the player's one.
        Host.Advance(Scenes.MinChallengeGameTimeInSecond);
        Assert.True(Master.baseControllers[1].myCrystalTrees.Count > 1);
        Click(HUD + "OptionButton");
        Click(UI + "OptionPanel/SurrenderButton");
        Host.Advance(1f);
        // The loss takes 12 * (2/3 of the 300 s + a third of the seconds left) / 300.
        string[] clock = Clock().Split(':');
        int secondsLeft = int.Parse(clock[0]) * 60 + int.Parse(clock[1]);
        int loss = 12 * (300 * 2 / 3 + secondsLeft / 3) / 300;
        Assert.Equal(Say("GameOverPanel_002"), TextOf(GameOver + "GameResultText"));
        Assert.Equal(Say("GameOverPanelDisplayForChallenge_002") + loss, TextOf(GameOver + "GameResultFactorText"));
        int second = Blessed(12 - loss);
        Assert.Equal("\u00D7 " + second, TextOf(GameOver + "TotalAwardText"));
        Assert.Equal(award + second, Profile.moonlightStone);
        Assert.Equal(2, Profile.challengeNetWins);
        ConfirmResult();
        Assert.Equal("\u00D7 10", TextOf(Menu + "ChallengeModePanel/VictoryAward"));
    }
}
