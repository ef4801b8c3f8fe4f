// The engine's part for the single-player menu: the Menu_Single_Player scene (start, story mode,
// challenge mode, shop, encyclopedia and manga panels) and the manga page prefabs that the story
// stages load from their asset bundles. Objects, children paths and inspector fields are the ones
// the scripts look up; buttons and toggles are wired to the handlers the scripts name. Art is a
// blank placeholder.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Scenes
{
    // Frames on each manga page: the first shows by itself, each tap shows the next one.
    public const int MangaFramesPerPage = 3;

    // The rows of the encyclopedia's attribute columns, in the order the script fills them.
    static readonly string[] CharacterAttributeRows = { "Level", "Cost", "MaxHealth", "HealthRegeneration", "Armor", "MoveSpeed", "AttackDamage", "AttackRange", "AttackSpeed" };
    /// <summary>
    /// Each column built from these rows makes one Text per row in this order, so index 1 is Cost
    /// for a character and ReviveTime for a hero, and index 4 is Armor in both.
    /// </summary>
    static readonly string[] HeroAttributeRows = { "Level", "ReviveTime", "MaxHealth", "HealthRegeneration", "Armor", "MoveSpeed", "AttackDamage", "AttackRange", "AttackSpeed" };

    // One toggle a character (Character_0..10.xml) and a hero (Hero_0..4.xml).
    const int EncyclopediaCharacterCount = 11;
    /// <summary>
    /// These counts set how many toggles UnitToggles makes, and also the length of the matching
    /// lock array.
    /// </summary>
    const int EncyclopediaHeroCount = 5;

    /// <summary>
    /// Each panel under the canvas comes from Panel, which writes its Animator and CanvasGroup
    /// straight into the menu's fields through out parameters. The shop, encyclopedia and manga
    /// panels are built last, by their own builders, under the same canvas.
    /// </summary>
    static void BuildSinglePlayerMenu()
    {
        Common();
        GameObject canvas = Node("SinglePlayerMenuCanvas", null);
        SinglePlayerMenuCanvasDisplay menu = canvas.AddComponent<SinglePlayerMenuCanvasDisplay>();

        GameObject start = Panel("StartPanel", canvas.transform, out menu.startPanelAnimator, out menu.startPanelCanvasGroup);
        NewButton("StoryModeButton", start.transform, menu.StoryModeButtonIsClicked);
        NewButton("ChallengeModeButton", start.transform, menu.ChallengeModeButtonIsClicked);
        NewButton("EncyclopediaButton", start.transform, menu.EncyclopediaButtonIsClicked);
        NewButton("ReturnButton", start.transform, menu.ReturnToMainMenuButtonIsClicked);

        GameObject story = Panel("StoryModePanel", canvas.transform, out menu.storyModePanelAnimator, out menu.storyModePanelCanvasGroup);
        // Both arrays are sized by the stage count, so stage i has its button at index i and its
        // label at the same index.
        menu.storyModeStageButtons = new Button[StaticVariables.totalStoryStages];
        menu.storyModeStageTexts = new Text[StaticVariables.totalStoryStages];
        for (int i = 0; i < StaticVariables.totalStoryStages; i++)
        {
            // The copy is needed because the lambda would otherwise capture the loop variable,
            // which ends at totalStoryStages, and every button would pass that value instead of
            // its own stage.
            int stage = i;
            menu.storyModeStageButtons[i] = NewButton("Stage" + i, story.transform, () => menu.StageButtonIsClicked(stage));
            // The stage's label is a child of its button, at a path such as Stage2/Name.
            menu.storyModeStageTexts[i] = Label("Name", menu.storyModeStageButtons[i].transform);
        }
        NewButton("ReturnButton", story.transform, menu.ReturnToSPButtonOnSMPIsClicked);

        GameObject challenge = Panel("ChallengeModePanel", canvas.transform, out menu.challengeModePanelAnimator, out menu.challengeModePanelCanvasGroup);
        // Up to four stars and one moon every five ranks.
        menu.rankStars = Nodes("RankStars", challenge.transform, "Star", 4);
        // Integer division drops any remainder: with 23 difficulty levels this makes 4 moons, not
        // 5.
        menu.rankMoons = Nodes("RankMoons", challenge.transform, "Moon", StaticVariables.totalDifficultyLevels / 5);
        menu.victoryAwardContentText = Label("VictoryAward", challenge.transform);
        menu.promotionLine = Node("PromotionLine", challenge.transform);
        menu.promotionContentText = Label("Content", menu.promotionLine.transform);
        menu.promotionUnderscore = Node("PromotionUnderscore", challenge.transform);
        // The field keeps the button's GameObject rather than the Button, and the same holds for
        // the double award badge below.
        menu.dailyAwardButtonGameObject = NewButton("DailyAwardButton", challenge.transform, menu.DailyAwardButtonIsClicked).gameObject;
        menu.doubleAwardBadgeGameObject = NewButton("DoubleAwardBadge", challenge.transform, menu.DoubleAwardBadgeImageIsClicked).gameObject;
        // The stone counter is itself a button, and its Amount label is a child of it.
        Button stones = NewButton("MoonlightStonePanel", challenge.transform, menu.MoonlightStonePanelIsClicked);
        menu.moonlightStoneAmountText = Label("Amount", stones.transform);
        NewButton("StartButton", challenge.transform, menu.StartChallengeButtonIsClicked);
        NewButton("ShopButton", challenge.transform, menu.ShopButtonIsClicked);
        NewButton("ReturnButton", challenge.transform, menu.ReturnToSPButtonOnCMPIsClicked);

        BuildShopPanel(canvas.transform);
        BuildEncyclopediaPanel(canvas.transform);
        BuildMangaPanel(canvas.transform);
    }

    // The shop: ShopPanelDisplay with its Purchaser on the panel, six commodities in slot order.
    static void BuildShopPanel(Transform parent)
    {
        // The panel's Animator and CanvasGroup are discarded here, and the shop display is added
        // to the panel object itself.
        GameObject panel = Panel("ShopPanel", parent, out _, out _);
        ShopPanelDisplay shop = panel.AddComponent<ShopPanelDisplay>();
        panel.AddComponent<Purchaser>();
        Button stones = NewButton("MoonlightStonePanel", panel.transform, shop.MoonlightStonePanelIsClicked);
        shop.moonlightStoneAmountText = Label("Amount", stones.transform);

        // Names and handlers are paired by index, so both arrays must stay the same length and in
        // the same slot order. If buys were shorter, buys[i] would throw partway through the loop.
        string[] names = { "DoubleAwardBadge", "MoonlightStoneTier1", "MoonlightStoneTier2", "MoonlightStoneTier3", "MoonlightStoneTier4", "Hero0" };
        UnityAction[] buys =
        {
            shop.BuyDoubleAwardBadgeButtonIsClicked,
            shop.BuyMoonlightStoneTier1ButtonIsClicked,
            shop.BuyMoonlightStoneTier2ButtonIsClicked,
            shop.BuyMoonlightStoneTier3ButtonIsClicked,
            shop.BuyMoonlightStoneTier4ButtonIsClicked,
            shop.BuyHero0ButtonIsClicked
        };
        // Slot i of this array holds the texts of the commodity names[i].
        shop.commodityTextsArray = new CommodityTexts[names.Length];
        Button[] buyButtons = new Button[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            Transform commodity = Node(names[i], panel.transform).transform;
            CommodityTexts texts = new CommodityTexts();
            texts.nameText = Label("Name", commodity);
            texts.descriptionText = Label("Description", commodity);
            texts.priceText = Label("Price", commodity);
            shop.commodityTextsArray[i] = texts;
            // Every commodity's button has the same name, BuyButton, so it is told apart only by
            // its parent, as in MoonlightStoneTier3/BuyButton.
            buyButtons[i] = NewButton("BuyButton", commodity, buys[i]);
        }
        // Only slots 0 and 5 are kept as fields. The four stone tiers can be reached only through
        // the click handlers wired above.
        shop.buyDoubleAwardBadgeButton = buyButtons[0];
        shop.buyHero0Button = buyButtons[5];
        NewButton("RestoreButton", panel.transform, shop.RestoreButtonIsClicked);
        NewButton("ReturnButton", panel.transform, shop.ReturnButtonIsClicked);
    }

    // The encyclopedia: tab 0 characters, tab 1 heroes (shown first), each a content panel.
    static void BuildEncyclopediaPanel(Transform parent)
    {
        GameObject panel = Panel("EncyclopediaPanel", parent, out _, out _);
        EncyclopediaPanelDisplay pedia = panel.AddComponent<EncyclopediaPanelDisplay>();
        pedia.flameTypeIcon = Blank<Sprite>("FlameTypeIcon");
        pedia.frostTypeIcon = Blank<Sprite>("FrostTypeIcon");
        pedia.natureTypeIcon = Blank<Sprite>("NatureTypeIcon");
        pedia.moonlightStoneSprite = Blank<Sprite>("MoonlightStone");

        // The tab names and content names are paired by index: tab i belongs to content panel i.
        string[] tabs = { "CharactersTab", "HeroesTab" };
        string[] contents = { "CharactersContent", "HeroesContent" };
        GameObject tabGroupObject = Node("Tabs", panel.transform);
        ToggleGroup tabGroup = tabGroupObject.AddComponent<ToggleGroup>();
        pedia.pediaTabToggleTexts = new Text[tabs.Length];
        pedia.pediaContentPanelAnimators = new Animator[tabs.Length];
        pedia.pediaContentPanelCanvasGroups = new CanvasGroup[tabs.Length];
        Transform[] content = new Transform[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            int index = i;
            Toggle tab = NewToggle(tabs[i], tabGroupObject.transform, null, tabGroup);
            // isOn is set before the listener is added, so putting the heroes tab on here does not
            // call PediaTabToggleIsClicked while the panel is being built.
            tab.isOn = i == 1;
            // The listener ignores the new value. In a ToggleGroup, switching tabs changes both
            // toggles, so the handler can be called for the tab turning off as well as the one
            // turning on.
            tab.onValueChanged.AddListener(isOn => pedia.PediaTabToggleIsClicked(index));
            pedia.pediaTabToggleTexts[i] = Label("Label", tab.transform);
            // The out arguments are array elements, so content panel i fills slot i of the
            // animator and canvas group arrays.
            content[i] = Panel(contents[i], panel.transform, out pedia.pediaContentPanelAnimators[i], out pedia.pediaContentPanelCanvasGroups[i]).transform;
        }

        Transform characters = content[0];
        pedia.characterToggles = UnitToggles("CharacterToggles", characters, "Character", EncyclopediaCharacterCount, pedia.CharacterToggleIsClicked, pedia.CharacterToggleLockIsClicked, out pedia.characterToggleLockGameObjects, out pedia.characterTogglesContainerRect);
        // The type icon array has one element, a single Image under the characters content.
        pedia.characterTypeIconImages = new Image[] { Node("TypeIcon", characters).AddComponent<Image>() };
        pedia.characterNameText = Label("Name", characters);
        pedia.characterSummonTimeText = Label("SummonTime", characters);
        pedia.characterSkillDescriptionText = Label("SkillDescription", characters);
        // The four columns share the same rows, so row k in each column describes the same
        // attribute: names, then values at levels one, two and three.
        pedia.characterAttributesNameTexts = Column("AttributeNames", characters, CharacterAttributeRows);
        pedia.characterLevelOneAttributesTexts = Column("LevelOne", characters, CharacterAttributeRows);
        pedia.characterLevelTwoAttributesTexts = Column("LevelTwo", characters, CharacterAttributeRows);
        pedia.characterLevelThreeAttributesTexts = Column("LevelThree", characters, CharacterAttributeRows);

        Transform heroes = content[1];
        pedia.heroToggles = UnitToggles("HeroToggles", heroes, "Hero", EncyclopediaHeroCount, pedia.HeroToggleIsClicked, pedia.HeroToggleLockIsClicked, out pedia.heroToggleLockGameObjects, out pedia.heroTogglesContainerRect);
        pedia.heroTypeIconImages = new Image[] { Node("TypeIcon", heroes).AddComponent<Image>() };
        pedia.heroNameText = Label("Name", heroes);
        pedia.heroRandomWeightText = Label("RandomWeight", heroes);
        // The upgrade button is stored as a GameObject, while the quick upgrade button is kept as
        // a Button.
        pedia.heroRandomWeightUpgradeButtonGameObject = NewButton("UpgradeButton", heroes, pedia.HeroRandomWeightUpgradeButtonIsClicked).gameObject;
        pedia.heroRandomWeightQuickUpgradeButton = NewButton("QuickUpgradeButton", heroes, pedia.HeroRandomWeightQuickUpgradeButtonIsClicked);
        pedia.heroRandomWeightMaxLabel = Node("MaxLabel", heroes);
        pedia.heroSkillDescriptionText = Label("SkillDescription", heroes);
        pedia.heroGlobalBuffDescriptionText = Label("GlobalBuffDescription", heroes);
        pedia.heroAttributesNameTexts = Column("AttributeNames", heroes, HeroAttributeRows);
        pedia.heroLevelOneAttributesTexts = Column("LevelOne", heroes, HeroAttributeRows);
        // Heroes get a growth-per-level column where characters get level two and level three
        // columns.
        pedia.heroAttributesGrowPerLevelTexts = Column("GrowPerLevel", heroes, HeroAttributeRows);

        NewButton("ReturnButton", panel.transform, pedia.CloseEncyclopediaPanel);
    }

    // The manga panel: pages are instantiated under Content; a tap anywhere calls ScreenIsTapped.
    static void BuildMangaPanel(Transform parent)
    {
        GameObject panel = Panel("MangaPanel", parent, out _, out _);
        MangaPanelDisplay manga = panel.AddComponent<MangaPanelDisplay>();
        manga.contentTransform = Node("Content", panel.transform).transform;
        // TapButton is created after Content, so as the later sibling it is drawn over the
        // instantiated pages and takes the taps.
        NewButton("TapButton", panel.transform, manga.ScreenIsTapped);
    }

    // The manga pages, one asset bundle a page, as MangaPanelDisplay.mangaAssetInfoMap names them.
    static void RegisterMangaPages()
    {
        using (Host.Building())
        {
            // Only the map's values are read. Each MangaAssetInfo gives the bundle name and the
            // asset name of one page.
            foreach (MangaAssetInfo info in MangaPanelDisplay.mangaAssetInfoMap.Values)
            {
                Host.RegisterAssetBundle(info.assetBundleName, MangaPage(info.assetName));
            }
        }
    }

    // A page prefab: FadeOut ends in DestroyMe; each frame fades in on its FadeIn trigger.
    static GameObject MangaPage(string name)
    {
        // The page is made a prefab first, and its components and frames are then added to that
        // prefab object.
        GameObject page = Host.MakePrefab(Node(name, null));
        MangaSinglePageDisplay display = page.AddComponent<MangaSinglePageDisplay>();
        AnimatorStates pageStates = new AnimatorStates();
        pageStates.AddState("Shown", null);
        // The clip lasts 0.3 s and its DestroyMe event is also at 0.3 s, so the page removes
        // itself just as the fade ends.
        pageStates.AddState("FadeOut", Clip("MangaPageFadeOut", 0.3f, Event(0.3f, "DestroyMe")));
        // The transition's source is passed as null, and the FadeOut trigger leads into the
        // FadeOut state.
        pageStates.AddTransition(null, "FadeOut", "FadeOut");
        page.AddComponent<Animator>().runtimeAnimatorController = pageStates;

        // One controller is shared by every frame of the page, though each frame's Animator keeps
        // its own current state.
        AnimatorStates frameStates = new AnimatorStates();
        frameStates.AddState("Hidden", null);
        // The fade goes from alpha 0 to 1 over 0.5 s. It starts where the CanvasGroup alpha is set
        // to 0, so a frame stays invisible until its FadeIn trigger fires.
        frameStates.AddState("FadeIn", FadeClip("MangaFrameFadeIn", 0f, 1f, 0.5f));
        frameStates.AddTransition(null, "FadeIn", "FadeIn");
        display.frameAnimatorArray = new Animator[MangaFramesPerPage];
        for (int i = 0; i < MangaFramesPerPage; i++)
        {
            GameObject frame = Node("Frame" + i, page.transform);
            // Sprite names join the page and frame, so a page named P gets P_Frame0, P_Frame1 and
            // P_Frame2.
            frame.AddComponent<Image>().sprite = Blank<Sprite>(name + "_Frame" + i);
            frame.AddComponent<CanvasGroup>().alpha = 0f;
            display.frameAnimatorArray[i] = frame.AddComponent<Animator>();
            display.frameAnimatorArray[i].runtimeAnimatorController = frameStates;
        }
        return page;
    }

    // Empty objects under one parent, e.g. RankStars/Star0..3.
    static GameObject[] Nodes(string name, Transform parent, string prefix, int count)
    {
        // The returned array holds only the children, not the group node that parents them.
        Transform group = Node(name, parent).transform;
        GameObject[] nodes = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            nodes[i] = Node(prefix + i, group);
        }
        return nodes;
    }

    // A column of texts, one a row, named by the row.
    static Text[] Column(string name, Transform parent, string[] rows)
    {
        // Labels take their row's name, giving paths such as LevelOne/Armor.
        Transform column = Node(name, parent).transform;
        Text[] texts = new Text[rows.Length];
        for (int i = 0; i < rows.Length; i++)
        {
            texts[i] = Label(rows[i], column);
        }
        return texts;
    }

    // Toggles in a group, the first on, each with a lock over it; both wired with the toggle's index.
    static Toggle[] UnitToggles(string name, Transform parent, string prefix, int count, Action<int> onSelected, Action<int> onLockClicked, out GameObject[] locks, out RectTransform container)
    {
        GameObject groupObject = Node(name, parent);
        // The cast needs Node to have given this object a RectTransform; a plain Transform would
        // throw InvalidCastException.
        container = (RectTransform)groupObject.transform;
        ToggleGroup group = groupObject.AddComponent<ToggleGroup>();
        Toggle[] toggles = new Toggle[count];
        locks = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            int index = i;
            toggles[i] = NewToggle(prefix + i, groupObject.transform, null, group);
            // The first toggle is switched on before any listener is added, so no selection
            // callback runs while the toggles are being built.
            toggles[i].isOn = i == 0;
            // The new value is ignored, so onSelected also runs for a toggle that the group turns
            // off.
            toggles[i].onValueChanged.AddListener(isOn => onSelected(index));
            // Each lock is a child button named Lock under its toggle, such as Hero3/Lock, and
            // passes the same index as its toggle.
            locks[i] = NewButton("Lock", toggles[i].transform, () => onLockClicked(index)).gameObject;
        }
        return toggles;
    }
}
