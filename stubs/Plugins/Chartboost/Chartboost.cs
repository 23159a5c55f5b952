// Stands in for the Chartboost SDK's Chartboost: the ad service, which has nothing to give here.
// Asking it to cache the "More Apps" page caches nothing, so none is ever ready to show.
using UnityEngine;

namespace ChartboostSDK
{
    public static class Chartboost
    {
        public static void cacheMoreApps()
        {
            Debug.Log("Chartboost: no More Apps page to cache (" + CBImpressionError.NoAdFound + ")");
        }

        public static bool hasMoreApps()
        {
            return false;
        }
    }
}
