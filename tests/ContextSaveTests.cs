/*
 * Checks that edits made through context objects reach the model GameModelProvider saves, and that
 * a silent task cancel skips the cancel event. The first test loads a model through the provider
 * from JSON written with full type names. It then wraps and edits the loaded model and saves and
 * reloads it to read the changes back.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class ContextSaveTests
{
    [Fact]
    public void ContextChangesAreInTheSavedGame()
    {
        var model = new GameModel { City = new Map(), Egypt = new Map() };
        model.City.Cells.Add(new Cell { ID = "MH01" });
        model.Resources.Add(new Resource { ID = "food" });
        GameModelProvider.IstantiateWith(JsonConvert.SerializeObject(model, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All }));
        // The provider's own instance must be re-read, because the save below serializes that
        // instance and not the local one.
        model = GameModelProvider.GetGameModel();

        var food = new ResourceContext(model.Resources[0]);
        var kept = new Source(Guid.NewGuid(), "events") { Production = 3 };
        var dropped = new Source(Guid.NewGuid(), "events");
        var production = food.Production;
        food.AddSource(kept);
        Assert.Equal(production + 3, food.Production); // an added source counts at once, past the totals read before
        food.AddSource(dropped);
        // Added and then removed, this source must leave no trace, so only the kept source's ID
        // may come back.
        food.RemoveSource(dropped.SourceID);
        new CellContext(model.City.Cells[0]).AddStrategicImprovementUpgrade(new StrategicImprovementUpgrade { Id = "up" });

        GameModelProvider.IstantiateWith(GameModelProvider.SerializeGameModel());
        var loaded = GameModelProvider.GetGameModel();

        Assert.Equal(new[] { kept.SourceID }, loaded.Resources[0].Sources.Select(s => s.SourceID));
        Assert.Equal("up", loaded.City.Cells[0].StrategicImprovementUpgrades.Single().Id);
    }

    [Fact]
    public void SilentCancelRunsNoCancelEvent()
    {
        var cell = TestGame.Start().City.Cells.Values.First();
        var cancelEvent = GameContext.Current.Events["RandomCorruptionResult"];
        // Each task gets complexity 1 and RandomCorruptionResult as its cancel event, so the
        // event's state shows whether a cancel fired it.
        CellTaskContext Task(string name)
        {
            cell.AddTask(new CellTask { Name = name, Complexity = 1, CancelEventId = cancelEvent.ID });
            return cell.FindTask(name);
        }

        cell.CancelTask(Task("task_a"), silentMode: true);
        Assert.False(cell.HasTask("task_a"));
        // A silent cancel still removes the task but must not put the cancel event into Waiting,
        // while the plain cancel below does.
        Assert.NotEqual(EventState.Waiting, cancelEvent.State);

        cell.CancelTask(Task("task_b"));
        Assert.Equal(EventState.Waiting, cancelEvent.State);
    }
}
