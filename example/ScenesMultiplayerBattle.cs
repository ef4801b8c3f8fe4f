// The engine's part for the multiplayer battle: the Multi_Map_* scenes that the lobby's Start Game
// loads, all on the single-player battle's map of six crystal trees in a ring, and the prefabs of
// the match (the game player, portals, units, heroes, attack effects) with the MultiplayerMode
// classes on them. What the network addresses carries a NetworkIdentity: the scene's GameMaster,
// trees and portal spawn points, which the lobby manager spawns with the scene, and every prefab
// that it spawns; ScenesMultiplayerMenu.cs registers these with the lobby manager. The layout,
// the animator controllers and the unit's body are the single-player battle's (ScenesBattle.cs).
// Objects, components, tags, children paths and inspector fields are the ones the scripts look up
// and read; buttons, toggles and event triggers are wired to the handlers they name. Art and
// sound are blank placeholders.
using System;
using System.Collections.Generic;
using MultiplayerMode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Scenes
{
    // The scenes of MapDataManager's maps, in its order.
    public static readonly string[] MultiplayerMapScenes =
    {
        "Multi_Map_0_Arena",
        "Multi_Map_1_Garden",
        "Multi_Map_2_Maple_Forest",
        "Multi_Map_3_Fire_Valley",
        "Multi_Map_4_Volcano",
        "Multi_Map_5_Sakura",
    };

    // Portal types by character index, as in single player.
    static readonly Type[] MultiplayerUnitTypes =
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

    static readonly Type[] MultiplayerHeroTypes =
    {
        typeof(ChiYuDuanHero),
        typeof(XiaoNuanHero),
        typeof(ShiTianJiFengHero),
        typeof(FeiHongZhiYiHero),
        typeof(ZiYanHero),
    };

    static void RegisterMultiplayerBattleScenes()
    {
        foreach (string scene in MultiplayerMapScenes)
        {
            Host.RegisterScene(scene, BuildMultiplayerBattle);
        }
    }

    // The GameMaster takes the challenge map's inspector values.
    static void BuildMultiplayerBattle()
    {
        // The prefabs come first because the trees need the crystal tree attack effect prefab.
        // They are cached, so every later map scene reuses the same set instead of building
        // another.
        MultiplayerBattlePrefabs prefabs = GetMultiplayerBattlePrefabs();
        BattleCameraAndMusic();
        BuildMultiplayerInGameUICanvas();
        // The blink canvas is built before the map, but its crystalTreesArray can only be filled
        // once the trees exist. Both arrays hold TreePositions.Length entries in the same order,
        // so blink button i stands for trees[i].
        HeroBlinkControlDisplay blink = BuildMultiplayerHeroBlinkControlCanvas();
        CrystalTree[] trees = BuildMultiplayerMap(prefabs.crystalTreeAttackFX);
        blink.crystalTreesArray = trees;

        GameObject master = Node("GameMaster", null, false);
        master.tag = "GameMaster";
        GameMaster gm = master.AddComponent<GameMaster>();
        // Each GameMaster field takes a constant shared with the single-player battle, so changing
        // one of those constants changes both modes.
        gm.specifiedPortalButtonCount = SpecifiedPortalButtonCount;
        gm.maxGameTimeInSecond = ChallengeGameTimeInSecond;
        gm.maxCharacterSelectionTimeInSecond = CharacterSelectionTimeInSecond;
        gm.minGameTime = MinChallengeGameTimeInSecond;
        gm.startMagicalCrystal = ChallengeStartMagicalCrystal;
        gm.crystalTreeProductRate = CrystalTreeProductRate;
        gm.portalConsumeRate = PortalConsumeRate;
        gm.maxNumberOfMagicalGirls = MaxNumberOfMagicalGirls;
        // The icon array is sized from MultiplayerHeroTypes, so icon i lines up with hero type i.
        // That makes five blank sprites, HeroIcon0 to HeroIcon4.
        gm.heroIconSprites = new Sprite[MultiplayerHeroTypes.Length];
        for (int i = 0; i < MultiplayerHeroTypes.Length; i++)
        {
            gm.heroIconSprites[i] = Blank<Sprite>("HeroIcon" + i);
        }
        // The List constructor copies the array's elements, so adding to or removing from
        // startCrystalTrees does not change the array held by the blink display.
        gm.startCrystalTrees = new List<CrystalTree>(trees);
    }

    // The map: the single-player ring of trees, linked the same way.

    static CrystalTree[] BuildMultiplayerMap(CrystalTreeAttackFX attackFX)
    {
        GameObject map = Node("Map", null, false);
        // There is one tree per TreePositions entry, and its index also picks its neighbour list
        // in TreeNeighbours.
        CrystalTree[] trees = new CrystalTree[TreePositions.Length];
        for (int i = 0; i < trees.Length; i++)
        {
            // Every tree is built before any tree is linked, because the linking loop below reads
            // trees[n] for any neighbour n, including ones later in the array.
            trees[i] = BuildMultiplayerCrystalTree(i, map.transform, attackFX);
        }
        for (int i = 0; i < trees.Length; i++)
        {
            // There are eight slots, one per direction index. Direction turns the offset from tree
            // i to neighbour n into a slot. Slots with no neighbour stay null, and if two
            // neighbours give the same slot, the later one in TreeNeighbours[i] overwrites the
            // first.
            trees[i].targetCrystalTrees = new CrystalTree[8];
            foreach (int n in TreeNeighbours[i])
            {
                trees[i].targetCrystalTrees[Direction(TreePositions[n] - TreePositions[i])] = trees[n];
            }
        }
        for (int i = 0; i < trees.Length; i++)
        {
            // Each tree gets its own panel, made as a child of the tree object, once all trees are
            // linked.
            BuildMultiplayerCrystalTreePanel(trees[i]);
        }
        return trees;
    }

    // The tree and its spawn points are network objects (their NetworkIdentity comes with the
    // NetworkBehaviour): the players' Commands name them by netId.
    static CrystalTree BuildMultiplayerCrystalTree(int index, Transform map, CrystalTreeAttackFX attackFX)
    {
        // The group sits at the tree's map position. The tree and spawn points are its children,
        // so the spawn point offsets are relative to that position.
        GameObject group = Node("CrystalTreeGroup" + index, map, false);
        group.transform.position = TreePositions[index];

        GameObject treeObject = Node("CrystalTree" + index, group.transform, false);
        treeObject.tag = "CrystalTree";
        // The box is 6 wide and 10 high in the tree's local units.
        treeObject.AddComponent<BoxCollider2D>().size = new Vector2(6f, 10f);
        treeObject.AddComponent<Animator>().runtimeAnimatorController = CrystalTreeStates();
        CrystalTree tree = treeObject.AddComponent<CrystalTree>();
        tree.myAttackFX = attackFX;
        // Each sound has its own child object and AudioSource, so the change-owner sound and the
        // attack sound can play at the same time.
        tree.onCrystalTreeChangeOwnerAudioSource = Node("ChangeOwnerSound", treeObject.transform, false).AddComponent<AudioSource>();
        tree.crystalTreeAttackAudioSource = Node("AttackSound", treeObject.transform, false).AddComponent<AudioSource>();
        tree.attackAudioDelay = 0.2f;
        OnTap(treeObject, tree.OnPlayerTap);
        Node("CrystalTreeHealthBar", treeObject.transform, false);
        // The attack effect's launch spot sits 8 units above the tree's origin.
        Node("AttackFXLaunchSpot", treeObject.transform, false).transform.localPosition = new Vector3(0f, 8f, 0f);

        // The two sprites are fetched once before the loop and handed to every spawn point of this
        // tree.
        Sprite active = Blank<Sprite>("PortalSpawnPointActive");
        Sprite inactive = Blank<Sprite>("PortalSpawnPointInactive");
        // There is one spawn point per SpawnPointOffsets entry. It is a child of the group, a
        // sibling of the tree rather than its child.
        for (int i = 0; i < SpawnPointOffsets.Length; i++)
        {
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

    static void BuildMultiplayerCrystalTreePanel(CrystalTree tree)
    {
        GameObject panelObject = Node("CrystalTreePanel", tree.transform);
        CrystalTreePanelDisplay display = panelObject.AddComponent<CrystalTreePanelDisplay>();
        // Panel creates the object and writes its Animator and CanvasGroup straight into the
        // display's fields through the out parameters.
        display.myButtonPanel = Panel("ButtonPanel", panelObject.transform, out display.myButtonPanelAnimator, out display.myButtonPanelCanvasGroup);
        // The button panel starts hidden.
        Hide(display.myButtonPanelCanvasGroup);
        Transform buttons = display.myButtonPanel.transform;
        display.directionButtons = new Button[8];
        for (int i = 0; i < 8; i++)
        {
            // The loop variable is copied because a for loop's variable is shared by all
            // iterations. Without the copy, every lambda would see its final value and all eight
            // buttons would pass 8.
            int direction = i;
            display.directionButtons[i] = NewButton("DirectionButton" + i, buttons, () => display.ATargetCrystalTreeButtonIsClicked(direction));
        }
        // The stay button passes 8, the index just past the eight direction slots 0 to 7.
        NewButton("StayButton", buttons, () => display.ATargetCrystalTreeButtonIsClicked(8));
        NewButton("CloseButton", buttons, display.CloseButtonIsClicked);

        // The upgrade and sell controls sit inside the button panel.
        display.myPortalUpgradeButtonPanel = Node("PortalUpgradeButtonPanel", buttons);
        Transform upgrade = display.myPortalUpgradeButtonPanel.transform;
        display.myUpgradeButton = NewButton("UpgradeButton", upgrade, display.UpgradeButtonIsClicked);
        // The button's GameObject is stored alongside the Button itself, and the sell buttons
        // below keep only their GameObject.
        display.myUpgradeButtonGameObject = display.myUpgradeButton.gameObject;
        display.myUpgradeButtonText = Label("Text", display.myUpgradeButton.transform);
        display.mySellButtonGameObject = NewButton("SellButton", upgrade, display.SellButtonIsClicked).gameObject;
        display.mySellButtonText = Label("Text", display.mySellButtonGameObject.transform);
        display.mySellConfirmButtonGameObject = NewButton("SellConfirmButton", upgrade, display.SellConfirmButtonIsClicked).gameObject;
        display.mySellConfirmButtonText = Label("Text", display.mySellConfirmButtonGameObject.transform);

        // There are nine markers, one for each index the buttons pass, 0 to 8.
        display.myDisplayDirectionGameObjects = new GameObject[9];
        for (int i = 0; i < 9; i++)
        {
            display.myDisplayDirectionGameObjects[i] = Node("DirectionMarker" + i, panelObject.transform);
        }
    }

    // The in-game UI: as in single player, without the help panel; the options don't pause.

    static void BuildMultiplayerInGameUICanvas()
    {
        GameObject canvas = Node("InGameUICanvas", null);
        canvas.tag = "InGameUICanvas";

        // Each of the five display components goes on the canvas object itself, and each gets its
        // own panel child. The panel variable is reused for each section in turn.
        HeadUpDisplay hud = canvas.AddComponent<HeadUpDisplay>();
        Transform panel = Panel("HUDPanel", canvas.transform, out hud.myAnimator, out hud.myCanvasGroup).transform;
        hud.magicalCrystalText = Label("MagicalCrystalText", panel);
        // The Animators for the crystal text and the two tree counts go on the label objects
        // themselves.
        hud.magicalCrystalTextAnimator = hud.magicalCrystalText.gameObject.AddComponent<Animator>();
        hud.countDownTimerText = Label("CountDownTimerText", panel);
        hud.player1CrystalTreeCountText = Label("Player1CrystalTreeCountText", panel);
        hud.player1CrystalTreeCountTextAnimator = hud.player1CrystalTreeCountText.gameObject.AddComponent<Animator>();
        hud.player2CrystalTreeCountText = Label("Player2CrystalTreeCountText", panel);
        hud.player2CrystalTreeCountTextAnimator = hud.player2CrystalTreeCountText.gameObject.AddComponent<Animator>();
        hud.heroToggle = NewToggle("HeroToggle", panel, hud.HeroToggleIsClicked, null);
        hud.heroIconImage = Node("HeroIcon", hud.heroToggle.transform).AddComponent<Image>();
        hud.coolDownTimeText = Label("CoolDownTimeText", hud.heroToggle.transform);
        hud.levelText = Label("LevelText", hud.heroToggle.transform);
        hud.healthBarImage = Node("HealthBar", hud.heroToggle.transform).AddComponent<Image>();
        hud.xpBarImage = Node("XpBar", hud.heroToggle.transform).AddComponent<Image>();
        NewButton("OptionButton", panel, hud.OptionButtonIsClicked);
        hud.magicalCrystalCollectAudioSource = Node("MagicalCrystalCollectSound", canvas.transform, false).AddComponent<AudioSource>();
        hud.heroLevelUpAudioSource = Node("HeroLevelUpSound", canvas.transform, false).AddComponent<AudioSource>();

        CharacterSelectionPanelDisplay selection = canvas.AddComponent<CharacterSelectionPanelDisplay>();
        panel = Panel("CharacterSelectionPanel", canvas.transform, out selection.myAnimator, out selection.myCanvasGroup).transform;
        selection.TimerText = Label("TimerText", panel);
        selection.player1HeroIconImage = Node("Player1HeroIcon", panel).AddComponent<Image>();
        selection.player2HeroIconImage = Node("Player2HeroIcon", panel).AddComponent<Image>();
        selection.windowOuterGlowImage = Node("WindowOuterGlow", panel).AddComponent<Image>();
        selection.windowTitleText = Label("WindowTitleText", panel);
        // The handlers are in MultiplayerUnitTypes' order, from Flame to LavaGolem, so selection
        // toggle i stands for portal type i; both lists have eleven entries.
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
        // The toggle array is sized from the handler list. The portal panel below is sized from
        // MultiplayerUnitTypes, so the two lists must keep the same length and order.
        selection.portalToggles = new Toggle[handlers.Length];
        for (int i = 0; i < handlers.Length; i++)
        {
            selection.portalToggles[i] = NewToggle("PortalToggle" + i, panel, handlers[i], null);
        }
        selection.confirmButton = NewButton("ConfirmButton", panel, selection.ConfirmButtonIsClicked);
        selection.waitingForOthersTextGameObject = Label("WaitingForOthersText", panel).gameObject;

        PortalPanelDisplay portals = canvas.AddComponent<PortalPanelDisplay>();
        panel = Panel("PortalPanel", canvas.transform, out portals.myAnimator, out portals.myCanvasGroup).transform;
        portals._portalButtons = new Button[MultiplayerUnitTypes.Length];
        portals._portalCostTexts = new Text[MultiplayerUnitTypes.Length];
        for (int i = 0; i < MultiplayerUnitTypes.Length; i++)
        {
            // portalIndex is copied for the same reason as the direction buttons: each lambda
            // keeps its own index, from 0 to 10.
            int portalIndex = i;
            portals._portalButtons[i] = NewButton("PortalButton" + i, panel, () => portals.APortalButtonIsClicked(portalIndex));
            // Each cost label is a child of its own button, named CostText.
            portals._portalCostTexts[i] = Label("CostText", portals._portalButtons[i].transform);
        }
        NewButton("CloseButton", panel, portals.CloseButtonIsClicked);

        OptionPanelDisplay options = canvas.AddComponent<OptionPanelDisplay>();
        panel = Panel("OptionPanel", canvas.transform, out options.myAnimator, out options.myCanvasGroup).transform;
        options.musicToggle = NewToggle("MusicToggle", panel, options.MusicToggleIsClicked, null);
        options.soundEffectsToggle = NewToggle("SoundEffectsToggle", panel, options.SoundEffectsToggleIsClicked, null);
        options.surrenderButton = NewButton("SurrenderButton", panel, options.SurrenderButtonIsClicked);
        // Resume only closes the option panel, calling the same handler the option display
        // exposes.
        NewButton("ResumeButton", panel, options.CloseOptionPanel);

        GameOverPanelDisplay gameOver = canvas.AddComponent<GameOverPanelDisplay>();
        panel = Panel("GameOverPanel", canvas.transform, out gameOver.myAnimator, out gameOver.myCanvasGroup).transform;
        gameOver.gameResultText = Label("GameResultText", panel);
        gameOver.player1CrystalTreeCountText = Label("Player1CrystalTreeCountText", panel);
        gameOver.player2CrystalTreeCountText = Label("Player2CrystalTreeCountText", panel);
        // There is one clip for a win and one for a loss.
        gameOver.battleEndingWinClip = Blank<AudioClip>("BattleEndingWin");
        gameOver.battleEndingLoseClip = Blank<AudioClip>("BattleEndingLose");
    }

    // One blink button a tree, in the trees' order; a press is a pointer down and up.
    static HeroBlinkControlDisplay BuildMultiplayerHeroBlinkControlCanvas()
    {
        GameObject canvas = Node("HeroBlinkControlCanvas", null);
        canvas.tag = "HeroBlinkControlCanvas";
        HeroBlinkControlDisplay blink = canvas.AddComponent<HeroBlinkControlDisplay>();
        blink.HeroBlinkControlPanelGameObject = Node("HeroBlinkControlPanel", canvas.transform);
        blink.crystalTreeButtonGameObjectsArray = new GameObject[TreePositions.Length];
        for (int i = 0; i < TreePositions.Length; i++)
        {
            // The pointer-down entry calls a single handler with no tree index. Only pointer-up
            // passes the button's tree index, so the press is resolved on release.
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

    class MultiplayerBattlePrefabs
    {
        /// <summary>
        /// The player controller prefab also serves as the cache check: without it, the whole set
        /// counts as missing.
        /// </summary>
        public PlayerController playerController;
        public CrystalTreeAttackFX crystalTreeAttackFX;
        // What the server spawns: portals, units and heroes.
        public List<GameObject> spawned = new List<GameObject>();
    }

    /// <summary>
    /// This is held in a static field, so it outlives the scenes that use it.
    /// </summary>
    static MultiplayerBattlePrefabs _multiplayerBattlePrefabs;

    static MultiplayerBattlePrefabs GetMultiplayerBattlePrefabs()
    {
        // Under Unity's overloaded equality, a destroyed prefab compares equal to null. If the
        // player prefab is gone, the whole set is rebuilt rather than partly reused.
        if (_multiplayerBattlePrefabs != null && _multiplayerBattlePrefabs.playerController != null)
        {
            return _multiplayerBattlePrefabs;
        }
        MultiplayerBattlePrefabs prefabs = new MultiplayerBattlePrefabs();
        // Every MakePrefab call, including the effect prefabs made inside NewMultiplayerUnit, runs
        // inside the scope that Host.Building opens. The using block disposes it even if a build
        // throws.
        using (Host.Building())
        {
            prefabs.crystalTreeAttackFX = Host.MakePrefab(NewMultiplayerCrystalTreeAttackFX());
            GameObject[] portals = new GameObject[MultiplayerUnitTypes.Length];
            for (int i = 0; i < MultiplayerUnitTypes.Length; i++)
            {
                // The unit prefab is made before its portal because the portal stores the unit as
                // the character it spawns.
                GameObject unit = Host.MakePrefab(NewMultiplayerUnit("Unit" + i, MultiplayerUnitTypes[i], false));
                portals[i] = Host.MakePrefab(NewMultiplayerPortal(i, unit));
                prefabs.spawned.Add(portals[i]);
                prefabs.spawned.Add(unit);
            }
            GameObject[] heroes = new GameObject[MultiplayerHeroTypes.Length];
            for (int i = 0; i < MultiplayerHeroTypes.Length; i++)
            {
                heroes[i] = Host.MakePrefab(NewMultiplayerUnit("Hero" + i, MultiplayerHeroTypes[i], true));
                prefabs.spawned.Add(heroes[i]);
            }
            // The game player gets the same arrays the server spawns from: portals indexed by
            // character index and heroes by hero index.
            PlayerController controller = NetworkPlayer("GamePlayer").AddComponent<PlayerController>();
            controller.portals = portals;
            controller.heroes = heroes;
            // There is one selection flag per unit type, eleven in all, and all start false.
            controller.portalSelectionToggleArray = new bool[MultiplayerUnitTypes.Length];
            prefabs.playerController = Host.MakePrefab(controller);
        }
        // The cache is set only after every prefab is built. If a build throws, the previous value
        // stays in place.
        _multiplayerBattlePrefabs = prefabs;
        return prefabs;
    }

    static GameObject NewMultiplayerPortal(int characterIndex, GameObject unit)
    {
        // A bare GameObject is used here, not Node, so the portal has no parent and becomes a
        // prefab on its own.
        GameObject portalObject = new GameObject("Portal" + characterIndex);
        portalObject.AddComponent<Animator>().runtimeAnimatorController = PortalStates();
        BasePortal portal = portalObject.AddComponent<BasePortal>();
        // characterIndex is the same index used into MultiplayerUnitTypes and the portals array,
        // so portal 3 spawns the unit of type 3.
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
        // Only the CanvasGroup is used, to hide the upgrade buttons until the portal is tapped.
        Transform buttons = Panel("Portal Upgrade Button Panel", panelObject.transform, out animator, out group).transform;
        Hide(group);
        // Each of these three buttons holds an Image child, which in turn holds a Text label. The
        // close button has neither.
        Label("Text", Node("Image", NewButton("Upgrade Button", buttons, display.UpgradeButtonIsClicked).transform).transform);
        Label("Text", Node("Image", NewButton("Sell Button", buttons, display.SellButtonIsClicked).transform).transform);
        Label("Text", Node("Image", NewButton("Sell Confirm Button", buttons, display.SellConfirmButtonIsClicked).transform).transform);
        NewButton("Close Button", buttons, display.CloseButtonIsClicked);
        return portalObject;
    }

    // The single-player unit's body with the multiplayer class on it.
    static GameObject NewMultiplayerUnit(string name, Type type, bool hero)
    {
        // NewUnitBody is expected to attach the given type as a BaseCharacter, which the next line
        // reads back.
        GameObject unitObject = NewUnitBody(name, type, hero);
        BaseCharacter unit = unitObject.GetComponent<BaseCharacter>();
        // There are eleven level sprites, Level0 to Level10.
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
        // Every unit and hero gets its own attack and skill effect prefabs, named after it; for
        // example, Unit3 gets Unit3AttackFX and Unit3SkillFX.
        unit.myAttackFX = Host.MakePrefab(NewMultiplayerAttackFX(name + "AttackFX", typeof(MovingAttackFXForAttack)));
        unit.mySkillFX = Host.MakePrefab(NewMultiplayerAttackFX(name + "SkillFX", typeof(NotMovingAttackFXForSkill)));
        // The shift makes a mask with only the character layer's bit set, so layer 8 would give
        // 256.
        SetSkillCastLayer(unit, 1 << CharacterLayer);
        return unitObject;
    }

    static CharacterAttackFX NewMultiplayerAttackFX(string name, Type type)
    {
        GameObject fx = new GameObject(name);
        // IsAssignableFrom is true when the type is MovingAttackFX or derives from it, so only
        // moving effects get the moving variant of the effect states.
        fx.AddComponent<Animator>().runtimeAnimatorController = EffectStates(typeof(MovingAttackFX).IsAssignableFrom(type));
        // AddComponent(Type) returns a plain Component. The cast throws if the given type is not a
        // CharacterAttackFX.
        return (CharacterAttackFX)fx.AddComponent(type);
    }

    static CrystalTreeAttackFX NewMultiplayerCrystalTreeAttackFX()
    {
        GameObject fx = new GameObject("CrystalTreeAttackFX");
        fx.AddComponent<Animator>().runtimeAnimatorController = CrystalTreeEffectStates();
        // The crystal tree effect has two sprite parts, each on its own child object.
        Node("Sprite_Part_1", fx.transform, false).AddComponent<SpriteRenderer>();
        Node("Sprite_Part_2", fx.transform, false).AddComponent<SpriteRenderer>();
        return fx.AddComponent<CrystalTreeAttackFX>();
    }
}
