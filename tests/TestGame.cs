using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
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
        // A former test's load and its turn's pending autosave are forgotten, as with a new run.
        GameStateController.GameWasLoaded = false;
        EffectQueue.QueueFinished = null;
        // The flag of a screen (techs, cults, the game menu) that a former test left open in the cleared queue goes too.
        typeof(DialogCoroutine).GetProperty("isDialogShown").SetValue(null, false);
        // A loader that a former test's game kept across scenes goes (one left waiting for its map never
        // lets a game begin), as it does with a new run.
        foreach (var loader in UnityEngine.Object.FindObjectsOfType<LoaderController>()) UnityEngine.Object.DestroyImmediate(loader.gameObject);
        typeof(LoaderController).GetField("_instance", statics).SetValue(null, null);
        typeof(LoaderController).GetField("_applicationExit", statics).SetValue(null, false);
    }

    public static GameContext Start(bool tutorial = false)
    {
        Reset();
        Scenes.Register();
        // A run starts at "main": its MainController and music live on across scenes.
        SceneManager.LoadScene("main");
        EngineLoop.RunFrame();
        GameModelProvider.InstantiateNewGame();
        GameModelProvider.GetGameModel().IsTutorialOn = tutorial; // the menu's tutorial question
        SceneManager.LoadScene("Game Scene");
        for (int i = 0; i < 10; i++) EngineLoop.RunFrame();
        // The game seeds its random numbers from the clock; a test's game goes on from a fixed seed.
        UnityEngine.Random.InitState(1);
        return GameContext.Current;
    }

    // A first launch's way into a new game on the console: the default parameters, the bonus clicks given, the
    // tutorial question answered, then past the loading screen (its map loads in real time beside the frames: the
    // wait leaves it some seconds) and the first dialog.
    public static string NewGame(string bonuses = "", string tutorial = "No") =>
        "click Notification/ButtonsGroup/Button1\nclick NewGame\nclick PlayButton\n" + bonuses + "click PlayButton\n"
        + "click Continue\nclick " + tutorial + "\nwait 1200\nclick Begin\nwait 1500\nclick auto_close_button\nwait 60\n";

    // A new game run from the start, then the commands; what each "screen" printed follows its own "> screen".
    public static string[] Play(string commands, string data = null, string bonuses = "", string tutorial = "No") =>
        Run(NewGame(bonuses, tutorial) + commands, data).Split("> screen");

    public static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.RunFrame(); }

    // A click as the event system gives it: to the object, or the nearest parent that takes clicks.
    public static void Click(GameObject go)
    {
        var e = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        for (var t = go.transform; t != null && !ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.pointerClickHandler); t = t.parent) { }
        Frames(30);
    }

    public static void Click(string name) =>
        Click(UnityEngine.Object.FindObjectsOfType<Transform>().Last(t => t.name == name && t.gameObject.activeInHierarchy).gameObject);

    public static bool Shown(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name && t.gameObject.activeInHierarchy);

    // Dialogs that come up over the next seconds closed too.
    public static void CloseDialogs()
    {
        for (int i = 0; i < 4; i++, Frames(60))
            while (Shown("auto_close_button")) Click("auto_close_button");
    }

    // A new game in this process, past the loading screen.
    public static GameContext Begin(bool tutorial = false)
    {
        var game = Start(tutorial);
        Loaded();
        return game;
    }

    // The loading screen's map awaited, then Begin clicked.
    public static void Loaded()
    {
        var begin = LoaderController.Instance.GetComponentInChildren<UnityEngine.UI.Button>(true);
        for (int f = 0; f < 5000 && !begin.interactable; f++) EngineLoop.RunFrame();
        Click(begin.gameObject);
    }

    // The errors the game logs while the action runs.
    public static int Errors(Action action)
    {
        int errors = 0;
        Action<LogType, string> count = (type, _) => errors += type == LogType.Error ? 1 : 0;
        UnityEngine.Debug.Logged += count;
        try { action(); } finally { UnityEngine.Debug.Logged -= count; }
        return errors;
    }

    // The same, past its first dialogs too.
    public static GameContext Play()
    {
        var game = Begin();
        Frames(1500);
        CloseDialogs();
        return game;
    }

    public static CellView View(CellContext cell) => UnityEngine.Object.FindObjectsOfType<CellView>().First(v => v.GetContext() == cell);

    // Opens the task's card and clicks the ability's icon twice; tells whether the icon was unlocked.
    public static bool Use(CellContext cell, string task, string ability)
    {
        var t = cell.FindTask(task);
        var card = View(cell).GetComponentsInChildren<EffectIconViewGui>().First(c => c.Icon.sprite?.name == t.TaskIconId);
        Click(card.gameObject);
        if (!card.abilitiesRoot.GetComponentsInChildren<AbilityIconView>().Any()) Click(card.gameObject); // it was open: opened again
        var icons = card.abilitiesRoot.GetComponentsInChildren<AbilityIconView>();
        int i = t.ActivatedAbilities.Where(a => a.CanShow()).ToList().FindIndex(a => a.Name == ability);
        var icon = icons[card.name.StartsWith("EffectIcon_gui_right") ? icons.Length - 1 - i : i]; // a right card lists them from its side
        bool unlocked = icon.EffectButton.interactable; // once used, the icon goes back to the pool and may show another ability
        Click(icon.gameObject);
        Click(icon.gameObject);
        return unlocked;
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
