using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// Jobs of the map run from the start as a person plays them: a new game (no tutorial), then the commands.
public class MapJobsTests
{

    // A worker card dragged from the deck onto the start cell (one of five, drawn at random) works there and the
    // cell yields; dragged off, the worker is free again (a second worker is made first: the deck of none is hidden).
    [Fact]
    public void WorkerIsDraggedOntoACellAndOff()
    {
        string Drags(string format) => string.Concat(new[] { "MH02", "MH04", "MH12", "MH14", "MH16" }.Select(c => string.Format(format, c)));
        var screens = Play("click AddWorkerButton\n" + Drags("drag FixedWorkerCards {0}\n") + "screen\n" + Drags("drag {0}/RootCanvas/Worker2D FixedWorkerCards\n") + "screen\n");
        Assert.Contains("Population/FreeWorkersCount/TextLabel \"1\"", screens[1]);
        Assert.Contains("MapIconPrefab(Clone) [clickable] \"<color=#00ff00ff>+", screens[1]);
        Assert.Contains("Population/FreeWorkersCount/TextLabel \"2\"", screens[2]);
        Assert.DoesNotContain("<color=#00ff00ff>+", screens[2]);
    }

    // A worker dragged onto a neighbour's explore card explores it within three turns: the fog lifts (its
    // abilities show) and the worker comes back.
    [Fact]
    public void CellIsExplored()
    {
        int Explored(string screen) => Regex.Matches(screen, @"CellsContainer/(\w+)/RootCanvas/effectIconAreaViewGui").Select(m => m.Groups[1].Value).Distinct().Count();
        var screens = Play("screen\ndrag FixedWorkerCards ActiveEffectIconView\n" + string.Concat(Enumerable.Repeat("click Turn\nwait 300\n", 3)) + "screen\n");
        Assert.Equal(1, Explored(screens[1]));
        Assert.Equal(2, Explored(screens[2]));
        Assert.Contains("Population/FreeWorkersCount/TextLabel \"1\"", screens[2]);
    }

    // With the city explored (a cheat) the Map button unlocks; it shows the Egypt map's cells, and again the city's.
    [Fact]
    public void MapSwitchesToEgyptAndBack()
    {
        var screens = Play("screen\nhold MobileCheats 100\nclick CheatPanel1/ButtonPrefab(Clone)[8]\nwait 30\n"
            + string.Concat(Enumerable.Repeat("click auto_close_button\nwait 30\n", 3)) + "screen\nclick Map\nwait 300\nscreen\nclick Map\nwait 300\nscreen\n");
        Assert.Contains("Buttons/Map [button, locked]", screens[1]);
        Assert.Contains("Buttons/Map [button] ", screens[2]);
        Assert.Contains("CellsContainer/ED03/", screens[3]);
        Assert.DoesNotContain("CellsContainer/M", screens[3]);
        Assert.Contains("CellsContainer/MH", screens[4]);
        Assert.DoesNotContain("CellsContainer/E", screens[4]);
    }

    // A first dynasty tomb, once built, shows its concept art full screen; the close button hides it.
    [Fact]
    public void BuiltTombShowsItsStoryImage()
    {
        var game = TestGame.Start();
        var begin = LoaderController.Instance.GetComponentInChildren<Button>(true);
        for (int frame = 0; frame < 300 && !begin.interactable; frame++) EngineLoop.RunFrame();
        begin.onClick.Invoke();
        game.RunEvent("FirstDynastyPyramids");
        var quest = (Events.WonderQuest)game.Events["FirstDynastyPyramids"];
        var cell = game.City.Cells["MS02"];
        for (int frame = 0; frame < 300 && cell.FindTask(CreateWonderTaskTemplate.TaskName) == null; frame++) EngineLoop.RunFrame();
        cell.CancelTask(cell.FindTask(CreateWonderTaskTemplate.TaskName), silentMode: true);
        quest.CompleteCurrentWonderBase(new Events.CellSource { Cell = cell });
        game.RunEvent("AhaTombCompleted");
        var full = Object.FindObjectOfType<FullScreenController>();
        for (int frame = 0; frame < 3000 && !full.IsActive(); frame++)
        {
            EngineLoop.RunFrame();
            Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == "auto_close_button" && b.gameObject.activeInHierarchy)?.onClick.Invoke();
        }
        Assert.True(full.IsActive());
        Assert.Equal("concept_Tomb_Aha", full.GetComponentsInChildren<Image>(true).First(i => i.name == "image").sprite.name);
        Object.FindObjectsOfType<Button>().First(b => b.name == "FullScreenClose").onClick.Invoke();
        Assert.False(full.IsActive());
    }
}
