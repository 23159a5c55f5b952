// Stands in for Google Play Games' GooglePlayGames.BasicApi.Multiplayer namespace. Nothing in src
// plays multiplayer: src/GooglePlayGames/BasicApi/MultiplayerEvent.cs only imports it, and C#
// knows a namespace only by a type declared in it, so it holds this one empty type.
namespace GooglePlayGames.BasicApi.Multiplayer
{
    internal static class NamespaceAnchor
    {
    }
}
