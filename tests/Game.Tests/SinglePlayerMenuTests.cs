/*
 * Drives the single-player menu scene end to end through a simulated host: each test reaches the
 * main menu with a new profile, sets saved state directly on the profile or shop data, enters
 * Menu_Single_Player and clicks hierarchy paths built from the constants below, then checks texts,
 * active objects and saved values. Many tests call RestartGame after acting, so a passing value
 * has been reloaded, not only held in memory. Scenes the menu would load are registered with empty
 * setup actions, and their loading is observed through the active scene's name. Small helpers wrap
 * the modal's confirm button, the manga tap and reading a numbered row of objects.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class SinglePlayerMenuTests : GameTest
{
    /// <summary>
    /// Hierarchy paths; every panel path is built from Menu, so renaming the canvas needs only this
    /// line. The modal lives on its own canvas and is not under Menu.
    /// </summary>
    const string Menu = "SinglePlayerMenuCanvas";
    const string Start = Menu + "/StartPanel";
    const string Story = Menu + "/StoryModePanel";
    const string Challenge = Menu + "/ChallengeModePanel";
    const string Shop = Menu + "/ShopPanel";
    const string Pedia = Menu + "/EncyclopediaPanel";
    const string Heroes = Pedia + "/HeroesContent";
    const string Characters = Pedia + "/CharactersContent";
    const string Manga = Menu + "/MangaPanel";
    const string Modal = "ModalPanelCanvas/ModalPanel";
    const string Question = Modal + "/Dialogue/QuestionBackground/QuestionText";

    /// <summary>
    /// Reads the singleton on each access instead of caching the object, so after RestartGame a
    /// test sees whichever profile the game loaded.
    /// </summary>
    static PlayerProfile Profile
    {
        get { return GameDataManager.singleton.currentPlayerProfile; }
    }

    // From the first scene to the main menu with a new profile.
    void StartWithProfile()
    {
        StartAtMainMenu();
        CreateProfile();
    }

    // The main menu's Single Player button, then the start panel of Menu_Single_Player.
    static void EnterSinglePlayerMenu()
    {
        Click("MainMenuCanvas/StartPanel/SinglePlayerButton");
        // Waits up to 5 seconds for both conditions, because the scene can already be active
        // before its start panel is open.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Menu_Single_Player" && IsOpen(Start), 5f));
    }

    static void Confirm()
    {
        Click(Modal + "/Dialogue/ConfirmButton");
    }

    static void Tap()
    {
        Click(Manga + "/TapButton");
    }

    /// <summary>
    /// Reads activeSelf of objects named prefix plus index, from 0 to count minus 1; for example
    /// ".../Star" with 4 reads Star0 to Star3. activeSelf ignores the parents' state, so a row
    /// inside a hidden panel still reads as set.
    /// </summary>
    static bool[] Shown(string prefix, int count)
    {
        bool[] shown = new bool[count];
        for (int i = 0; i < count; i++)
        {
            shown[i] = Host.Find(prefix + i).activeSelf;
        }
        return shown;
    }

    // What a won challenge battle's result does for the daily award (GameMaster): the award counts
    // the win, and the stones are earned.
    static void WinAChallenge(int stones)
    {
        // Both calls are needed: the first counts the win toward the daily award, the second adds
        // the stones to the saved amount.
        DailyAwardManager.singleton.myDailyAwardData.WinAChallenge(stones);
        GameDataManager.singleton.myGameData.GetMoonlightStoneFromChallenge(stones);
    }

    [Fact]
    public void StoryStagesOpenUpToProgressAndAStagePlaysItsMangaBeforeItsScene()
    {
        StartWithProfile();
        // With progress 2, stage 2 shows its own name and stage 3 shows a different text, and the
        // click on stage 3 must not go through.
        Profile.UpdateSinglePlayerProgress(2);
        EnterSinglePlayerMenu();
        Click(Start + "/StoryModeButton");
        Assert.Equal(Say("SinglePlayerMenuCanvas_205"), TextOf(Story + "/Stage2/Name"));
        Assert.Equal(Say("SinglePlayerMenuCanvas_202"), TextOf(Story + "/Stage3/Name"));
        Assert.False(Host.Click(Host.Find<Button>(Story + "/Stage3")));

        // Registered so the stage's scene load can complete once the manga ends.
        Host.RegisterScene("Single_Story_Stage_0", () => { });
        Click(Story + "/Stage0");
        Host.Advance(1f);
        string page1 = Manga + "/Content/Manga_Page_1(Clone)";
        // A page opens with only its first frame; each tap reveals one more, and a tap on a fully
        // shown page destroys it and instantiates the next page, while the menu scene stays
        // active.
        Assert.Equal(new[] { true, false, false }, Shown(page1 + "/Frame", 3));
        Tap();
        Tap();
        Assert.Equal(new[] { true, true, true }, Shown(page1 + "/Frame", 3));
        Tap();
        Assert.Null(Host.Find(page1));
        Assert.NotNull(Host.Find(Manga + "/Content/Manga_Page_2(Clone)"));
        Assert.Equal("Menu_Single_Player", SceneManager.GetActiveScene().name);

        // Pages 2 and 3 take the same one-second wait and three taps; only after the last page
        // does the stage scene load.
        for (int page = 2; page <= 3; page++)
        {
            Host.Advance(1f);
            Tap();
            Tap();
            Tap();
        }
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Single_Story_Stage_0", 2f));
    }

    [Fact]
    public void AStageWithoutAGameIsWonAfterItsMangaAndRaisesTheSavedProgress()
    {
        StartWithProfile();
        Profile.UpdateSinglePlayerProgress(6);
        EnterSinglePlayerMenu();
        Click(Start + "/StoryModeButton");
        Assert.Equal(Say("SinglePlayerMenuCanvas_209"), TextOf(Story + "/Stage6/Name"));
        Click(Story + "/Stage6");
        Host.Advance(1f);
        Tap();
        Tap();
        // Progress is still 6 after two taps and rises to 7 only on the tap that ends the manga,
        // since stage 6 has no scene to play.
        Assert.Equal(6, Profile.singlePlayerProgress);
        Tap();
        Assert.Equal(7, Profile.singlePlayerProgress);
        AudioSource music = Host.Find<AudioSource>("BackgroundMusic");
        // Background music is stopped while the manga shows and resumes once the panel has faded
        // to alpha 0 within the next 2 seconds.
        Assert.False(music.isPlaying);
        Host.Advance(2f);
        Assert.Equal(0f, Host.Find<CanvasGroup>(Manga).alpha);
        Assert.True(music.isPlaying);
        Assert.Equal("Menu_Single_Player", SceneManager.GetActiveScene().name);

        RestartGame();
        Assert.Equal(7, Profile.singlePlayerProgress);
    }

    [Fact]
    public void ChallengePanelShowsTheSavedRankAndStartDeductsNetWinsBeforeLoadingAMap()
    {
        StartWithProfile();
        Profile.UpdateChallengeNetWins(20);
        ShopDataManager.singleton.myShopData.PostBuyDoubleAwardBadge();
        // Restarting makes the challenge panel read the saved net wins and badge instead of the
        // values just set.
        RestartGame();
        EnterSinglePlayerMenu();
        Click(Start + "/ChallengeModeButton");
        // 20 net wins is difficulty 6 (18 needed, 21 for the next): rank 7, one moon and two stars.
        Assert.Equal(new[] { true, true, false, false }, Shown(Challenge + "/RankStars/Star", 4));
        Assert.Equal(new[] { true, false, false, false, false }, Shown(Challenge + "/RankMoons/Moon", 5));
        Assert.Equal("\u00D7 22", TextOf(Challenge + "/VictoryAward"));
        Assert.Equal(Say("SinglePlayerMenuCanvas_003"), TextOf(Challenge + "/PromotionLine/Content"));
        Assert.True(Host.Find(Challenge + "/DoubleAwardBadge").activeSelf);

        string[] maps = { "Single_Challenge_Map_0_Arena", "Single_Challenge_Map_1_Garden", "Single_Challenge_Map_2_Maple_Forest", "Single_Challenge_Map_3_Fire_Valley", "Single_Challenge_Map_4_Volcano", "Single_Challenge_Map_5_Sakura" };
        foreach (string map in maps)
        {
            Host.RegisterScene(map, () => { });
        }
        Click(Challenge + "/StartButton");
        Assert.True(Host.RunUntil(() => Array.IndexOf(maps, SceneManager.GetActiveScene().name) >= 0, 2f));
        // Starting a battle already takes one net win off the saved count before the map loads: 20
        // becomes 19.
        Assert.Equal(19, Profile.challengeNetWins);

        // The battle is lost: its result and its way back to the menu, which opens the challenge panel.
        ChallengeModeManager.singleton.LoseAChallenge();
        SceneManager.LoadScene("Menu_Single_Player");
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Menu_Single_Player" && IsOpen(Challenge), 3f));
        // The promotion line now shows 2, which matches 21 needed for the next rank minus 19 net
        // wins.
        Assert.Equal(string.Format(Say("SinglePlayerMenuCanvas_004"), 2), TextOf(Challenge + "/PromotionLine/Content"));
    }

    [Fact]
    public void TopRankShowsFiveMoonsAndNoPromotionLine()
    {
        StartWithProfile();
        // At the maximum no star is shown and all five moons are; the badge stays hidden because
        // this test buys none.
        Profile.UpdateChallengeNetWins(StaticVariables.maxChallengeNetWins);
        RestartGame();
        EnterSinglePlayerMenu();
        Click(Start + "/ChallengeModeButton");
        Assert.Equal(new[] { false, false, false, false }, Shown(Challenge + "/RankStars/Star", 4));
        Assert.Equal(new[] { true, true, true, true, true }, Shown(Challenge + "/RankMoons/Moon", 5));
        Assert.Equal("\u00D7 58", TextOf(Challenge + "/VictoryAward"));
        Assert.False(Host.Find(Challenge + "/PromotionLine").activeSelf);
        Assert.False(Host.Find(Challenge + "/PromotionUnderscore").activeSelf);
        Assert.False(Host.Find(Challenge + "/DoubleAwardBadge").activeSelf);
    }

    [Fact]
    public void DailyAwardIsClaimedAfterThreeChallengeWinsAndSaved()
    {
        StartWithProfile();
        EnterSinglePlayerMenu();
        Click(Start + "/ChallengeModeButton");
        WinAChallenge(10);
        Click(Challenge + "/DailyAwardButton");
        // After one win the dialog is formatted with 2, the wins still missing; after two it shows
        // 1, and Confirm only closes it.
        Assert.Equal(string.Format(Say("SinglePlayerMenuCanvas_008"), 2), TextOf(Question));
        Confirm();
        WinAChallenge(10);
        Click(Challenge + "/DailyAwardButton");
        Assert.Equal(string.Format(Say("SinglePlayerMenuCanvas_007"), 1), TextOf(Question));
        Confirm();
        WinAChallenge(10);
        WinAChallenge(10);
        // Half of what the first three wins brought; a fourth win today adds nothing.
        Click(Challenge + "/DailyAwardButton");
        Assert.Equal(string.Format(Say("SinglePlayerMenuCanvas_006"), 15), TextOf(Question));
        Confirm();
        // Four wins of 10 give 40 stones, plus the award of 15 (half of 30 from the first three)
        // makes 55; the button then hides, and the restart shows both the claim and the amount
        // were saved.
        Assert.Equal("\u00D7 55", TextOf(Challenge + "/MoonlightStonePanel/Amount"));
        Assert.False(Host.Find(Challenge + "/DailyAwardButton").activeSelf);

        RestartGame();
        Assert.True(DailyAwardManager.singleton.myDailyAwardData.AwardClaimed());
        Assert.Equal(55, Profile.moonlightStone);
    }

    [Fact]
    public void MoonlightStoneAndDoubleAwardBadgeOpenTheirInfoDialogs()
    {
        StartWithProfile();
        ShopDataManager.singleton.myShopData.PostBuyDoubleAwardBadge();
        EnterSinglePlayerMenu();
        Click(Start + "/ChallengeModeButton");
        Click(Challenge + "/MoonlightStonePanel");
        Assert.Equal(Say("SinglePlayerMenuCanvas_001"), TextOf(Question));
        Confirm();
        // Confirm closes the modal, so the next info dialog opens from a closed state.
        Assert.False(IsOpen(Modal));
        Click(Challenge + "/DoubleAwardBadge");
        Assert.Equal(Say("SinglePlayerMenuCanvas_002"), TextOf(Question));
        Confirm();
        Click(Challenge + "/ShopButton");
        Click(Shop + "/MoonlightStonePanel");
        // The shop's stone panel opens the same info text as the challenge panel's.
        Assert.Equal(Say("SinglePlayerMenuCanvas_001"), TextOf(Question));
    }

    [Fact]
    public void EncyclopediaShowsTheXmlDataOfHeroesAndCharactersAndLockedHints()
    {
        StartWithProfile();
        EnterSinglePlayerMenu();
        Click(Start + "/EncyclopediaButton");
        EncyclopediaPanelDisplay pedia = Host.Find<EncyclopediaPanelDisplay>(Pedia);
        // The heroes tab comes first, on hero 0 (Hero_0.xml).
        Assert.True(IsOpen(Heroes));
        Assert.Equal(Say("EncyclopediaPanelDisplay_002"), TextOf(Pedia + "/Tabs/HeroesTab/Label"));
        Assert.Equal(Say("HeroData_0_Name"), TextOf(Heroes + "/Name"));
        Assert.Equal(Say("HeroData_0_Global_Buff_Description"), TextOf(Heroes + "/GlobalBuffDescription"));
        Assert.Equal(Say("EncyclopediaPanelDisplay_202"), TextOf(Heroes + "/AttributeNames/ReviveTime"));
        Assert.Equal("10", TextOf(Heroes + "/LevelOne/ReviveTime"));
        Assert.Equal("+120", TextOf(Heroes + "/GrowPerLevel/MaxHealth"));
        Assert.Equal("-", TextOf(Heroes + "/GrowPerLevel/MoveSpeed"));
        Assert.Same(pedia.flameTypeIcon, Host.Find<Image>(Heroes + "/TypeIcon").sprite);
        // Hero 2 is locked for a new profile: its toggle refuses the click, and its Lock child
        // shows the hint instead.
        Assert.False(Host.Click(Host.Find<Toggle>(Heroes + "/HeroToggles/Hero2")));
        Click(Heroes + "/HeroToggles/Hero2/Lock");
        Assert.Equal(Say("EncyclopediaPanelDisplay_402"), TextOf(Question));
        Confirm();

        Click(Pedia + "/Tabs/CharactersTab");
        // Switching tabs closes the heroes content before the character toggles are used.
        Assert.False(IsOpen(Heroes));
        Click(Characters + "/CharacterToggles/Character6");
        Assert.Equal(Say("CharacterData_6_Name"), TextOf(Characters + "/Name"));
        Assert.Equal(Say("CharacterData_6_Description"), TextOf(Characters + "/SkillDescription"));
        Assert.Equal("6" + Say("EncyclopediaPanelDisplay_003"), TextOf(Characters + "/SummonTime"));
        Assert.Equal("3", TextOf(Characters + "/LevelThree/Level"));
        Assert.Equal("450", TextOf(Characters + "/LevelTwo/MaxHealth"));
        Assert.Same(pedia.natureTypeIcon, Host.Find<Image>(Characters + "/TypeIcon").sprite);
        Click(Characters + "/CharacterToggles/Character9/Lock");
        Assert.Equal(Say("EncyclopediaPanelDisplay_509"), TextOf(Question));
    }

    [Fact]
    public void HeroWeightUpgradesSpendStonesOnlyWhenThereAreEnough()
    {
        StartWithProfile();
        GameDataManager.singleton.myGameData.GetMoonlightStoneFromChallenge(320);
        EnterSinglePlayerMenu();
        Click(Start + "/EncyclopediaButton");
        string hero = Say("HeroData_0_Name");
        Click(Heroes + "/UpgradeButton");
        // Message 301 appears when the stones suffice: weight 100 to 110 for 20 stones out of 320,
        // leaving 300.
        Assert.Equal(string.Format(Say("EncyclopediaPanelDisplay_301"), hero, 100, 110, 20, 320), TextOf(Question));
        Confirm();
        Assert.Equal("110", TextOf(Heroes + "/RandomWeight"));

        // Five levels more cost 40 + 60 + 80 + 100 + 120.
        Click(Heroes + "/QuickUpgradeButton");
        // Message 302 appears when they do not: 400 needed, 300 owned. Confirming it spends
        // nothing, so the level stays 1.
        Assert.Equal(string.Format(Say("EncyclopediaPanelDisplay_302"), hero, 110, 160, 400, 300), TextOf(Question));
        Confirm();
        Assert.Equal(1, Profile.heroUpgradeLevels[0]);
        GameDataManager.singleton.myGameData.GetMoonlightStoneFromChallenge(100);
        Click(Heroes + "/QuickUpgradeButton");
        // With 100 more stones the 400 are exactly available, so the same quick upgrade now goes
        // through and leaves 0.
        Assert.Equal(string.Format(Say("EncyclopediaPanelDisplay_301"), hero, 110, 160, 400, 400), TextOf(Question));
        Confirm();
        Assert.Equal("160", TextOf(Heroes + "/RandomWeight"));
        // After level 6 the quick upgrade is disabled; each level adds 10 weight and its cost
        // rises by 20, so the next single level costs 140.
        Assert.False(Host.Find<Button>(Heroes + "/QuickUpgradeButton").interactable);

        Click(Heroes + "/UpgradeButton");
        Assert.Equal(string.Format(Say("EncyclopediaPanelDisplay_302"), hero, 160, 170, 140, 0), TextOf(Question));
        Confirm();
        RestartGame();
        Assert.Equal(6, Profile.heroUpgradeLevels[0]);
        Assert.Equal(160, Profile.heroRandomWeights[0]);
        // Weight, level and the spent stones all survive the restart.
        Assert.Equal(0, Profile.moonlightStone);
    }

    [Fact]
    public void ShopAppliesAndSavesOnlyWhatTheStoreApproves()
    {
        StartWithProfile();
        EnterSinglePlayerMenu();
        Click(Start + "/ChallengeModeButton");
        Click(Challenge + "/ShopButton");
        Assert.Equal("\u00D7 0", TextOf(Shop + "/MoonlightStonePanel/Amount"));
        // The stand-in store's prices, in the builder's product order.
        Assert.Equal("$1.99", TextOf(Shop + "/DoubleAwardBadge/Price"));
        Assert.Equal("$6.99", TextOf(Shop + "/Hero0/Price"));
        Assert.Equal(Say("ShopPanelDisplay_102") + Say("HeroData_4_Name"), TextOf(Shop + "/Hero0/Name"));

        Click(Shop + "/DoubleAwardBadge/BuyButton");
        // The store does not approve purchases here, so the click changes nothing and opens no
        // dialog.
        Assert.False(ShopDataManager.singleton.myShopData.doubleAwardBadge);
        Assert.False(IsOpen(Modal));

        Host.storeApprovesPurchases = true;
        Click(Shop + "/DoubleAwardBadge/BuyButton");
        Assert.Equal(Say("Purchaser_001"), TextOf(Question));
        Confirm();
        Click(Shop + "/MoonlightStoneTier1/BuyButton");
        Confirm();
        Click(Shop + "/Hero0/BuyButton");
        Confirm();
        // Bought one-time items show text 203 and their buy buttons are disabled.
        Assert.Equal(Say("ShopPanelDisplay_203"), TextOf(Shop + "/DoubleAwardBadge/Price"));
        Assert.False(Host.Find<Button>(Shop + "/DoubleAwardBadge/BuyButton").interactable);
        Assert.Equal(Say("ShopPanelDisplay_203"), TextOf(Shop + "/Hero0/Price"));
        // Only the tier 1 stone purchase adds stones: 0 becomes 6000.
        Assert.Equal("\u00D7 6000", TextOf(Shop + "/MoonlightStonePanel/Amount"));

        Click(Shop + "/ReturnButton");
        Assert.True(IsOpen(Challenge));
        // Returning shows the bought badge on the challenge panel without a restart.
        Assert.True(Host.Find(Challenge + "/DoubleAwardBadge").activeSelf);

        // A second visit, after Menu_Main: the store answers the shop that is open now.
        Click(Challenge + "/ReturnButton");
        Click(Start + "/ReturnButton");
        Assert.True(Host.RunUntil(Program.MainMenuIsShown, 3f));
        EnterSinglePlayerMenu();
        Click(Start + "/ChallengeModeButton");
        Click(Challenge + "/ShopButton");
        Host.storeApprovesPurchases = false;
        Click(Shop + "/MoonlightStoneTier4/BuyButton");
        // A declined tier 4 purchase opens no dialog and leaves the amount unchanged.
        Assert.False(IsOpen(Modal));
        Host.storeApprovesPurchases = true;
        Click(Shop + "/MoonlightStoneTier1/BuyButton");
        Assert.Equal(Say("Purchaser_001"), TextOf(Question));
        Confirm();
        // The approved tier 1 purchase raises the amount from 6000 to 12000 on this newly opened
        // shop.
        Assert.Equal("\u00D7 12000", TextOf(Shop + "/MoonlightStonePanel/Amount"));

        RestartGame();
        Assert.True(ShopDataManager.singleton.myShopData.doubleAwardBadge);
        Assert.True(ShopDataManager.singleton.myShopData.hero0Unlocked);
        Assert.Equal(12000, ShopDataManager.singleton.myShopData.shopMoonlightStoneAmount);
        Assert.Equal(12000, Profile.moonlightStone);
        // Buying hero 0's product unlocks it but leaves the upgrade level of hero 4 at 0, and the
        // stone amount is saved both in the shop data and on the profile.
        Assert.Equal(0, Profile.heroUpgradeLevels[4]);
    }

    [Fact]
    public void ReturnButtonsGoBackToTheStartPanelAndToMenuMain()
    {
        StartWithProfile();
        EnterSinglePlayerMenu();
        Click(Start + "/StoryModeButton");
        Click(Story + "/ReturnButton");
        // The story and challenge panels each return to the start panel; only the start panel's
        // return button leaves for the main menu.
        Assert.True(IsOpen(Start));
        Click(Start + "/ChallengeModeButton");
        Click(Challenge + "/ReturnButton");
        Assert.True(IsOpen(Start));
        Click(Start + "/ReturnButton");
        Assert.True(Host.RunUntil(Program.MainMenuIsShown, 3f));
    }
}
