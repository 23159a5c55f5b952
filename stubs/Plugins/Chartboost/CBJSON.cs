// Stands in for the Chartboost SDK's CBJSON: turns lists and dictionaries into JSON text, handing
// on to LitJson.
using LitJson;

namespace ChartboostSDK
{
    public static class CBJSON
    {
        public static string Serialize(object obj)
        {
            return JsonMapper.ToJson(obj);
        }
    }
}
