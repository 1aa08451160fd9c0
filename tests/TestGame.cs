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
        return GameContext.Current;
    }
}
