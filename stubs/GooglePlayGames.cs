// Stand-in for the Google Play Games plugin: plain, activating it does nothing.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static void Activate()
        {
        }
    }
}
