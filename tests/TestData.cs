using System;
using System.IO;
using System.Runtime.CompilerServices;

// Points the game's data folder (PlayerPrefs, saves) at a fresh temporary folder for the test run.
static class TestData
{
    [ModuleInitializer]
    internal static void Init()
    {
        var path = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", path);
    }
}
