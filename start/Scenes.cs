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

    // The first scene: the state manager, its states as children in the order they run.
    private static void FrontendMapScreen()
    {
        GameObject states = new GameObject("GameStateMan");
        states.AddComponent<GameStateMan>();
        State<Launcher>(states, "Launcher");
    }

    private static T State<T>(GameObject parent, string name) where T : GameStateBase
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }
}
