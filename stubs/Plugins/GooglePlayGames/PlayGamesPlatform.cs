// Stands in for Google Play Games' PlayGamesPlatform. Activate makes Play Games the service behind
// the engine's Social API; here the engine's own Social stand-in answers for it (sign-in services
// are not rebuilt), so activating is only noted in the log.
namespace GooglePlayGames
{
    public static class PlayGamesPlatform
    {
        public static void Activate()
        {
            OurUtils.Logger.Info("PlayGamesPlatform activated as the Social platform");
        }
    }
}
