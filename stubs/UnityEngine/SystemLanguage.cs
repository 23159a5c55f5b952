// Stand-in for the engine's SystemLanguage: the languages the game tells apart.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Polish = 27,
        Russian = 30,
        Spanish = 34,
        Unknown = 42
    }
}
