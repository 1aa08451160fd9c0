// Stand-in for UnityEngine.Application (Unity engine). persistentDataPath is the folder named by
// the environment variable GAME_DATA_PATH, else a folder "Game" under the user's local data.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game")
                    : path;
            }
        }
    }
}
