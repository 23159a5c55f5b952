// The scenes that the game loads, with the fewest objects that the game's code needs. The engine
// would load them from its scene files, which are not written; here each is built from the
// game's real classes. Index 0 is the first scene.
using UnityEngine;

public static class Scenes
{
    private const int IgnoreRaycastLayer = 2;
    private const int UILayer = 5;

    public static void Register()
    {
        Application.AddLevel("FrontendMapScreen", FrontendMapScreen);
        Application.AddLevel("ScreenManagerFrontend", ScreenManagerFrontend);
        // The levels from index 2, where the developer's level picker (TempLoadLevel) counts them.
        for (int i = 0; i < LevelMan.GetNumLevels(); i++)
        {
            int level = i;
            Application.AddLevel(LevelMan.GetLevelScene(level), () => Level(level));
        }
        Application.AddLevel("ScreenManager", ScreenManager);
        Application.AddLevel("AbilityBar", Hud);
    }

    // The first scene: the game's managers, each on its own object as each keeps itself between
    // scenes, the UI camera with the loading animation, and the state manager with its states as
    // children in the order they run: the splash wait, the map screen's preload, then the menu
    // scene's load, which replaces this scene. The preload comes first as the state types list
    // Preload before CreateMenuManager, and as the menu scene's first menu is the map screen,
    // which must be built by then.
    private static void FrontendMapScreen()
    {
        Manager<AppSettingsMan>("AppSettingsMan");
        Manager<OnlineDirectoryService>("OnlineDirectoryService");
        Manager<ServerMan>("ServerMan");
        Manager<OnlineAccountMan>("OnlineAccountMan");
        Manager<NotificationMan>("NotificationMan");
        Manager<FrontendMan>("FrontendMan");
        Manager<TextMan>("TextMan");
        Manager<AppConfigData>("AppConfigData");
        Manager<T17AnalyticsMan>("T17AnalyticsMan");
        Manager<SessionMan>("SessionMan");
        Manager<InventoryMan>("InventoryMan");
        Manager<VirtualCurrencyMan>("VirtualCurrencyMan");
        Manager<LeaderboardMan2>("LeaderboardMan2");
        Manager<PlayerProgressMan>("PlayerProgressMan");
        Manager<IAPMan>("IAPMan");
        Manager<AchievementsMan>("AchievementsMan");
        Manager<GameCenterMan>("GameCenterMan");
        Manager<ChartboostMan>("ChartboostMan");
        // The game's music, a blank placeholder of its length, as missing art is here.
        Manager<MusicPlayerMan>("MusicPlayerMan").m_Music = new AudioClip { name = "Music", m_Length = 120f };
        Manager<MapMan>("MapMan");

        GameObject camera = new GameObject("UICamera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<UICamera>();
        GameObject loading = Child(camera, "LoadingAnimation");
        loading.SetActive(false);

        GameObject states = new GameObject("GameStateMan");
        states.AddComponent<GameStateMan>();
        State<Launcher>(states, "Launcher");
        State<FrontendPreloader>(states, "FrontendPreloader").m_LoadingAnimation = loading;
        CreateMenuManager menus = State<CreateMenuManager>(states, "CreateMenuManager");
        menus.ANDROID_StartingMenus = new[] { "Menus/MapScreen" };
        menus.loadLevelAdditive = false;
    }

    // The front end's menu scene: the main camera, which shows the background, and the UI on
    // its own layer: its camera, and the MenuScene that holds the menus, the popups and the
    // bottom bar, whose buttons open the map screen, the rewards, the achievements (through the
    // game service), the shop and the options.
    private static void ScreenManagerFrontend()
    {
        GameObject main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        main.AddComponent<FrontendBackground>();

        GameObject ui = new GameObject("ScreenManagerFrontend");
        ui.layer = UILayer;
        GameObject camera = Child(ui, "UICamera");
        camera.AddComponent<Camera>().cullingMask = 1 << UILayer;
        camera.AddComponent<UICamera>();
        ui.AddComponent<MenuScene>().m_BaseMenu = "Menus/MapScreen";

        GameObject bar = Child(ui, "BottomBar");
        bar.AddComponent<UIPanel>();
        bar.AddComponent<HidePanel>();
        bar.AddComponent<UITransition>().directionToAppear = UITransition.FromDirection.Bottom;
        DefaultMenuButtons buttons = bar.AddComponent<DefaultMenuButtons>();
        MenuButton<DefaultMenuButton>(buttons, "PlayButton", "Menus/MapScreen", DefaultMenuButton.ButtonType.Play);
        MenuButton<DefaultMenuButton>(buttons, "RewardsButton", "Menus/RewardsScreen", DefaultMenuButton.ButtonType.Rewards);
        GameObject gameCenter = Child(bar, "GameCenterButton");
        gameCenter.AddComponent<UISprite>().spriteName = "GameCenterButton";
        UIButton achievements = gameCenter.AddComponent<UIButton>();
        GameCenterButton gameCenterButton = gameCenter.AddComponent<GameCenterButton>();
        gameCenterButton.m_ButtonContainer = buttons;
        gameCenterButton.m_ButtonType = DefaultMenuButton.ButtonType.GameCenter;
        achievements.onClick.Add(new EventDelegate(gameCenterButton, "OpenAchievements"));
        MenuButton<ShopButton>(buttons, "ShopButton", "Menus/ShopScreen", DefaultMenuButton.ButtonType.Shop);
        MenuButton<DefaultMenuButton>(buttons, "OptionsButton", "Menus/OptionsScreen", DefaultMenuButton.ButtonType.Settings);
    }

    // A level, each built alike from its row in the level table. The state manager with the level's
    // states as children in the order they run: the fade in, which loads the menu scene and the
    // HUD, the menu scene's check, the tutorial popup, the ability bar, the intro fly-over, play
    // and the results. The managers that the level's scripts find, the main camera with the
    // background's layers and its particles on the three sorting layers, and a layout to play: a
    // floor from x -15 to 15 with its top at y 0, broken by a pit two deep from x -1 to 2 with a
    // jump trigger at its edge; the spawner at the left releases the level's sheep for its sheep
    // star, the golden fleece lies beyond the pit, and the exit stands at the right; in a level
    // that a secret level follows, the sheep find the secret on their way; the levels after the
    // second hold level objects too. Sheep walk into the pit and pace it until the time runs out,
    // unless the player gives them the Jumper ability to jump it. The first level teaches that,
    // with Jumper alone: its tutorial popup, a help text (whose font is filled ahead with the
    // tutorial's texts), and the marquee tutorial, which holds play when a sheep reaches it until
    // one has the ability. The others offer every ability.
    private static void Level(int level)
    {
        bool teaches = level == 0;
        GameObject states = new GameObject("GameStateMan");
        states.AddComponent<GameStateMan>();
        State<GameState_ScreenFade>(states, "ScreenFade").m_PreloadPrefabs = new[] { "Menus/TempLevelMenu", "Menus/ResultsScreen" };
        State<CreateMenuManager>(states, "CreateMenuManager").inGameMenus = true;
        GameState_Tutorial tutorial = State<GameState_Tutorial>(states, "Tutorial");
        if (teaches)
        {
            tutorial.m_TutorialText = "Tutorial.Jumper";
            tutorial.m_TutorialAnimationName = "Tutorials/Marquee";
        }
        CreateAbilityBar abilities = State<CreateAbilityBar>(states, "CreateAbilityBar");
        abilities.Jumper = true;
        abilities.Release = abilities.SuperSheep = abilities.Exploder = abilities.OneStep = abilities.TwoVerticle =
            abilities.BackwardThreeStep = abilities.ForwardThreeStep = !teaches;
        abilities.waitUntilFinished = true;
        GameObject intro = State<GameState_IntroCamera>(states, "IntroCamera").gameObject;
        CameraPathMover path = intro.AddComponent<CameraPathMover>();
        path.m_PathPoints = new[] { Place(Child(intro, "From"), 10f, 2f).transform, Place(Child(intro, "To"), 0f, 2f).transform };
        path.m_Duration = 2f;
        State<GameState_InGame>(states, "InGame");
        State<GameState_Results>(states, "Results");

        GameTimerMan timer = Manager<GameTimerMan>("GameTimerMan");
        timer.m_TimeLimit = 60f;
        timer.m_TargetTime = 30f;
        Manager<HudMan>("HudMan");
        Manager<InteractiveTutorialMan>("InteractiveTutorialMan");
        Manager<SheepMan>("SheepMan");
        Manager<SheepAudio>("SheepAudio");
        ParticlesMan particles = Manager<ParticlesMan>("ParticlesMan");
        for (int i = 0; i < particles.m_EffectPrefabs.Length; i++)
            particles.m_EffectPrefabs[i] = Resources.Load("Prefabs/Effects/" + (ParticleEffect)i, typeof(GameObject)) as GameObject;
        Manager<ExplosionMan>("ExplosionMan");
        Manager<LevelBoundsMan>("LevelBoundsMan");
        FormationMan formations = Manager<FormationMan>("FormationMan");
        for (int i = 0; i < formations.m_FormationPrefabs.Length; i++)
            formations.m_FormationPrefabs[i] = Resources.Load("Prefabs/Formations/" + (FormationType)i, typeof(GameObject)) as GameObject;

        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 2f, -10f);
        camera.AddComponent<Camera>().orthographicSize = 9f;
        CameraPanAndZoom zoom = camera.AddComponent<CameraPanAndZoom>();
        zoom.m_levelExtents = new CameraPanAndZoom.Extents2D { min = new Vector2(-30f, -12f), max = new Vector2(30f, 22f) };
        // What the game's OnValidate (an editor step) makes of the zoom for these 60 by 34 extents
        // on the start's 16:9 screen.
        zoom.m_maximumZoom = 15.875f;
        GameObject background = new GameObject("Background");
        background.AddComponent<BackgroundMan>();
        Child(background, "Far").AddComponent<SpriteRenderer>().transform.localPosition = new Vector3(0f, 0f, 4f);
        Child(background, "Near").AddComponent<SpriteRenderer>().transform.localPosition = new Vector3(0f, 0f, 2f);
        Particles<SetLayer_Background>(background, "FarParticles");
        Particles<SetLayer_Default>(background, "Particles");
        Particles<SetLayer_Foreground>(background, "NearParticles");

        Block("FloorLeft", -8f, -1f, 14f, 2f);
        Block("PitFloor", 0.5f, -3f, 3f, 2f);
        Block("FloorRight", 8.5f, -1f, 13f, 2f);
        Block("WallLeft", -15.5f, 5f, 1f, 12f);
        Block("WallRight", 15.5f, 5f, 1f, 12f);
        Trigger("JumpTrigger", "JumpRightTrigger", -1.5f, 0.6f, 1f, 1.2f);
        SheepSpawner spawner = Place(new GameObject("SheepSpawner"), -13f, 1f).AddComponent<SheepSpawner>();
        spawner.m_SheepPrefab = Resources.Load("Prefabs/Sheep", typeof(GameObject)) as GameObject;
        spawner.m_NumSheep = LevelMan.GetSheepForStar(level);
        spawner.m_SpawnInterval = 1f;
        Trigger("SheepExit", "SheepExit", 12f, 1f, 1f, 2f).AddComponent<SheepExit>();
        for (int secret = 0; LevelMan.GetSecretLevel(secret) >= 0; secret++)
            if (LevelMan.GetSecretLevel(secret) == level + 1)
                Trigger("SecretLevelUnlocker", "Untagged", -9f, 1f, 1f, 2f).AddComponent<SecretLevelUnlocker>().m_SecretLevel = secret;
        Object.Instantiate(Resources.Load("Prefabs/GoldenFleece", typeof(GameObject)), new Vector3(5f, 0.6f, 0f), Quaternion.identity);
        if (level > 1)
            LevelObjects(level % 4);

        if (teaches)
        {
            GameObject help = Place(new GameObject("InGameHelp"), -12f, 5f);
            InGameHelp helpText = help.AddComponent<InGameHelp>();
            helpText.m_FadeType = InGameHelp.FadeType.AutoFade;
            helpText.m_HelpTextID = "Help.Jumper";
            help.AddComponent<FadeOutScript>().m_PreFadeDelay = 5f;
            Text(help);
            FontTextureFillScript fill = help.AddComponent<FontTextureFillScript>();
            fill.m_Label = help.GetComponentInChildren<TextMesh>();
            fill.m_Label.font = new Font();
            fill.m_TextToFill = new[] { "Help.Jumper", "Tutorial.Marquee1", "Tutorial.Marquee2" };

            MarqueeTutorial marquee = Trigger("MarqueeTutorial", "Untagged", -6f, 1f, 1f, 2f).AddComponent<MarqueeTutorial>();
            marquee.m_TutorialAnimation = View(marquee.gameObject, "Tutorials/Marquee").GetComponent<Animation>();
            InteractiveTutorialText texts = Child(marquee.gameObject, "Text").AddComponent<InteractiveTutorialText>();
            texts.m_Stages = new[]
            {
                new InteractiveTutorialText.TextStage { m_Text = "Tutorial.Marquee1", m_Duration = 2f },
                new InteractiveTutorialText.TextStage { m_Text = "Tutorial.Marquee2", m_Duration = 2f },
            };
            texts.m_loop = true;
            Text(texts.gameObject);
            marquee.m_TutorialText = texts;
        }
    }

    // The level objects of the levels after the second, four kinds in turn: a buzzsaw spinning in
    // the pit, which kills the sheep that fall in, and a sheep asleep on the way, woken by the
    // first to pass; a crate barring the way to the exit until an exploder blows it up; a lift
    // in the pit, hanging on a chain, that a trigger switch on the way raises while a sheep is
    // on it and stops when it goes off, bridging the pit once it is up; the same lift raised all
    // the way by a toggle switch that the first sheep flips.
    private static void LevelObjects(int kind)
    {
        if (kind == 2)
        {
            GameObject saw = Block("Buzzsaw", 0.5f, -1.25f, 1.5f, 1.5f);
            saw.AddComponent<KillerScript>();
            FakeBuzzSaw spin = saw.AddComponent<FakeBuzzSaw>();
            spin.RotationSpeed = 90f;
            spin.SpeedMultiplier = 1;
            GameObject sleeper = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Sheep", typeof(GameObject)), new Vector3(-5f, 0.6f, 0f), Quaternion.identity);
            sleeper.GetComponent<Sheep>().m_InitiallySleeping = true;
            return;
        }
        if (kind == 3)
        {
            Block("Crate", 6f, 0.5f, 1f, 1f).AddComponent<DestructableBox>();
            return;
        }

        GameObject lift = Block("Lift", 0.5f, -1.75f, 3f, 0.5f);
        lift.AddComponent<Rigidbody2D>().isKinematic = true;
        MotorState motor = lift.AddComponent<MotorState>();
        motor.m_States = new[]
        {
            new MotorState.NamedState { m_Name = "Down", m_Position = new Vector3(0.5f, -1.75f, 0f) },
            new MotorState.NamedState { m_Name = "Up", m_Position = new Vector3(0.5f, -0.25f, 0f) },
        };
        motor.m_Speed = 1f;
        GameObject chain = Place(new GameObject("Chain"), 0.5f, 8f);
        chain.AddComponent<MeshRenderer>();
        Chain links = chain.AddComponent<Chain>();
        links.m_movingAnchorPoint = lift.transform;

        GameObject button = Trigger(kind == 0 ? "TriggerSwitch" : "ToggleSwitch", "Untagged", -5f, 0.25f, 1f, 0.5f);
        if (kind == 0)
        {
            TriggerSwitch press = button.AddComponent<TriggerSwitch>();
            press.m_type = TriggerSwitch.SwitchType.Constant;
            press.m_destinationObjects = new[]
            {
                new TriggerSwitch.DestinationObject
                {
                    m_objectToTrigger = lift,
                    m_triggerOnType = TriggerSwitch.DestinationTriggerType.TriggerState,
                    m_triggerOnStateName = "Up",
                    m_triggerOffType = TriggerSwitch.DestinationTriggerType.Pause,
                },
            };
            return;
        }
        ToggleSwitch toggle = button.AddComponent<ToggleSwitch>();
        toggle.m_ButtonMeshes = new GameObject[0];
        toggle.m_Lights = new GameObject[0];
        toggle.m_destinationObjects = new[] { new BaseSwitch.DestinationObject { m_objectToTrigger = lift, m_triggerOnStateName = "Up" } };
    }

    // The level's menu scene, loaded into it: the UI camera and the MenuScene that holds the pause
    // menu, the popups and the results screen.
    private static void ScreenManager()
    {
        GameObject ui = new GameObject("ScreenManager");
        ui.layer = UILayer;
        GameObject camera = Child(ui, "UICamera");
        camera.AddComponent<Camera>().cullingMask = 1 << UILayer;
        camera.AddComponent<UICamera>();
        ui.AddComponent<MenuScene>().m_BaseMenu = string.Empty;
    }

    // The level's HUD, loaded into it: the ability bar, whose grid holds a button for each ability
    // that a level may add, named after it, the score bar, the pause button (its popup opens under
    // the HUD's root), the help button, which pulses, the two timers, and, in the level, the
    // marquee that aims the chosen ability.
    private static void Hud()
    {
        GameObject hud = new GameObject("HUD");
        hud.layer = UILayer;
        GameObject bar = Child(hud, "AbilityBar");
        GameObject grid = Child(bar, "Grid");
        foreach (string ability in new[] { "Release", "Jumper", "SuperSheep", "Exploder", "OneStep", "TwoVerticle", "ThreeStepBackward", "ThreeStepForward" })
        {
            GameObject button = Child(grid, ability);
            button.AddComponent<UISprite>().spriteName = ability;
            button.AddComponent<UIButton>();
        }
        bar.AddComponent<AbilityBar>().m_Grid = grid.AddComponent<UIGrid>();

        GameObject score = Child(hud, "AbilityGradientBar");
        score.AddComponent<AbilityGradientBar>().m_Fill = Child(score, "Fill").AddComponent<UISprite>();

        GameObject pause = Child(hud, "PauseButtonHandler");
        pause.AddComponent<PauseButtonHandler>();
        GameObject pauseButton = Child(pause, "PauseButton");
        PauseButton opens = pauseButton.AddComponent<PauseButton>();
        opens.m_PopupToCreate = Resources.Load("Popups/PausePopUp", typeof(GameObject)) as GameObject;
        pauseButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(opens, "OnClicked"));

        GameObject help = Child(hud, "HelpButton");
        TweenScale pulse = help.AddComponent<TweenScale>();
        pulse.enabled = false;
        pulse.style = UITweener.Style.PingPong;
        pulse.to = new Vector3(1.2f, 1.2f, 1f);
        help.AddComponent<HelpButton>().m_PulseTween = pulse;

        View(hud, "HUD/TimePiece");
        View(hud, "HUD/TimePiece2");

        GameObject marquee = new GameObject("SelectionMarquee");
        GameObject box = Child(marquee, "MarqueeBox");
        box.AddComponent<SpriteRenderer>();
        marquee.AddComponent<SelectionMarquee>().m_MarqueeBox = box.transform;
    }

    // A bottom bar button: its sprite, which shows the highlighted sprite and pulses while its
    // menu is the one open, and its tap, which opens the menu (the shop's first checks payments).
    private static void MenuButton<T>(DefaultMenuButtons bar, string name, string menu, DefaultMenuButton.ButtonType type) where T : DefaultMenuButton
    {
        GameObject go = Child(bar.gameObject, name);
        go.AddComponent<UISprite>().spriteName = name;
        UIButton button = go.AddComponent<UIButton>();
        TweenScale pulse = go.AddComponent<TweenScale>();
        pulse.enabled = false;
        pulse.style = UITweener.Style.PingPong;
        pulse.to = new Vector3(1.1f, 1.1f, 1f);
        DefaultMenuButton menuButton = go.AddComponent<T>();
        menuButton.m_ButtonContainer = bar;
        menuButton.m_MenuName = menu;
        menuButton.m_HighlightedSpriteName = name + "Highlighted";
        menuButton.m_ButtonType = type;
        menuButton.m_HighlightTween = pulse;
        button.onClick.Add(new EventDelegate(menuButton, "OnButtonPress"));
    }

    // A particle system of the level's background, which its script puts on its sorting layer.
    private static void Particles<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = Child(parent, name);
        go.AddComponent<ParticleSystem>();
        go.AddComponent<Renderer>();
        go.AddComponent<T>();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.layer = parent.layer;
        go.transform.parent = parent.transform;
        return go;
    }

    private static GameObject Place(GameObject go, float x, float y)
    {
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    // A box of the level's landscape, from its centre and size.
    private static GameObject Block(string name, float x, float y, float width, float height)
    {
        GameObject block = Place(new GameObject(name), x, y);
        block.tag = "WallFloor";
        block.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return block;
    }

    // A trigger box that the sheep meet, out of their raycasts' way.
    private static GameObject Trigger(string name, string tag, float x, float y, float width, float height)
    {
        GameObject trigger = Place(new GameObject(name), x, y);
        trigger.tag = tag;
        trigger.layer = IgnoreRaycastLayer;
        BoxCollider2D box = trigger.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = true;
        return trigger;
    }

    // A view placed in the scene, named as the view, as a scene holds it.
    private static GameObject View(GameObject parent, string path)
    {
        GameObject go = NGUITools.AddChild(parent, Resources.Load(path, typeof(GameObject)) as GameObject);
        go.name = go.name.Replace("(Clone)", "");
        return go;
    }

    // A text in the level, with its renderer.
    private static void Text(GameObject parent)
    {
        GameObject text = Child(parent, "TextMesh");
        text.AddComponent<TextMesh>();
        text.AddComponent<MeshRenderer>();
    }

    private static T Manager<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    private static T State<T>(GameObject parent, string name) where T : GameStateBase
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }
}
