// The engine's part for the single-player battle: the story stage and challenge map scenes that
// the single-player menu loads, all on one small map of six crystal trees in a ring, and the
// prefabs they instantiate (controllers, portals, units, heroes, attack effects). Objects,
// components, tags, children paths and inspector fields are the ones the SinglePlayerMode
// scripts look up and read; buttons, toggles and event triggers are wired to the handlers they
// name. Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using SinglePlayerMode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// All six names are registered to the same story builder, so the scene name does not change
    /// the map: every stage is the six-tree ring below.
    /// </summary>
    public static readonly string[] StoryStageScenes =
    {
        "Single_Story_Stage_0",
        "Single_Story_Stage_1",
        "Single_Story_Stage_2",
        "Single_Story_Stage_3",
        "Single_Story_Stage_4",
        "Single_Story_Stage_5",
    };

    /// <summary>
    /// Each challenge name likewise builds the same map in challenge mode.
    /// </summary>
    public static readonly string[] ChallengeMapScenes =
    {
        "Single_Challenge_Map_0_Arena",
        "Single_Challenge_Map_1_Garden",
        "Single_Challenge_Map_2_Maple_Forest",
        "Single_Challenge_Map_3_Fire_Valley",
        "Single_Challenge_Map_4_Volcano",
        "Single_Challenge_Map_5_Sakura",
    };

    // The GameMaster's inspector values.
    public const int SpecifiedPortalButtonCount = 4;
    /// <summary>
    /// BuildBattle copies these into the GameMaster in both modes, not only in challenge: 300 s of
    /// play, 30 s of character selection and a minGameTime of 60.
    /// </summary>
    public const int ChallengeGameTimeInSecond = 300;
    public const int CharacterSelectionTimeInSecond = 30;
    public const int MinChallengeGameTimeInSecond = 60;
    /// <summary>
    /// The remaining GameMaster values, copied as they stand: 500 starting crystals, tree product
    /// rate 10, portal consume rate 5, and at most 30 magical girls.
    /// </summary>
    public const int ChallengeStartMagicalCrystal = 500;
    public const int CrystalTreeProductRate = 10;
    public const int PortalConsumeRate = 5;
    public const int MaxNumberOfMagicalGirls = 30;

    // The map: six trees in a ring, each linked to the two beside it. Tree 0 (the player's
    // start in every story stage) and tree 1 (the AI's) face each other across the ring.
    static readonly Vector2[] TreePositions =
    {
        new Vector2(-40f, 0f),
        new Vector2(40f, 0f),
        new Vector2(-20f, 35f),
        new Vector2(-20f, -35f),
        new Vector2(20f, 35f),
        new Vector2(20f, -35f),
    };

    /// <summary>
    /// Each entry lists a tree's two neighbours, and every link appears at both ends (0–2, 0–3,
    /// 1–4, 1–5, 2–4, 3–5), giving the ring 0, 2, 4, 1, 5, 3. A link listed at only one end would
    /// put a tree into one target array but not the other.
    /// </summary>
    static readonly int[][] TreeNeighbours =
    {
        new[] { 2, 3 },
        new[] { 4, 5 },
        new[] { 0, 4 },
        new[] { 0, 5 },
        new[] { 2, 1 },
        new[] { 3, 1 },
    };

    /// <summary>
    /// Offsets are local to a tree's group, whose centre is where the tree stands. For tree 0 at
    /// (-40, 0) the four spawn points land at (-48, 6), (-32, 6), (-48, -6) and (-32, -6).
    /// </summary>
    static readonly Vector2[] SpawnPointOffsets =
    {
        new Vector2(-8f, 6f),
        new Vector2(8f, 6f),
        new Vector2(-8f, -6f),
        new Vector2(8f, -6f),
    };

    // Portal types by character index, with the character selection toggles' handlers.
    static readonly Type[] UnitTypes =
    {
        typeof(FlameCharacter),
        typeof(FelfireCharacter),
        typeof(AshCharacter),
        typeof(FrozenCharacter),
        typeof(BlizzardCharacter),
        typeof(AbsolutezeroCharacter),
        typeof(ElfCharacter),
        typeof(HurricaneCharacter),
        typeof(PeaceCharacter),
        typeof(FireMinionMonster),
        typeof(LavaGolemMonster),
    };

    /// <summary>
    /// Hero prefabs are built in this order, and BuildBattle makes one blank icon per entry, so
    /// hero index i pairs with heroIconSprites[i].
    /// </summary>
    static readonly Type[] HeroTypes =
    {
        typeof(ChiYuDuanHero),
        typeof(XiaoNuanHero),
        typeof(ShiTianJiFengHero),
        typeof(FeiHongZhiYiHero),
        typeof(ZiYanHero),
    };

    // The layer of units, which the area skills search.
    const int CharacterLayer = 8;

    /// <summary>
    /// Each lambda captures only the mode, not the scene name. So every story name builds the same
    /// story battle and every challenge name the same challenge battle.
    /// </summary>
    static void RegisterBattleScenes()
    {
        foreach (string scene in StoryStageScenes)
        {
            Host.RegisterScene(scene, () => BuildBattle(GameMode.story));
        }
        foreach (string scene in ChallengeMapScenes)
        {
            Host.RegisterScene(scene, () => BuildBattle(GameMode.challenge));
        }
    }

    static void BuildBattle(GameMode mode)
    {
        // Prefabs come first because the trees need the attack effect prefab and the GameMaster
        // needs both controller prefabs. They are cached across battles.
        BattlePrefabs prefabs = GetBattlePrefabs();
        BattleCameraAndMusic();
        BuildInGameUICanvas(mode);
        // The blink canvas is built before the map but receives the tree array only afterwards.
        // The trees and the canvas's buttons are both indexed in TreePositions order, so button i
        // stands for tree i.
        HeroBlinkControlDisplay blink = BuildHeroBlinkControlCanvas();
        CrystalTree[] trees = BuildMap(prefabs);
        blink.crystalTreesArray = trees;

        // The GameMaster is created last, once everything it refers to exists.
        GameObject master = Node("GameMaster", null, false);
        master.tag = "GameMaster";
        GameMaster gm = master.AddComponent<GameMaster>();
        gm.gameMode = mode;
        gm.specifiedPortalButtonCount = SpecifiedPortalButtonCount;
        gm.maxGameTimeInSecond = ChallengeGameTimeInSecond;
        gm.maxCharacterSelectionTimeInSecond = CharacterSelectionTimeInSecond;
        gm.minGameTime = MinChallengeGameTimeInSecond;
        gm.startMagicalCrystal = ChallengeStartMagicalCrystal;
        gm.crystalTreeProductRate = CrystalTreeProductRate;
        gm.portalConsumeRate = PortalConsumeRate;
        gm.maxNumberOfMagicalGirls = MaxNumberOfMagicalGirls;
        // One blank icon per hero, named HeroIcon0 to HeroIcon4.
        gm.heroIconSprites = new Sprite[HeroTypes.Length];
        for (int i = 0; i < HeroTypes.Length; i++)
        {
            gm.heroIconSprites[i] = Blank<Sprite>("HeroIcon" + i);
        }
        gm.mapCrystalTrees = trees;
        // The List constructor copies the array. All six trees start in startCrystalTrees, and
        // adding to or removing from that list leaves mapCrystalTrees unchanged.
        gm.startCrystalTrees = new List<CrystalTree>(trees);
        gm.playerControllerPrefab = prefabs.playerController;
        gm.AIControllerPrefab = prefabs.aiController;
    }

    // The battle camera pans and zooms (TBPanPinchZoom); the music is swapped for the ending clip.
    static void BattleCameraAndMusic()
    {
        GameObject cameraObject = Node("Main Camera", null, false);
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<TBPanPinchZoom>();
        GameObject music = Node("BackgroundMusic", null, false);
        music.tag = "BackgroundMusic";
        AudioSource source = music.AddComponent<AudioSource>();
        source.clip = Blank<AudioClip>("BattleMusic");
        source.loop = true;
    }

    // The map.

    static CrystalTree[] BuildMap(BattlePrefabs prefabs)
    {
        GameObject map = Node("Map", null, false);
        CrystalTree[] trees = new CrystalTree[TreePositions.Length];
        // Every tree is built before any links are set, because a tree's target array refers to
        // its neighbours as objects.
        for (int i = 0; i < trees.Length; i++)
        {
            trees[i] = BuildCrystalTree(i, map.transform, prefabs);
        }
        for (int i = 0; i < trees.Length; i++)
        {
            // Eight slots, one per direction, and a slot with no neighbour stays null. For tree 0,
            // neighbour 2 lies at offset (20, 35), direction 1, and neighbour 3 at (20, -35),
            // direction 3, so slots 0, 2 and 4 to 7 stay empty. Two neighbours in one direction
            // would overwrite each other.
            trees[i].targetCrystalTrees = new CrystalTree[8];
            foreach (int n in TreeNeighbours[i])
            {
                trees[i].targetCrystalTrees[Direction(TreePositions[n] - TreePositions[i])] = trees[n];
            }
        }
        // The panels hide the buttons of directions without a tree, so they are wired once the
        // graph is known.
        for (int i = 0; i < trees.Length; i++)
        {
            BuildCrystalTreePanel(trees[i]);
        }
        return trees;
    }

    // Direction 0 is up, then clockwise in steps of 45 degrees.
    static int Direction(Vector2 offset)
    {
        // Atan2 takes x first here, so the angle is measured from up towards the right: (0, 1)
        // gives 0°, (1, 0) gives 90°, (0, -1) gives 180° and (-1, 0) gives -90°.
        double degrees = Math.Atan2(offset.x, offset.y) * 180.0 / Math.PI;
        // Dividing by 45 and rounding picks the nearest step, from -4 to 4, and adding 8 before %
        // 8 maps negatives into 0..7. Offset (-20, 35) gives -29.7°, which is -0.66, rounds to -1,
        // and (-1 + 8) % 8 = 7. An angle of -90° gives 6, and both 180° and -180° give 4.
        return ((int)Math.Round(degrees / 45.0) + 8) % 8;
    }

    // A tree's parent groups it with its portal spawn points, which CrystalTree finds there; the
    // tree's name is unique, as the messages to its units are named after it.
    static CrystalTree BuildCrystalTree(int index, Transform map, BattlePrefabs prefabs)
    {
        GameObject group = Node("CrystalTreeGroup" + index, map, false);
        // Node parents the group first, then this sets its world position. With the map at the
        // origin that equals the local position, e.g. (-40, 0) for group 0, with z 0.
        group.transform.position = TreePositions[index];

        GameObject treeObject = Node("CrystalTree" + index, group.transform, false);
        treeObject.tag = "CrystalTree";
        // The 6 by 10 box collider gives the tree's tap trigger, added below by OnTap, an area to
        // react on.
        treeObject.AddComponent<BoxCollider2D>().size = new Vector2(6f, 10f);
        Animator animator = treeObject.AddComponent<Animator>();
        animator.runtimeAnimatorController = CrystalTreeStates();
        // The tree's animator sits on this same object, so the InitAttackFX event of its attack
        // clip reaches this CrystalTree.
        CrystalTree tree = treeObject.AddComponent<CrystalTree>();
        tree.myAttackFX = prefabs.crystalTreeAttackFX;
        tree.onCrystalTreeChangeOwnerAudioSource = Node("ChangeOwnerSound", treeObject.transform, false).AddComponent<AudioSource>();
        tree.crystalTreeAttackAudioSource = Node("AttackSound", treeObject.transform, false).AddComponent<AudioSource>();
        tree.attackAudioDelay = 0.2f;
        OnTap(treeObject, tree.OnPlayerTap);
        // The health bar and launch spot are found by their child names. The launch spot sits 8
        // units above the tree's centre.
        Node("CrystalTreeHealthBar", treeObject.transform, false);
        Node("AttackFXLaunchSpot", treeObject.transform, false).transform.localPosition = new Vector3(0f, 8f, 0f);

        // The sprites are made once per tree, before the loop, so a tree's four spawn points share
        // one active and one inactive sprite.
        Sprite active = Blank<Sprite>("PortalSpawnPointActive");
        Sprite inactive = Blank<Sprite>("PortalSpawnPointInactive");
        for (int i = 0; i < SpawnPointOffsets.Length; i++)
        {
            // Spawn points are children of the group, beside the tree rather than under it. Each
            // one reacts to its own taps.
            GameObject point = Node("PortalSpawnPoint" + i, group.transform, false);
            point.transform.localPosition = SpawnPointOffsets[i];
            point.AddComponent<SpriteRenderer>();
            PortalSpawnPoint spawnPoint = point.AddComponent<PortalSpawnPoint>();
            spawnPoint.portalSpawnPointActiveSprite = active;
            spawnPoint.portalSpawnPointInactiveSprite = inactive;
            OnTap(point, spawnPoint.OnPlayerTap);
        }
        return tree;
    }

    // The tree's world-space panel: a button per direction (the panel hides those without a
    // neighbour) and one to stay, the markers of the chosen direction (8 is the tree itself), and
    // the quick upgrade and sell of all the tree's portals.
    static void BuildCrystalTreePanel(CrystalTree tree)
    {
        GameObject panelObject = Node("CrystalTreePanel", tree.transform);
        CrystalTreePanelDisplay display = panelObject.AddComponent<CrystalTreePanelDisplay>();
        display.myButtonPanel = Panel("ButtonPanel", panelObject.transform, out display.myButtonPanelAnimator, out display.myButtonPanelCanvasGroup);
        // The button panel starts hidden and takes no clicks until its animator fades it in.
        Hide(display.myButtonPanelCanvasGroup);
        Transform buttons = display.myButtonPanel.transform;
        display.directionButtons = new Button[8];
        for (int i = 0; i < 8; i++)
        {
            // The lambda captures this per-pass copy, so button i passes direction i. Capturing i
            // itself would make every button pass 8, the loop's end value.
            int direction = i;
            display.directionButtons[i] = NewButton("DirectionButton" + i, buttons, () => display.ATargetCrystalTreeButtonIsClicked(direction));
        }
        // The stay button passes 8, the same index as DirectionMarker8, the marker that stands for
        // the tree itself.
        NewButton("StayButton", buttons, () => display.ATargetCrystalTreeButtonIsClicked(8));
        NewButton("CloseButton", buttons, display.CloseButtonIsClicked);

        // One node, myPortalUpgradeButtonPanel, holds the upgrade, sell and sell-confirm buttons,
        // each with a Text child for its label.
        display.myPortalUpgradeButtonPanel = Node("PortalUpgradeButtonPanel", buttons);
        Transform upgrade = display.myPortalUpgradeButtonPanel.transform;
        display.myUpgradeButton = NewButton("UpgradeButton", upgrade, display.UpgradeButtonIsClicked);
        display.myUpgradeButtonGameObject = display.myUpgradeButton.gameObject;
        display.myUpgradeButtonText = Label("Text", display.myUpgradeButton.transform);
        display.mySellButtonGameObject = NewButton("SellButton", upgrade, display.SellButtonIsClicked).gameObject;
        display.mySellButtonText = Label("Text", display.mySellButtonGameObject.transform);
        display.mySellConfirmButtonGameObject = NewButton("SellConfirmButton", upgrade, display.SellConfirmButtonIsClicked).gameObject;
        display.mySellConfirmButtonText = Label("Text", display.mySellConfirmButtonGameObject.transform);

        // Nine markers: 0 to 7 follow Direction's numbering, and 8 marks staying.
        display.myDisplayDirectionGameObjects = new GameObject[9];
        for (int i = 0; i < 9; i++)
        {
            display.myDisplayDirectionGameObjects[i] = Node("DirectionMarker" + i, panelObject.transform);
        }
    }

    // A world-space panel that nothing but its animator opens: it starts hidden.
    static void Hide(CanvasGroup group)
    {
        // A CanvasGroup with blocksRaycasts false takes no pointer hits. A hidden panel therefore
        // cannot catch taps aimed at the tree, spawn points or units behind it.
        group.alpha = 0f;
        group.interactable = false;
        group.blocksRaycasts = false;
    }

    // A tap on a scene object (a tree, a spawn point, a portal), as the touch input sends it.
    static void OnTap(GameObject go, UnityAction handler)
    {
        EventTrigger trigger = go.AddComponent<EventTrigger>();
        // One PointerClick entry per call. Calling OnTap twice on one object would add a second
        // EventTrigger.
        trigger.triggers.Add(PointerEntry(EventTriggerType.PointerClick, handler));
    }

    static EventTrigger.Entry PointerEntry(EventTriggerType type, UnityAction handler)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        // EventTrigger's callback passes a BaseEventData argument, so a parameterless handler goes
        // in through Host.AddVoidListener rather than AddListener.
        Host.AddVoidListener(entry.callback, handler);
        return entry;
    }

    // The in-game UI: every panel display sits on the canvas, each panel is a child of it.

    static void BuildInGameUICanvas(GameMode mode)
    {
        GameObject canvas = Node("InGameUICanvas", null);
        canvas.tag = "InGameUICanvas";
        BuildHeadUpDisplay(canvas);
        BuildCharacterSelectionPanel(canvas);
        BuildPortalPanel(canvas);
        BuildOptionPanel(canvas);
        BuildHelpPanel(canvas);
        // Each canvas gets exactly one game-over display. Story uses GameOverPanelDisplayForStory;
        // challenge builds the challenge display with its extra rank and award rows.
        if (mode == GameMode.story)
        {
            BuildGameOverPanel(canvas.AddComponent<GameOverPanelDisplayForStory>(), canvas);
        }
        else
        {
            BuildChallengeGameOverPanel(canvas);
        }
        // The options and help pause the game (Time.timeScale 0), so the panels fade on the
        // unscaled clock: they open while paused, and the HUD opens under the first help.
        foreach (Animator animator in canvas.GetComponentsInChildren<Animator>(true))
        {
            // This runs after every panel is built, so it covers each animator on the canvas,
            // including those on the HUD's text labels; the argument true also takes in inactive
            // children.
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
    }

    static void BuildHeadUpDisplay(GameObject canvas)
    {
        HeadUpDisplay hud = canvas.AddComponent<HeadUpDisplay>();
        Transform panel = Panel("HUDPanel", canvas.transform, out hud.myAnimator, out hud.myCanvasGroup).transform;
        hud.magicalCrystalText = Label("MagicalCrystalText", panel);
        hud.magicalCrystalTextAnimator = hud.magicalCrystalText.gameObject.AddComponent<Animator>();
        hud.countDownTimerText = Label("CountDownTimerText", panel);
        hud.player1CrystalTreeCountText = Label("Player1CrystalTreeCountText", panel);
        hud.player1CrystalTreeCountTextAnimator = hud.player1CrystalTreeCountText.gameObject.AddComponent<Animator>();
        hud.player2CrystalTreeCountText = Label("Player2CrystalTreeCountText", panel);
        hud.player2CrystalTreeCountTextAnimator = hud.player2CrystalTreeCountText.gameObject.AddComponent<Animator>();
        // The hero toggle carries the icon, cooldown, level, health bar and XP bar as its
        // children, so they move with it.
        hud.heroToggle = NewToggle("HeroToggle", panel, hud.HeroToggleIsClicked, null);
        hud.heroIconImage = Node("HeroIcon", hud.heroToggle.transform).AddComponent<Image>();
        hud.coolDownTimeText = Label("CoolDownTimeText", hud.heroToggle.transform);
        hud.levelText = Label("LevelText", hud.heroToggle.transform);
        hud.healthBarImage = Node("HealthBar", hud.heroToggle.transform).AddComponent<Image>();
        hud.xpBarImage = Node("XpBar", hud.heroToggle.transform).AddComponent<Image>();
        NewButton("OptionButton", panel, hud.OptionButtonIsClicked);
        NewButton("HelpButton", panel, hud.HelpButtonIsClicked);
        hud.magicalCrystalCollectAudioSource = Node("MagicalCrystalCollectSound", canvas.transform, false).AddComponent<AudioSource>();
        hud.heroLevelUpAudioSource = Node("HeroLevelUpSound", canvas.transform, false).AddComponent<AudioSource>();
    }

    static void BuildCharacterSelectionPanel(GameObject canvas)
    {
        CharacterSelectionPanelDisplay selection = canvas.AddComponent<CharacterSelectionPanelDisplay>();
        Transform panel = Panel("CharacterSelectionPanel", canvas.transform, out selection.myAnimator, out selection.myCanvasGroup).transform;
        selection.TimerText = Label("TimerText", panel);
        selection.player1HeroIconImage = Node("Player1HeroIcon", panel).AddComponent<Image>();
        selection.player2HeroIconImage = Node("Player2HeroIcon", panel).AddComponent<Image>();
        selection.windowOuterGlowImage = Node("WindowOuterGlow", panel).AddComponent<Image>();
        selection.windowTitleText = Label("WindowTitleText", panel);
        // The handlers are listed in UnitTypes order, so toggle i stands for character i. A new
        // character needs its type, its handler and its portal at the same index.
        UnityAction<bool>[] handlers =
        {
            selection.FlamePortalToggleIsClicked,
            selection.FelfirePortalToggleIsClicked,
            selection.AshPortalToggleIsClicked,
            selection.FrozenPortalToggleIsClicked,
            selection.BlizzardPortalToggleIsClicked,
            selection.AbsolutezeroPortalToggleIsClicked,
            selection.ElfPortalToggleIsClicked,
            selection.HurricanePortalToggleIsClicked,
            selection.PeacePortalToggleIsClicked,
            selection.FireMinionPortalToggleIsClicked,
            selection.LavaGolemPortalToggleIsClicked,
        };
        selection.portalToggles = new Toggle[handlers.Length];
        for (int i = 0; i < handlers.Length; i++)
        {
            selection.portalToggles[i] = NewToggle("PortalToggle" + i, panel, handlers[i], null);
        }
        selection.confirmButton = NewButton("ConfirmButton", panel, selection.ConfirmButtonIsClicked);
        selection.waitingForOthersTextGameObject = Label("WaitingForOthersText", panel).gameObject;
    }

    static void BuildPortalPanel(GameObject canvas)
    {
        PortalPanelDisplay portals = canvas.AddComponent<PortalPanelDisplay>();
        Transform panel = Panel("PortalPanel", canvas.transform, out portals.myAnimator, out portals.myCanvasGroup).transform;
        // One button and one cost text per unit type. Each button passes its own per-pass copy of
        // the index, so button i calls APortalButtonIsClicked(i).
        portals._portalButtons = new Button[UnitTypes.Length];
        portals._portalCostTexts = new Text[UnitTypes.Length];
        for (int i = 0; i < UnitTypes.Length; i++)
        {
            int portalIndex = i;
            portals._portalButtons[i] = NewButton("PortalButton" + i, panel, () => portals.APortalButtonIsClicked(portalIndex));
            portals._portalCostTexts[i] = Label("CostText", portals._portalButtons[i].transform);
        }
        NewButton("CloseButton", panel, portals.CloseButtonIsClicked);
    }

    static void BuildOptionPanel(GameObject canvas)
    {
        OptionPanelDisplay options = canvas.AddComponent<OptionPanelDisplay>();
        Transform panel = Panel("OptionPanel", canvas.transform, out options.myAnimator, out options.myCanvasGroup).transform;
        options.musicToggle = NewToggle("MusicToggle", panel, options.MusicToggleIsClicked, null);
        options.soundEffectsToggle = NewToggle("SoundEffectsToggle", panel, options.SoundEffectsToggleIsClicked, null);
        options.surrenderButton = NewButton("SurrenderButton", panel, options.SurrenderButtonIsClicked);
        // The resume button calls CloseOptionPanel directly; there is no separate close button on
        // this panel.
        NewButton("ResumeButton", panel, options.CloseOptionPanel);
    }

    static void BuildHelpPanel(GameObject canvas)
    {
        HelpPanelDisplay help = canvas.AddComponent<HelpPanelDisplay>();
        Transform panel = Panel("HelpPanel", canvas.transform, out help.myAnimator, out help.myCanvasGroup).transform;
        help.pageAnimators = new Animator[3];
        for (int i = 0; i < help.pageAnimators.Length; i++)
        {
            GameObject page = Node("Page" + i, panel);
            // Page 0 starts visible and the other two at alpha 0. Each page has its own
            // CanvasGroup and a new controller, so the pages fade independently.
            page.AddComponent<CanvasGroup>().alpha = i == 0 ? 1f : 0f;
            help.pageAnimators[i] = page.AddComponent<Animator>();
            help.pageAnimators[i].runtimeAnimatorController = HelpPageStates();
        }
        help.leftButtonGameObject = NewButton("LeftButton", panel, help.LeftButtonIsClicked).gameObject;
        help.rightButtonGameObject = NewButton("RightButton", panel, help.RightButtonIsClicked).gameObject;
        NewButton("CloseButton", panel, help.CloseHelpPanel);
    }

    // A help page slides in from one side and out to the other.
    static AnimatorStates HelpPageStates()
    {
        AnimatorStates states = new AnimatorStates();
        states.AddState("Idle", null);
        states.AddState("In", FadeClip("PageIn", 0f, 1f, 0.3f));
        states.AddState("Out", FadeClip("PageOut", 1f, 0f, 0.3f));
        // The left and right triggers lead to the same states with the same 0.3 s clips, so the
        // side makes no difference to what this animator plays.
        states.AddTransition(null, "In", "FadeInFromLeft");
        states.AddTransition(null, "In", "FadeInFromRight");
        states.AddTransition(null, "Out", "FadeOutToLeft");
        states.AddTransition(null, "Out", "FadeOutToRight");
        return states;
    }

    static Transform BuildGameOverPanel(GameOverPanelDisplay gameOver, GameObject canvas)
    {
        // Returns the panel so BuildChallengeGameOverPanel can add its rows to the same panel. The
        // caller creates the display component, which decides story or challenge.
        Transform panel = Panel("GameOverPanel", canvas.transform, out gameOver.myAnimator, out gameOver.myCanvasGroup).transform;
        gameOver.gameResultText = Label("GameResultText", panel);
        gameOver.player1CrystalTreeCountText = Label("Player1CrystalTreeCountText", panel);
        gameOver.player2CrystalTreeCountText = Label("Player2CrystalTreeCountText", panel);
        gameOver.battleEndingWinClip = Blank<AudioClip>("BattleEndingWin");
        gameOver.battleEndingLoseClip = Blank<AudioClip>("BattleEndingLose");
        NewButton("ConfirmButton", panel, gameOver.ConfirmButtonIsClicked);
        return panel;
    }

    static void BuildChallengeGameOverPanel(GameObject canvas)
    {
        GameOverPanelDisplayForChallenge gameOver = canvas.AddComponent<GameOverPanelDisplayForChallenge>();
        Transform panel = BuildGameOverPanel(gameOver, canvas);
        Transform rank = Node("Rank", panel).transform;
        // Four stars and five moons sit under one Rank node, named Star0–Star3 and Moon0–Moon4.
        gameOver.rankStars = new GameObject[4];
        for (int i = 0; i < gameOver.rankStars.Length; i++)
        {
            gameOver.rankStars[i] = Node("Star" + i, rank);
        }
        gameOver.rankMoons = new GameObject[5];
        for (int i = 0; i < gameOver.rankMoons.Length; i++)
        {
            gameOver.rankMoons[i] = Node("Moon" + i, rank);
        }
        gameOver.rankAwardText = Label("RankAwardText", panel);
        gameOver.gameResultFactorTitleText = Label("GameResultFactorTitleText", panel);
        gameOver.gameResultFactorText = Label("GameResultFactorText", panel);
        gameOver.heroBonusLineGameObject = Node("HeroBonusLine", panel);
        gameOver.heroBonusTitleText = Label("HeroBonusTitleText", gameOver.heroBonusLineGameObject.transform);
        gameOver.heroBonusText = Label("HeroBonusText", gameOver.heroBonusLineGameObject.transform);
        Text blessTitle = Label("BonusEntryTitleText", panel);
        // Of the title label only its Outline is kept, while the entry text below keeps both its
        // Text and its Outline.
        gameOver.blessFromLukiaTitleOutline = blessTitle.gameObject.AddComponent<Outline>();
        gameOver.blessFromLukiaText = Label("BonusEntryText", panel);
        gameOver.blessFromLukiaOutline = gameOver.blessFromLukiaText.gameObject.AddComponent<Outline>();
        gameOver.doubleAwardBadgeText = Label("DoubleAwardBadgeText", panel);
        gameOver.totalAwardText = Label("TotalAwardText", panel);
    }

    // One blink button a tree, in the trees' order, over a background that a press beside the
    // buttons reaches (index -1, no tree); a press is a pointer down and up.
    static HeroBlinkControlDisplay BuildHeroBlinkControlCanvas()
    {
        GameObject canvas = Node("HeroBlinkControlCanvas", null);
        canvas.tag = "HeroBlinkControlCanvas";
        HeroBlinkControlDisplay blink = canvas.AddComponent<HeroBlinkControlDisplay>();
        blink.HeroBlinkControlPanelGameObject = Node("HeroBlinkControlPanel", canvas.transform);
        // The background is the panel's first child, added before the buttons. In Unity's UI later
        // siblings draw over earlier ones, so a press on a button reaches the button and only a
        // press beside them reaches the background.
        GameObject background = Node("Background", blink.HeroBlinkControlPanelGameObject.transform);
        background.AddComponent<Image>();
        EventTrigger backgroundTrigger = background.AddComponent<EventTrigger>();
        // Every pointer down, on a button or the background, calls the same APointerIsDown. Only
        // the pointer up says where it was: a tree's index, or -1 for the background.
        backgroundTrigger.triggers.Add(PointerEntry(EventTriggerType.PointerDown, blink.APointerIsDown));
        backgroundTrigger.triggers.Add(PointerEntry(EventTriggerType.PointerUp, () => blink.APointerIsUp(-1)));
        blink.crystalTreeButtonGameObjectsArray = new GameObject[TreePositions.Length];
        for (int i = 0; i < TreePositions.Length; i++)
        {
            // The lambda captures this per-pass copy, so button i reports index i. Capturing i
            // would report 6, the loop's end value, for every button.
            int index = i;
            GameObject button = Node("CrystalTreeButton" + i, blink.HeroBlinkControlPanelGameObject.transform);
            button.AddComponent<Image>();
            EventTrigger trigger = button.AddComponent<EventTrigger>();
            trigger.triggers.Add(PointerEntry(EventTriggerType.PointerDown, blink.APointerIsDown));
            trigger.triggers.Add(PointerEntry(EventTriggerType.PointerUp, () => blink.APointerIsUp(index)));
            blink.crystalTreeButtonGameObjectsArray[i] = button;
        }
        return blink;
    }

    // Prefabs. They are assets: made once, kept until the host resets the engine.

    class BattlePrefabs
    {
        public PlayerController playerController;
        public AIController aiController;
        public CrystalTreeAttackFX crystalTreeAttackFX;
    }

    static BattlePrefabs _battlePrefabs;

    static BattlePrefabs GetBattlePrefabs()
    {
        // The cache is reused only while its player controller prefab compares as non-null. A
        // destroyed Unity object compares equal to null, so the whole set is then rebuilt.
        if (_battlePrefabs != null && _battlePrefabs.playerController != null)
        {
            return _battlePrefabs;
        }
        BattlePrefabs prefabs = new BattlePrefabs();
        // All prefabs are made inside Host.Building's scope. The using statement disposes that
        // scope when the block ends, even if a builder throws.
        using (Host.Building())
        {
            // The order follows the references. The tree effect and each unit come before the
            // portal that summons it, and portals and heroes come before the two controllers that
            // hold both arrays.
            prefabs.crystalTreeAttackFX = Host.MakePrefab(NewCrystalTreeAttackFX());
            GameObject[] portals = new GameObject[UnitTypes.Length];
            for (int i = 0; i < UnitTypes.Length; i++)
            {
                // Portal i summons the unit of UnitTypes[i], and NewPortal gives it characterIndex
                // i.
                portals[i] = Host.MakePrefab(NewPortal(i, Host.MakePrefab(NewUnit("Unit" + i, UnitTypes[i], false))));
            }
            GameObject[] heroes = new GameObject[HeroTypes.Length];
            for (int i = 0; i < HeroTypes.Length; i++)
            {
                heroes[i] = Host.MakePrefab(NewUnit("Hero" + i, HeroTypes[i], true));
            }
            prefabs.playerController = Host.MakePrefab(NewController<PlayerController>("PlayerController", portals, heroes));
            prefabs.aiController = Host.MakePrefab(NewController<AIController>("AIController", portals, heroes));
        }
        // The cache is set only after the whole set is built, so a throw partway leaves the
        // previous cache untouched.
        _battlePrefabs = prefabs;
        return prefabs;
    }

    static T NewController<T>(string name, GameObject[] portals, GameObject[] heroes) where T : BaseController
    {
        // Both controllers share the same portal and hero prefab arrays.
        T controller = new GameObject(name).AddComponent<T>();
        controller.portals = portals;
        controller.heroes = heroes;
        // One selection flag per unit type, all false at first.
        controller.portalSelectionToggleArray = new bool[UnitTypes.Length];
        return controller;
    }

    // A portal at a spawn point: its vortex sprites, its upgrade and sell panel, and the unit it
    // summons.
    static GameObject NewPortal(int characterIndex, GameObject unit)
    {
        GameObject portalObject = new GameObject("Portal" + characterIndex);
        // The portal's animator sits on the portal object, so its Destroy trigger is set there.
        portalObject.AddComponent<Animator>().runtimeAnimatorController = PortalStates();
        BasePortal portal = portalObject.AddComponent<BasePortal>();
        portal.characterIndex = characterIndex;
        portal.magicalGirl = unit;
        portal.characterSpawnAudioSource = Node("CharacterSpawnSound", portalObject.transform, false).AddComponent<AudioSource>();
        portal.portalLevelUpAudioSource = Node("PortalLevelUpSound", portalObject.transform, false).AddComponent<AudioSource>();
        portal.portalSellAudioSource = Node("PortalSellSound", portalObject.transform, false).AddComponent<AudioSource>();
        OnTap(portalObject, portal.OnPlayerTap);
        GameObject sprites = Node("PortalSprites", portalObject.transform, false);
        Node("InnerVortex", sprites.transform, false).AddComponent<SpriteRenderer>();
        Node("OuterVortex", sprites.transform, false).AddComponent<SpriteRenderer>();

        GameObject panelObject = Node("PortalUpgradePanel", portalObject.transform);
        PortalUpgradePanelDisplay display = panelObject.AddComponent<PortalUpgradePanelDisplay>();
        Animator animator;
        CanvasGroup group;
        Transform buttons = Panel("Portal Upgrade Button Panel", panelObject.transform, out animator, out group).transform;
        // The upgrade panel starts hidden. Its animator and CanvasGroup are kept in no field here;
        // only Hide uses the group.
        Hide(group);
        // Each button's label sits at "<button>/Image/Text", and the button names keep their
        // spaces.
        Label("Text", Node("Image", NewButton("Upgrade Button", buttons, display.UpgradeButtonIsClicked).transform).transform);
        Label("Text", Node("Image", NewButton("Sell Button", buttons, display.SellButtonIsClicked).transform).transform);
        Label("Text", Node("Image", NewButton("Sell Confirm Button", buttons, display.SellConfirmButtonIsClicked).transform).transform);
        NewButton("Close Button", buttons, display.CloseButtonIsClicked);
        return portalObject;
    }

    // A unit or a hero: the class's required colliders and animator, its sprites, health bar
    // and level text, and its attack and skill effects.
    static GameObject NewUnit(string name, Type type, bool hero)
    {
        GameObject unitObject = NewUnitBody(name, type, hero);
        BaseCharacter unit = unitObject.GetComponent<BaseCharacter>();
        // Eleven level sprites, indices 0 to 10, each a separate blank.
        unit.levelTextSpriteArray = new Sprite[11];
        for (int i = 0; i < unit.levelTextSpriteArray.Length; i++)
        {
            unit.levelTextSpriteArray[i] = Blank<Sprite>("Level" + i);
        }
        unit.attackAudioSource = Node("AttackSound", unitObject.transform, false).AddComponent<AudioSource>();
        unit.skillAudioSource = Node("SkillSound", unitObject.transform, false).AddComponent<AudioSource>();
        unit.attackAudioDelay = 0.2f;
        unit.skillAudioDelay = 0.2f;
        unit.attackAudioBaseVolume = 0.2f;
        unit.skillAudioBaseVolume = 0.2f;
        // The attack effect's class depends on whether the unit is melee (see AttackFXType), while
        // the skill effect always stays in place. Both become prefabs while GetBattlePrefabs's
        // building scope is open.
        unit.myAttackFX = Host.MakePrefab(NewCharacterAttackFX(name + "AttackFX", AttackFXType(type)));
        unit.mySkillFX = Host.MakePrefab(NewCharacterAttackFX(name + "SkillFX", typeof(NotMovingAttackFXForSkill)));
        // 1 << 8 is 256, the mask with only the units' layer set.
        SetSkillCastLayer(unit, 1 << CharacterLayer);
        return unitObject;
    }

    // The body of a unit or a hero of either mode, with the class given: its tag, layer, required
    // colliders and animator, sprites, health bar and level text (ScenesMultiplayerBattle.cs
    // shares it).
    static GameObject NewUnitBody(string name, Type type, bool hero)
    {
        GameObject unitObject = new GameObject(name);
        unitObject.tag = "MagicalGirl";
        unitObject.layer = CharacterLayer;
        // The class added here must bring a BoxCollider2D and an Animator with it. Otherwise the
        // two GetComponent calls below return null and the member access that follows throws.
        // NewUnit's GetComponent<BaseCharacter> also needs the class to derive from BaseCharacter.
        unitObject.AddComponent(type);
        unitObject.GetComponent<BoxCollider2D>().size = new Vector2(2f, 3f);
        unitObject.GetComponent<Animator>().runtimeAnimatorController = UnitStates(hero);

        // SpriteMount holds what shows the unit: the sprite 2 above the body at 3 by 4, the player
        // colour, and the launch spot 3 up. The health bar base sits outside it, 5 above the unit.
        GameObject mount = Node("SpriteMount", unitObject.transform, false);
        GameObject sprite = Node("Sprite", mount.transform, false);
        sprite.transform.localPosition = new Vector3(0f, 2f, 0f);
        sprite.AddComponent<SpriteRenderer>().size = new Vector2(3f, 4f);
        Node("PlayerColor", mount.transform, false).AddComponent<SpriteRenderer>();
        Node("AttackFXLaunchSpot", mount.transform, false).transform.localPosition = new Vector3(0f, 3f, 0f);
        GameObject healthBarBase = Node("CharacterHealthBarBase", unitObject.transform, false);
        healthBarBase.transform.localPosition = new Vector3(0f, 5f, 0f);
        Node("CharacterHealthBar", healthBarBase.transform, false);
        Node("LevelText", healthBarBase.transform, false).AddComponent<SpriteRenderer>();
        // Only heroes get the revive effect, with its own animator, and the blink sprite.
        if (hero)
        {
            GameObject revive = Node("HeroReviveFX", mount.transform, false);
            revive.AddComponent<Animator>().runtimeAnimatorController = HeroReviveStates();
            Node("Sprite", Node("HeroReviveFront", revive.transform, false).transform, false).AddComponent<SpriteRenderer>();
            Node("Sprite", Node("HeroBlink", mount.transform, false).transform, false).AddComponent<SpriteRenderer>();
        }
        return unitObject;
    }

    // The area skills (Felfire, Blizzard, Hurricane, Peace, XiaoNuan, ZiYan) search the units'
    // layer: their inspector field skillCastLayer, in either mode.
    static void SetSkillCastLayer(Component unit, LayerMask mask)
    {
        // GetField with no binding flags finds public fields only, so a class without a public
        // skillCastLayer is skipped silently. SetValue then needs the field's type to accept a
        // LayerMask.
        FieldInfo field = unit.GetType().GetField("skillCastLayer");
        if (field != null)
        {
            field.SetValue(unit, mask);
        }
    }

    // Melee units (attack range 6) strike with an effect placed on the target; the others shoot.
    static readonly Type[] MeleeTypes = { typeof(FlameCharacter), typeof(FrozenCharacter), typeof(FireMinionMonster), typeof(LavaGolemMonster) };

    static Type AttackFXType(Type unit)
    {
        // Array.IndexOf returns -1 for a type that is not in MeleeTypes. Every other unit type and
        // every hero therefore gets MovingAttackFXForAttack.
        return Array.IndexOf(MeleeTypes, unit) >= 0 ? typeof(NotMovingAttackFXForAttack) : typeof(MovingAttackFXForAttack);
    }

    static CharacterAttackFX NewCharacterAttackFX(string name, Type type)
    {
        GameObject fx = new GameObject(name);
        // The animator is added first, with its controller chosen by whether the effect class
        // derives from MovingAttackFX. The cast below needs the class to derive from
        // CharacterAttackFX.
        fx.AddComponent<Animator>().runtimeAnimatorController = EffectStates(typeof(MovingAttackFX).IsAssignableFrom(type));
        return (CharacterAttackFX)fx.AddComponent(type);
    }

    static CrystalTreeAttackFX NewCrystalTreeAttackFX()
    {
        GameObject fx = new GameObject("CrystalTreeAttackFX");
        fx.AddComponent<Animator>().runtimeAnimatorController = CrystalTreeEffectStates();
        // The tree effect's two sprite parts are separate children, each with its own
        // SpriteRenderer.
        Node("Sprite_Part_1", fx.transform, false).AddComponent<SpriteRenderer>();
        Node("Sprite_Part_2", fx.transform, false).AddComponent<SpriteRenderer>();
        return fx.AddComponent<CrystalTreeAttackFX>();
    }

    // The animator controllers of the battle, in one place: the states and triggers the scripts
    // set, the clips' lengths, and the animation events the clips call.

    const float AttackClipLength = 0.6f;
    /// <summary>
    /// The launch event fires at 0.3 s, halfway through the 0.6 s attack clip. An effect's clip
    /// lasts 0.4 s and deals its damage at 0.2 s, its midpoint.
    /// </summary>
    const float AttackEventTime = 0.3f;
    const float EffectClipLength = 0.4f;
    const float EffectDamageTime = 0.2f;

    // The event by which an attack or skill clip launches its effect (InitAttackFX on a unit or
    // a tree, InitSkillFX on a unit), halfway through the clip; the effects' own events
    // (EffectStates, CrystalTreeEffectStates) then deal the damage and put the effect away. A
    // unit's clip plays at Animator.speed = its attack speed buff, as often as its attack
    // interval (the data's 100 / attackSpeed, never under 0.69 s) over that buff, so it ends
    // before the next trigger.
    static AnimationEvent[] LaunchEvents(string method)
    {
        // In numbers: at a buff of 1 the 0.6 s clip ends before the shortest interval of 0.69 s. A
        // buff divides both by the same amount, so at 2 the clip takes 0.3 s against 0.345 s.
        return new[] { Event(AttackEventTime, method) };
    }

    // Units and heroes: the int State (0 idle, 1 move, 2 attack, 3 retreat) picks the pose; an
    // attack or skill trigger plays its clip (with its LaunchEvents), then the pose comes back.
    // Heroes also blink and revive.
    static AnimatorStates UnitStates(bool hero)
    {
        AnimatorStates states = new AnimatorStates();
        // A pose's index in this array is the State value that selects it: Idle 0, Move 1, Attack
        // 2.
        string[] poses = { "Idle", "Move", "Attack" };
        foreach (string pose in poses)
        {
            states.AddState(pose, null, true);
        }
        // The fourth argument names the state each clip goes back to. The attack and skill clips
        // return to the Attack pose and the idle skill clip to Idle; Retreat is given none.
        states.AddState("AttackClip", Clip("Attack", AttackClipLength, LaunchEvents("InitAttackFX")), false, "Attack");
        states.AddState("SkillClip", Clip("Skill", AttackClipLength, LaunchEvents("InitSkillFX")), false, "Attack");
        states.AddState("IdleSkillClip", Clip("IdleSkill", AttackClipLength, LaunchEvents("InitSkillFX")), false, "Idle");
        states.AddState("Retreat", Clip("Retreat", 2f));
        // Retreat is entered when State equals 3, with no source state given, and its clip lasts 2
        // s.
        states.AddTransition(null, "Retreat", "State", AnimatorStates.Mode.Equals, 3f);
        foreach (string pose in poses)
        {
            states.AddTransition(pose, "AttackClip", "ReadyToAttack");
            states.AddTransition(pose, "SkillClip", "ReadyToUseSkill");
            states.AddTransition(pose, "IdleSkillClip", "ReadyToUseSkillWhenIdle");
            // Every pose gets a transition to every pose, itself included, when State equals that
            // pose's index. That makes 3 × 3 = 9 State transitions beside the 9 trigger
            // transitions.
            for (int i = 0; i < poses.Length; i++)
            {
                states.AddTransition(pose, poses[i], "State", AnimatorStates.Mode.Equals, i);
            }
        }
        if (hero)
        {
            states.AddState("Blink", Clip("Blink", 0.8f), false, "Idle");
            // Blink can start from the three poses and from the attack and skill clips. It cannot
            // start from the idle skill clip or from Retreat, and it returns to Idle after 0.8 s.
            foreach (string from in new[] { "Idle", "Move", "Attack", "AttackClip", "SkillClip" })
            {
                states.AddTransition(from, "Blink", "Blink");
            }
            // The Revive trigger takes a hero from Retreat straight to Idle. Plain units get no
            // transition out of Retreat in this controller.
            states.AddTransition("Retreat", "Idle", "Revive");
        }
        return states;
    }

    static AnimatorStates HeroReviveStates()
    {
        AnimatorStates states = new AnimatorStates();
        states.AddState("Idle", null);
        // The ReviveFX trigger plays a 1 s clip that returns to Idle.
        states.AddState("ReviveFX", Clip("ReviveFX", 1f), false, "Idle");
        states.AddTransition(null, "ReviveFX", "ReviveFX");
        return states;
    }

    // A tree's attack clip launches its beam.
    static AnimatorStates CrystalTreeStates()
    {
        AnimatorStates states = new AnimatorStates();
        states.AddState("Idle", null, true);
        // A tree attacks only from Idle, on ReadyToAttack. It uses the units' 0.6 s clip length
        // and launch at 0.3 s.
        states.AddState("Attack", Clip("CrystalTreeAttack", AttackClipLength, LaunchEvents("InitAttackFX")), false, "Idle");
        states.AddTransition("Idle", "Attack", "ReadyToAttack");
        return states;
    }

    // An effect plays while its Attack bool is on: one that stays in place deals its damage by an
    // event and then disables itself; one that flies does both from its own FixedUpdate.
    static AnimatorStates EffectStates(bool moving)
    {
        AnimatorStates states = new AnimatorStates();
        states.AddState("Hidden", null, true);
        if (moving)
        {
            // A flying effect's Play state has no clip. It holds until the Attack bool turns
            // false, which takes it back to Hidden.
            states.AddState("Play", null, true);
            states.AddTransition("Play", "Hidden", "Attack", AnimatorStates.Mode.IfNot);
        }
        else
        {
            // An in-place effect deals its damage at 0.2 s and calls DisableMe at 0.4 s, the
            // clip's end, then returns to Hidden.
            states.AddState("Play", Clip("Effect", EffectClipLength, Event(EffectDamageTime, "DealDamageForAnimationEvent"), Event(EffectClipLength, "DisableMe")), false, "Hidden");
        }
        // In both cases the Attack bool turning true moves Hidden to Play.
        states.AddTransition("Hidden", "Play", "Attack", AnimatorStates.Mode.If);
        return states;
    }

    static AnimatorStates CrystalTreeEffectStates()
    {
        AnimatorStates states = new AnimatorStates();
        states.AddState("Hidden", null, true);
        // The timing matches an in-place unit effect, but the damage event calls DealDamage
        // instead of DealDamageForAnimationEvent.
        states.AddState("Play", Clip("CrystalTreeBeam", EffectClipLength, Event(EffectDamageTime, "DealDamage"), Event(EffectClipLength, "DisableMe")), false, "Hidden");
        states.AddTransition("Hidden", "Play", "Attack", AnimatorStates.Mode.If);
        return states;
    }

    static AnimatorStates PortalStates()
    {
        AnimatorStates states = new AnimatorStates();
        states.AddState("Idle", null, true);
        // The Destroy trigger plays a 2 s clip. It is given no source state and no state to return
        // to.
        states.AddState("Destroy", Clip("PortalDestroy", 2f));
        states.AddTransition(null, "Destroy", "Destroy");
        return states;
    }
}
