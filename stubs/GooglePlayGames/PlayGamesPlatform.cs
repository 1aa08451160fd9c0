// Stand-in for GooglePlayGames.PlayGamesPlatform (Google Play Games plug-in): a sign-in service that never signs in.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public partial class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        public static PlayGamesPlatform Activate() => Instance;

        public bool IsAuthenticated() => false;

        public string GetUserDisplayName() => string.Empty;

        public void SignOut() { }

        /// <summary>
        /// Always calls back false at once; the real plug-in attempts Google Play sign-in first.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent) => callback?.Invoke(false);

        public void UnlockAchievement(string achievementId, Action<bool> callback) => callback?.Invoke(false);
    }
}
