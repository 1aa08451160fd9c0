// Stand-in for the Google Play Games plug-in's API types (GooglePlayGames.BasicApi, .Native.PInvoke) that the game names.
namespace GooglePlayGames.BasicApi
{
    public partial struct PlayGamesClientConfiguration
    {
        public partial class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }

    public enum CommonStatusCodes { }

    public enum Gravity { }

    public partial class PlayerStats { }
}

namespace GooglePlayGames.Native.PInvoke
{
    public partial class PlatformConfiguration { }
}
