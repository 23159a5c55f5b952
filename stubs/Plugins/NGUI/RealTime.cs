// Stand-in for NGUI's RealTime: the engine's clock without the time scale, so the UI keeps moving
// while the game is paused.
using UnityEngine;

public static class RealTime
{
    public static float time
    {
        get { return Time.realtimeSinceStartup; }
    }

    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }
}
