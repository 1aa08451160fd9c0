using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// The engine stand-in and the game keep their state in statics: each test that needs a game starts
// it as a new run of the program would, through the start's "Game Scene".
static class TestGame
{
    public static void Reset()
    {
        const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
        typeof(GlobalConfig).GetField("_instance", statics).SetValue(null, null);
        typeof(GameModelProvider).GetField("gameModel", statics).SetValue(null, null);
        ((System.Collections.IList)typeof(EffectQueue).GetField("effectList", statics).GetValue(null)).Clear();
        EventDialogController.isDialogShown = false;
    }

    public static GameContext Start()
    {
        Reset();
        Scenes.Register();
        // A run starts at "main": its MainController and music live on across scenes.
        SceneManager.LoadScene("main");
        EngineLoop.RunFrame();
        GameModelProvider.InstantiateNewGame();
        SceneManager.LoadScene("Game Scene");
        for (int i = 0; i < 10; i++) EngineLoop.RunFrame();
        // The game seeds its random numbers from the clock; a test's game goes on from a fixed seed.
        UnityEngine.Random.InitState(1);
        return GameContext.Current;
    }

    // Runs the start in a process of its own, as a person runs it, with a data folder (a fresh one if none
    // is given): the commands on its input, then quit. Returns what it printed, errors last.
    public static string Run(string commands, string data = null, string heapLimit = null)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        };
        start.Environment["GAME_DATA_PATH"] = data ?? Directory.CreateTempSubdirectory().FullName;
        if (heapLimit != null) start.Environment["DOTNET_GCHeapHardLimit"] = heapLimit;
        using var process = Process.Start(start);
        process.StandardInput.Write(commands + "quit\n");
        process.StandardInput.Close();
        var errors = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        Xunit.Assert.True(process.WaitForExit(120000));
        Xunit.Assert.Equal(0, process.ExitCode);
        return output + errors.Result;
    }
}
