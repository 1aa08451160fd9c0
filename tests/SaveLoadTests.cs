using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestGame;

// Saving and loading (jobs 2-5 and 44): the start in a process of its own over one data folder, as a player
// runs it, and the rules and the cloud in-process in the start's "Game Scene".
public class SaveLoadTests
{
    const string Save = "click Menu\nclick SaveButton\nclick SaveLoadPrefab(Clone)\nclick SaveLoadButton\n";
    // The second slot of the load list: the autosave of turn 2 is newer and comes first.
    const string LoadSecond = "click SaveLoadPrefab(Clone)[1]\nclick SaveLoadButton\nwait 1200\nclick Begin\nwait 300\nscreen\n";

    static string[] Run(string data, string commands) => TestGame.Run(commands, data).Split("> screen");

    static string NewFolder() => Directory.CreateTempSubdirectory().FullName;

    [Fact]
    public void SaveIntoASlotOverwriteItWhenConfirmedAndDeleteIt()
    {
        var s = Run(NewFolder(), NewGame() + Save + "click Menu\nclick SaveButton\nclick SaveLoadPrefab(Clone)[1]\nclick SaveLoadButton\nscreen\nclick YesButton\n"
            + "click Menu\nclick SaveButton\nscreen\nclick SaveLoadPrefab(Clone)[1]\nclick DeleteButton\nclick YesButton\nscreen\n");
        Assert.Contains("ConfirmationDialog/ConfirmationMessage \"ui_want_to_rewrite\"", s[1]);
        Assert.Contains("SaveLoadPrefab(Clone)[1] [clickable] \"Ruler |", s[2]);
        Assert.DoesNotContain("SaveLoadPrefab(Clone)[2]", s[2]);
        Assert.Contains("SaveLoadPrefab(Clone) [clickable] \"ui_empty_slot\"", s[3]);
        Assert.DoesNotContain("\"Ruler", s[3]);
    }

    [Fact]
    public void LoadFromTheGameMenuAndFromTheMainMenuBringsTheSavedGameBack()
    {
        var data = NewFolder();
        var s = Run(data, NewGame() + "screen\n" + Save + "click Turn\nwait 300\nscreen\nclick Menu\nclick LoadButton\n" + LoadSecond
            + "drag FixedWorkerCards ActiveEffectIconView\nscreen\n");
        Assert.Contains("NextTurn/TurnText \"Turn 2\"", s[2]);
        Assert.Contains("NextTurn/TurnText \"Turn 1\"", s[3]);
        Assert.Contains("Stats/PopulationLabel \"1/10\"", s[3]);
        // The cells, their tasks and the events in progress come back as they were saved, and the tasks work.
        string[] Shown(string screen) => screen.Split('\n').Where(l => l.StartsWith("Map/CellsContainer") || l.StartsWith("Interface/EffectsView/ContentObject/EventIcon") && l.EndsWith("/button [button]")).ToArray();
        Assert.Equal(Shown(s[1]), Shown(s[3]));
        Assert.NotEqual(Shown(s[1]), Shown(s[2]));
        Assert.Contains("Population/FreeWorkersCount/TextLabel \"0\"", s[4]);
        s = Run(data, "click Notification/ButtonsGroup/Button1\nclick Load\n" + LoadSecond);
        Assert.Contains("NextTurn/TurnText \"Turn 1\"", s[1]);
    }

    [Fact]
    public void QuicksaveWithF5AndQuickloadWithF9()
    {
        var s = Run(NewFolder(), NewGame() + "key F5\nclick Turn\nwait 300\nscreen\nkey F9\nwait 1200\nclick Begin\nwait 300\nscreen\n");
        Assert.Contains("NextTurn/TurnText \"Turn 2\"", s[1]);
        Assert.Contains("NextTurn/TurnText \"Turn 1\"", s[2]);
    }

    // With the free-will bonus (a default) the settings' frequency holds; it is every turn when unset.
    [Fact]
    public void EndingATurnAutosaves()
    {
        var data = NewFolder();
        Run(data, NewGame() + "click Turn\nwait 300\n");
        var prefs = JsonConvert.DeserializeObject<PlayerPrefsFile>(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
        Assert.Equal(2, JsonConvert.DeserializeObject<Save>(prefs.Strings["autosave_save"]).Turn);
    }

    class PlayerPrefsFile { public System.Collections.Generic.Dictionary<string, string> Strings; }

    static T Root<T>(string name) => SceneManager.GetActiveScene().GetRootGameObjects().Single(g => g.name == name).GetComponent<T>();

    static void Load(SaveLoadController saveLoad, Save save)
    {
        PlayerPrefs.SetString("save_map", save.Filename + ";");
        PlayerPrefs.SetString(save.Filename + "_save", JsonConvert.SerializeObject(save));
        saveLoad.ShowLoad();
        saveLoad.Container.GetComponentInChildren<SaveLoadView>().OnPointerClick(null);
        saveLoad.SaveLoadButton.onClick.Invoke();
    }

    [Fact]
    public void SaveAndLoadAreRefusedWhereTheRulesSay()
    {
        var game = TestGame.Start();
        var menu = Root<GameMenuController>("GameMenu");
        // The button the player sees on the object is the one the menu locks.
        void SaveAllowed(bool allowed) { menu.UpdateButtons(); Assert.Equal(allowed, menu.SaveButton.gameObject.GetComponent<UnityEngine.UI.Button>().interactable); }
        SaveAllowed(true);
        foreach (var bonus in new[] { "start_random_lastjudgment", "start_random_predetermination" })
        {
            game.Bonuses[bonus].Selected = true;
            SaveAllowed(false);
            game.Bonuses[bonus].Selected = false;
        }
        var population = GameModelProvider.GetGameModel().Population;
        GameModelProvider.GetGameModel().Population = 0;
        SaveAllowed(false);
        GameModelProvider.GetGameModel().Population = population;
        var locked = typeof(GameStateController).GetField("SaveLoadLocked", BindingFlags.NonPublic | BindingFlags.Static);
        locked.SetValue(null, true);
        SaveAllowed(false);
        locked.SetValue(null, false);

        var saveLoad = Root<SaveLoadController>("SaveLoad");
        var slot = new SaveContext(new Save { Turn = 53, GameVersion = GlobalConfig.Instance.Version }) { IsUsed = true, Filename = "slot" };
        GameStateController.GameWasLoaded = false;
        Load(saveLoad, slot.save);
        Assert.True(EventDialogController.DialogController.UnlockFullVersion.activeSelf);
        Assert.False(GameStateController.GameWasLoaded);
        slot.save.Turn = 1;
        slot.save.GameVersion = "0.9";
        Load(saveLoad, slot.save);
        Assert.Equal(LocalizationManager.Get("ui_wrong_version_message_rollback", "0.9"), saveLoad.WrongVersionMessage.text);
        saveLoad.ConfirmWrongVersionButton.onClick.Invoke();
        Assert.False(GameStateController.GameWasLoaded);

        var data = GameModelProvider.SerializeGameModel();
        var foreign = data.Replace("\"$type\":\"Tech, Game\"", "\"$type\":\"System.Diagnostics.Process, System.Diagnostics.Process\"");
        Assert.NotEqual(data, foreign);
        Assert.Throws<JsonSerializationException>(() => GameModelProvider.IstantiateWith(foreign));
    }

    // A loaded task keeps its id, which its sources name: after a load from the Load panel the Egypt map shows a
    // controlled society's cell of a strategic level above 1, whose icons read the society task's source.
    [Fact]
    public void LoadedControlledSocietyCellShowsOnTheEgyptMap()
    {
        var cell = Play().Egypt.Cells.Values.First(c => c.HasSociety && c.StrategicImprovements.Any());
        if (!cell.IsExplored) cell.Explore();
        cell.SocietyContext.ControlType = SocietyControlType.Controlled;
        cell.StrategicImprovements.First().Level = 2;
        GameStateController.Quicksave();
        Load(Root<SaveLoadController>("SaveLoad"), GameStateController.GetSaveMap().First(s => s.Filename == GameStateController.QUICKSAVE_FILENAME));
        Loaded();
        Assert.Equal(0, Errors(() => { UnityEngine.Object.FindObjectOfType<GameController>().SwitchMap(); Frames(100); }));
    }

    // The cloud saves, from the cheat panel, go to the file server stand-in on this machine, named by GAME_FILE_SERVER:
    // the selected save goes up under its name; the download asks for the file "this_one" and stores nothing while
    // there is none.
    [Fact]
    public void SavesGoUpToTheFileServerAndComeBack()
    {
        // The requests run in real time beside the frames: a wait of 2000 frames leaves them some seconds.
        const string Cheat = "click CheatPanel1/ButtonPrefab(Clone)[", Download = "hold MobileCheats 100\n" + Cheat + "20]\nwait 2000\n",
            Upload = Cheat + "19]\nwait 2000\n", LoadList = "click Menu\nclick LoadButton\nscreen\n";
        var folder = NewFolder();
        var server = new FileServer(folder);
        Environment.SetEnvironmentVariable("GAME_FILE_SERVER", server.Address);
        try
        {
            var s = Run(NewFolder(), NewGame() + Save + Download + Upload + LoadList);
            Assert.DoesNotContain("SaveLoadPrefab(Clone)[1]", s[1]);
            File.Move(Directory.GetFiles(folder).Single(), Path.Combine(folder, "this_one"));
            s = Run(NewFolder(), NewGame() + Download + LoadList);
            Assert.Contains("SaveLoadPrefab(Clone) [clickable] \"Ruler |", s[1]);
        }
        finally { Environment.SetEnvironmentVariable("GAME_FILE_SERVER", null); server.Stop(); }
    }
}
