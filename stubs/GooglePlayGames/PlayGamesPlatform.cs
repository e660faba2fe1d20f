// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): never signed in, so there is
// no server auth code and no display name.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public string GetServerAuthCode() => null;
        public string GetUserDisplayName() => "";
        public void SignOut() { }
    }
}

namespace GooglePlayGames.BasicApi
{
    // The game imports this namespace but calls nothing in it.
    internal static class BasicApi { }
}
