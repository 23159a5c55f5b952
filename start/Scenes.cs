// The scenes that the game loads, with the fewest objects that the game's code needs. The engine
// would load them from its scene files, which are not written; here each is built from the
// game's real classes. Index 0 is the first scene.
using UnityEngine;

public static class Scenes
{
    private const int UILayer = 5;

    public static void Register()
    {
        Application.AddLevel("FrontendMapScreen", FrontendMapScreen);
        Application.AddLevel("ScreenManagerFrontend", ScreenManagerFrontend);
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
        Manager<MusicPlayerMan>("MusicPlayerMan");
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
    // bottom bar, whose buttons open the map screen, the rewards, the shop and the options.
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
        MenuButton<ShopButton>(buttons, "ShopButton", "Menus/ShopScreen", DefaultMenuButton.ButtonType.Shop);
        MenuButton<DefaultMenuButton>(buttons, "OptionsButton", "Menus/OptionsScreen", DefaultMenuButton.ButtonType.Settings);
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

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.layer = parent.layer;
        go.transform.parent = parent.transform;
        return go;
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
