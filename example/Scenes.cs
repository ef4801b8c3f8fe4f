// The engine's part: builds each scene and prefab that the game loads, by name, as Unity would
// load them from assets. Objects, components, tags, children paths and inspector fields are the
// ones the scripts look up; buttons and toggles are wired to the handlers the scripts name. Art
// and sound are blank placeholders.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Program passes this name to Host.LoadFirstScene through StartGame. Register keys BuildLogo
    /// under the same constant, so the first scene loaded and its builder cannot disagree.
    /// </summary>
    public const string FirstScene = "Logo";

    public static readonly Color LogoBackgroundColor = new Color(0.2f, 0.4f, 0.6f);

    /// <summary>
    /// Maps each scene name to the method that builds it. Program calls this before
    /// Host.LoadFirstScene, so every name is known before the first scene starts. "Menu_Main" must
    /// match the name that Program.MainMenuIsShown compares with the active scene.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene(FirstScene, BuildLogo);
        Host.RegisterScene("Menu_Main", BuildMainMenu);
        Host.RegisterScene("Menu_Single_Player", BuildSinglePlayerMenu);
        RegisterMangaPages();
        RegisterMultiplayerMenu();
        // RegisterBattleScenes, in ScenesBattle.cs, adds the six story stage and six challenge map
        // names.
        RegisterBattleScenes();
        RegisterMultiplayerBattleScenes();
    }

    // The first scene: the logo and every persistent manager.
    static void BuildLogo()
    {
        // The camera is a scene object rather than UI, so it gets a plain Transform (rect false).
        // The MainCamera tag is what Unity's main-camera lookup by tag matches.
        Camera camera = Node("Main Camera", null, false).AddComponent<Camera>();
        camera.tag = "MainCamera";

        GameObject logoCanvas = Node("LogoCanvas", null);
        LogoCanvasDisplay logo = logoCanvas.AddComponent<LogoCanvasDisplay>();
        logo.backgroundImage = FullScreenImage("Background", logoCanvas.transform, LogoBackgroundColor);
        Animator logoAnimator = logoCanvas.AddComponent<Animator>();
        AnimatorStates logoStates = new AnimatorStates();
        logoStates.AddState("Idle", null);
        // Animation events call methods on components of the animator's own object. That is why
        // the animator sits beside LogoCanvasDisplay: the event at 2 s reaches
        // FadeInSceneLoadingScreen there, and the clip runs 0.5 s past it.
        logoStates.AddState("Play", Clip("Logo", 2.5f, Event(2f, "FadeInSceneLoadingScreen")));
        // Play is entered only through the Start trigger; the transition is given no source state.
        logoStates.AddTransition(null, "Play", "Start");
        logoAnimator.runtimeAnimatorController = logoStates;

        // Every manager shares one non-UI object. LanguageManager and GameAudioManager get blank
        // fonts, mixer and snapshots, so those inspector fields are not null.
        GameObject managers = Node("GameManagers", null, false);
        managers.AddComponent<GameDataManager>();
        LanguageManager language = managers.AddComponent<LanguageManager>();
        language.englishFont = Blank<Font>("EnglishFont");
        language.chineseFont = Blank<Font>("ChineseFont");
        GameAudioManager audio = managers.AddComponent<GameAudioManager>();
        audio.masterMixer = Blank<AudioMixer>("MasterMixer");
        audio.musicMixerNormal = Blank<AudioMixerSnapshot>("Normal");
        audio.musicMixerMute = Blank<AudioMixerSnapshot>("Mute");
        managers.AddComponent<OtherSettingsManager>();
        managers.AddComponent<UnitsDataManager>();
        managers.AddComponent<SinglePlayerDataManager>();
        managers.AddComponent<ChallengeModeManager>();
        managers.AddComponent<ShopDataManager>();
        managers.AddComponent<DailyAwardManager>();
        managers.AddComponent<HeroUpgradeDataManager>();
        managers.AddComponent<StoryModeManager>();
        managers.AddComponent<AssetVariantsManager>();

        // The button and toggle sounds have separate AudioSources on separate children, so the two
        // can play at once without cutting each other off.
        GameObject sfx = Node("UISFXManager", null, false);
        UISFXManager uiSfx = sfx.AddComponent<UISFXManager>();
        uiSfx.buttonAudioSource = Node("ButtonSound", sfx.transform, false).AddComponent<AudioSource>();
        uiSfx.toggleAudioSource = Node("ToggleSound", sfx.transform, false).AddComponent<AudioSource>();

        // The modal panel and the loading canvas are built only in this first scene, after the
        // managers, as two more root canvases.
        BuildModalPanel();
        BuildSceneLoadingCanvas();
    }

    static void BuildModalPanel()
    {
        GameObject canvas = Node("ModalPanelCanvas", null);
        ModalPanelDisplay modal = canvas.AddComponent<ModalPanelDisplay>();
        // Panel writes its animator and CanvasGroup straight into the display's fields through the
        // out parameters. The modal panel therefore gets the same FadeIn/FadeOut controller as
        // every other panel. Field names such as modelDialoguePanelRect stand as the display
        // declares them.
        GameObject panel = Panel("ModalPanel", canvas.transform, out modal.modalPanelAnimator, out modal.modalPanelCanvasGroup);
        modal.modelDialoguePanelRect = (RectTransform)Node("Dialogue", panel.transform).transform;
        modal.questionBackgroundRect = (RectTransform)Node("QuestionBackground", modal.modelDialoguePanelRect).transform;
        // Each label's rect is cached right after it is made. The casts hold because Label builds
        // through Node with a RectTransform.
        modal.panelSizeFitterText = Label("PanelSizeFitterText", modal.questionBackgroundRect);
        modal.panelSizeFitterTextRect = (RectTransform)modal.panelSizeFitterText.transform;
        modal.questionText = Label("QuestionText", modal.questionBackgroundRect);
        modal.questionTextRect = (RectTransform)modal.questionText.transform;
        modal.imageRect = (RectTransform)Node("Image", modal.questionBackgroundRect).transform;
        modal.imageRect.gameObject.AddComponent<Image>();
        // NewButton adds no listener for a null handler, so both modal buttons start with no click
        // listener.
        modal.confirmButton = NewButton("ConfirmButton", modal.modelDialoguePanelRect, null);
        modal.cancelButton = NewButton("CancelButton", modal.modelDialoguePanelRect, null);
    }

    static void BuildSceneLoadingCanvas()
    {
        GameObject canvas = Node("SceneLoadingCanvas", null);
        SceneLoadingCanvasDisplay loading = canvas.AddComponent<SceneLoadingCanvasDisplay>();
        loading.fadeInAudioClip = Blank<AudioClip>("FadeIn");
        loading.fadeOutAudioClip = Blank<AudioClip>("FadeOut");
        // The AudioSource sits on the canvas itself, beside the display that holds the blank
        // fade-in and fade-out clips.
        canvas.AddComponent<AudioSource>();
        GameObject screen = Node("LoadingScreen", canvas.transform);
        FullScreenImage("Background", screen.transform, Color.black);
        // Alpha 0 starts the screen hidden. The FadeIn curve also starts from 0, so the screen
        // shows no jump when the fade begins.
        CanvasGroup group = screen.AddComponent<CanvasGroup>();
        group.alpha = 0f;
        Animator animator = screen.AddComponent<Animator>();
        AnimatorStates states = new AnimatorStates();
        states.AddState("Hidden", null);
        // fadeInDuration is read right after AddComponent, so the clip takes the field's initial
        // value, and a later change to that field does not lengthen the clip. The fade-out is a
        // fixed 0.5 s.
        states.AddState("FadeIn", FadeClip("LoadingFadeIn", 0f, 1f, loading.fadeInDuration));
        states.AddState("FadeOut", FadeClip("LoadingFadeOut", 1f, 0f, 0.5f));
        // One bool drives both ways. Visible true enters FadeIn (no source state given); Visible
        // false then takes FadeIn to FadeOut. This controller has no transition out of FadeOut.
        states.AddTransition(null, "FadeIn", "Visible", AnimatorStates.Mode.If);
        states.AddTransition("FadeIn", "FadeOut", "Visible", AnimatorStates.Mode.IfNot);
        animator.runtimeAnimatorController = states;
        loading.logoChineseGameObject1 = Node("LogoChinese1", screen.transform);
        loading.logoChineseGameObject2 = Node("LogoChinese2", screen.transform);
        loading.logoEnglishGameObject1 = Node("LogoEnglish1", screen.transform);
        loading.logoEnglishGameObject2 = Node("LogoEnglish2", screen.transform);
    }

    static void BuildMainMenu()
    {
        Common();
        // Every menu object is a descendant of MainMenuCanvas. Program clicks
        // "MainMenuCanvas/CreatePlayerProfilePanel/ConfirmButton" by that path, so renaming the
        // canvas, panel or button breaks that lookup.
        GameObject canvas = Node("MainMenuCanvas", null);
        MainMenuCanvasDisplay menu = canvas.AddComponent<MainMenuCanvasDisplay>();
        menu.logoChineseGameObject = Node("LogoChinese", canvas.transform);
        menu.logoEnglishGameObject = Node("LogoEnglish", canvas.transform);

        // MainMenuIsShown reads the alpha of startPanelCanvasGroup and
        // createPlayerProfilePanelCanvasGroup. With the linear FadeIn curve, that alpha reaches 1
        // only at the very end of the clip.
        GameObject start = Panel("StartPanel", canvas.transform, out menu.startPanelAnimator, out menu.startPanelCanvasGroup);
        NewButton("SinglePlayerButton", start.transform, menu.SinglePlayerModeButtonIsClicked);
        NewButton("MultiplayerButton", start.transform, menu.MultiplayerModeButtonIsClicked);
        NewButton("ChangePlayerProfileButton", start.transform, menu.ChangePlayerProfileButtonIsClicked);
        NewButton("ConfigurationButton", start.transform, menu.AdjustConfigurationButtonIsClicked);
        NewButton("CreditsButton", start.transform, menu.CheckCreditsButtonIsClicked);

        GameObject profiles = Panel("PlayerProfilesPanel", canvas.transform, out menu.playerProfilesPanelAnimator, out menu.playerProfilesPanelCanvasGroup);
        // The array size and the loop bound must both be 3. Each slot's playerProfileIndex equals
        // its array index (0, 1, 2), and each slot holds a back reference to the menu display.
        menu.playerProfilePanelDisplayArray = new PlayerProfilePanelDisplay[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject slot = Node("PlayerProfile" + i, profiles.transform);
            PlayerProfilePanelDisplay display = slot.AddComponent<PlayerProfilePanelDisplay>();
            display.playerProfileIndex = i;
            display.mainMenuCanvasDisplayScript = menu;
            display.existingPlayerProfilePanelGameObject = Node("ExistingPlayerProfile", slot.transform);
            Transform existing = display.existingPlayerProfilePanelGameObject.transform;
            display.playerInfoBackgroundImage = existing.gameObject.AddComponent<Image>();
            // Each pass makes a fresh pair of blank label sprites, so no two slots share the same
            // sprite objects.
            display.activeLabelSprite = Blank<Sprite>("ActiveLabel");
            display.inactiveLabelSprite = Blank<Sprite>("InactiveLabel");
            display.playerNameText = Label("PlayerName", existing);
            display.singlePlayerProgressText = Label("SinglePlayerProgress", existing);
            display.multiplayerWinsText = Label("MultiplayerWins", existing);
            display.multiplayerWinRateText = Label("MultiplayerWinRate", existing);
            display.currentProfileLabelGameObject = Node("CurrentProfileLabel", existing);
            display.switchButtonGameObject = NewButton("SwitchButton", existing, display.SwitchButtonIsClicked).gameObject;
            display.deleteButtonGameObject = NewButton("DeleteButton", existing, display.DeleteButtonIsClicked).gameObject;
            display.createPlayerProfileButtonGameObject = NewButton("CreatePlayerProfileButton", slot.transform, display.CreatePlayerProfileButtonIsClicked).gameObject;
            menu.playerProfilePanelDisplayArray[i] = display;
        }
        NewButton("ReturnButton", profiles.transform, menu.ReturnToSPButtonOnPPPIsClicked);

        GameObject create = Panel("CreatePlayerProfilePanel", canvas.transform, out menu.createPlayerProfilePanelAnimator, out menu.createPlayerProfilePanelCanvasGroup);
        menu.createPlayerNameInputField = Node("PlayerNameInputField", create.transform).AddComponent<InputField>();
        // The create panel starts with the normal toggle on. DifficultyToggles sets isOn before
        // adding the listener, so building the panel does not call SetGameDifficulty; the returned
        // array is discarded.
        DifficultyToggles("DifficultyToggles", create.transform, menu.SetGameDifficulty, (int)GameDifficulty.normal);
        NewButton("ConfirmButton", create.transform, menu.ConfirmButtonOnCPPPIsClicked);

        GameObject configuration = Panel("ConfigurationPanel", canvas.transform, out menu.configurationPanelAnimator, out menu.configurationPanelCanvasGroup);
        menu.musicToggle = NewToggle("MusicToggle", configuration.transform, menu.MusicToggleIsClicked, null);
        menu.soundEffectsToggle = NewToggle("SoundEffectsToggle", configuration.transform, menu.SoundEffectsToggleIsClicked, null);
        menu.performanceToggle = NewToggle("PerformanceToggle", configuration.transform, menu.PerformanceToggleIsClicked, null);
        // With -1 no index matches, so every configuration difficulty toggle starts off. This
        // array, unlike the create panel's, is kept on the menu as gameDifficultyToggles.
        menu.gameDifficultyToggles = DifficultyToggles("DifficultyToggles", configuration.transform, menu.ChangeGameDifficulty, -1);
        NewButton("ConfirmButton", configuration.transform, menu.ConfirmButtonOnCPIsClicked);

        GameObject credits = Panel("CreditsPanel", canvas.transform, out menu.creditsPanelAnimator, out menu.creditsPanelCanvasGroup);
        NewButton("ReturnButton", credits.transform, menu.ReturnToSPButtonOnCrPIsClicked);
    }

    // What every menu and map scene has: the camera and the background music.
    static void Common()
    {
        Camera camera = Node("Main Camera", null, false).AddComponent<Camera>();
        camera.tag = "MainCamera";
        // The BackgroundMusic tag lets the music object be found by tag. The menu music keeps
        // AudioSource's default loop setting, whereas the battle music sets loop true.
        GameObject music = Node("BackgroundMusic", null, false);
        music.tag = "BackgroundMusic";
        music.AddComponent<AudioSource>().clip = Blank<AudioClip>("BackgroundMusic");
    }

    // Toggles in a group, each wired with its index as Unity's inspector passes a fixed argument.
    static Toggle[] DifficultyToggles(string name, Transform parent, Action<int> handler, int initiallyOn)
    {
        GameObject groupObject = Node(name, parent);
        ToggleGroup group = groupObject.AddComponent<ToggleGroup>();
        // Enum.GetNames lists names in the order of their values, and the loop compares position i
        // with initiallyOn. So (int)GameDifficulty.normal selects the right toggle only while the
        // values run 0, 1, 2 … with no gaps. Each toggle is named after its enum member.
        string[] names = Enum.GetNames(typeof(GameDifficulty));
        Toggle[] toggles = new Toggle[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // The lambda below captures this per-pass copy. Capturing the loop variable i instead
            // would make every toggle call handler with names.Length, the value i holds once the
            // loop ends.
            int index = i;
            toggles[i] = NewToggle(names[i], groupObject.transform, null, group);
            if (i == initiallyOn)
            {
                // isOn is set before AddListener, so switching the initial toggle on does not call
                // handler.
                toggles[i].isOn = true;
            }
            // The listener ignores isOn, so a toggle calls handler with its index when it turns
            // off as well as when it turns on.
            toggles[i].onValueChanged.AddListener(isOn => handler(index));
        }
        return toggles;
    }

    // Building blocks.

    static GameObject Node(string name, Transform parent, bool rect = true)
    {
        // UI nodes get a RectTransform from the start because rect defaults to true. Cameras,
        // managers and audio pass false and get a plain Transform. The RectTransform casts
        // elsewhere rely on the default.
        GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
        {
            // worldPositionStays false keeps the new object's local values as they are, instead of
            // adjusting them to keep its world position. A null parent leaves the object at the
            // scene root.
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    static T Blank<T>(string name) where T : UnityEngine.Object, new()
    {
        // The new() constraint requires a public parameterless constructor. The name is the only
        // thing set, so blanks differ only by name.
        T asset = new T();
        asset.name = name;
        return asset;
    }

    static Text Label(string name, Transform parent, string key = null)
    {
        GameObject go = Node(name, parent);
        Text text = go.AddComponent<Text>();
        // Only a non-null key adds a LanguageTextDisplay; no Label call in these two files passes
        // one.
        if (key != null)
        {
            go.AddComponent<LanguageTextDisplay>().key = key;
        }
        return text;
    }

    static Image FullScreenImage(string name, Transform parent, Color color)
    {
        GameObject go = Node(name, parent);
        // The cast holds because Node was called with rect true. Anchors from (0, 0) to (1, 1)
        // stretch the image over its whole parent.
        RectTransform rect = (RectTransform)go.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        Image image = go.AddComponent<Image>();
        image.color = color;
        return image;
    }

    static Button NewButton(string name, Transform parent, UnityAction onClick)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        // With a null onClick the button gets no listener; the modal panel's buttons are built
        // this way.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    static Toggle NewToggle(string name, Transform parent, UnityAction<bool> onValueChanged, ToggleGroup group)
    {
        GameObject go = Node(name, parent);
        Toggle toggle = go.AddComponent<Toggle>();
        if (group != null)
        {
            // Registering with the group lets it switch this toggle off when another in the group
            // turns on.
            group.RegisterToggle(toggle);
        }
        if (onValueChanged != null)
        {
            toggle.onValueChanged.AddListener(onValueChanged);
        }
        return toggle;
    }

    // A panel that PanelController drives: a CanvasGroup and the FadeIn and FadeOut clips.
    static GameObject Panel(string name, Transform parent, out Animator animator, out CanvasGroup canvasGroup)
    {
        GameObject go = Node(name, parent);
        // FadeClip's curves use an empty path, so they animate the CanvasGroup on the animator's
        // own object; the CanvasGroup must therefore sit on the same object as the Animator.
        canvasGroup = go.AddComponent<CanvasGroup>();
        animator = go.AddComponent<Animator>();
        // Each call builds a new AnimatorStates, so no two panels share a controller.
        animator.runtimeAnimatorController = PanelStates();
        return go;
    }

    static AnimatorStates PanelStates()
    {
        AnimatorStates states = new AnimatorStates();
        states.AddState("Idle", null);
        // The fade-in length comes from longClosePanelAnimationDuration and the fade-out from
        // shortClosePanelAnimationDuration, both read from PanelController.
        states.AddState("FadeIn", FadeClip("FadeIn", 0f, 1f, PanelController.longClosePanelAnimationDuration));
        states.AddState("FadeOut", FadeClip("FadeOut", 1f, 0f, PanelController.shortClosePanelAnimationDuration));
        // Each state is entered by a trigger of its own name, with no source state given.
        states.AddTransition(null, "FadeIn", "FadeIn");
        states.AddTransition(null, "FadeOut", "FadeOut");
        return states;
    }

    // Fades a CanvasGroup on the animator's own object; it takes clicks only once fully shown.
    static AnimationClip FadeClip(string name, float from, float to, float length)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        // Alpha moves in a straight line over the clip. For example, a fade from 0 to 1 over 0.4 s
        // reaches 0.5 at 0.2 s.
        clip.SetCurve("", typeof(CanvasGroup), "alpha", AnimationCurve.Linear(0f, from, length, to));
        // interactable and blocksRaycasts stay at 0 until 99% of the clip, then step to the final
        // value. A 0.3 s fade-in switches them on between 0.297 s and 0.3 s; a fade-out has to =
        // 0, so they stay off the whole time.
        AnimationCurve shown = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(length * 0.99f, 0f), new Keyframe(length, to));
        clip.SetCurve("", typeof(CanvasGroup), "interactable", shown);
        clip.SetCurve("", typeof(CanvasGroup), "blocksRaycasts", shown);
        return clip;
    }

    static AnimationClip Clip(string name, float length, params AnimationEvent[] events)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        // The length is set by hand because these clips carry no curves from which a length could
        // follow. The events' times are measured within this length.
        clip.length = length;
        foreach (AnimationEvent evt in events)
        {
            clip.AddEvent(evt);
        }
        return clip;
    }

    static AnimationEvent Event(float time, string functionName)
    {
        // time is in seconds from the clip's start. functionName is the method called on the
        // components of the animator's object.
        AnimationEvent evt = new AnimationEvent();
        evt.time = time;
        evt.functionName = functionName;
        return evt;
    }
}
