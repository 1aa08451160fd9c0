// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity engine): no social platform here; the local
// user is never authenticated and the achievements load empty.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
    }
}

namespace UnityEngine
{
    public static partial class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        public static void LoadAchievements(Action<IAchievement[]> callback) => callback(new IAchievement[0]);

        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated => false;
        }
    }
}
