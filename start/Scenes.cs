// The scenes that the game loads, with the fewest objects that the game's code needs. The engine
// would load them from its scene files, which are not written; here each is built from the
// game's real classes. Index 0 is the first scene.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Application.AddLevel("FrontendMapScreen", FrontendMapScreen);
    }

    // The first scene: the game's managers, each on its own object as each keeps itself between
    // scenes, the UI camera, and the state manager with its states as children in the order they
    // run.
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

        GameObject states = new GameObject("GameStateMan");
        states.AddComponent<GameStateMan>();
        State<Launcher>(states, "Launcher");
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
