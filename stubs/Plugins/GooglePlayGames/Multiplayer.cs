// Stands in for Google Play Games' GooglePlayGames.BasicApi.Multiplayer namespace. Nothing in src
// plays multiplayer: src/GooglePlayGames/BasicApi/BufferEncrypter.cs only imports it, so it is
// declared here with nothing in it.
namespace GooglePlayGames.BasicApi.Multiplayer
{
}
