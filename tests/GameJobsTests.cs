using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// Jobs of a game run from the start as a person plays them: a new game (no tutorial), then the commands.
public class GameJobsTests
{

    // Two clicks on Turn within 3 seconds end one turn: the turn and the year move on once.
    [Fact]
    public void TurnButtonEndsOneTurn()
    {
        var screens = Play("click Turn\nclick Turn\nwait 300\nscreen\n");
        Assert.Contains("NextTurn/TurnText \"Turn 2\"", screens[1]);
        Assert.Contains("Stats/YearLabel \"Turn 2, 3695 BC\"", screens[1]);
    }

    [Fact]
    public void WorkersAreCreatedAndKilled()
    {
        var screens = Play("click AddWorkerButton\nscreen\nclick KillWorkerButton\nscreen\n");
        Assert.Contains("Stats/PopulationLabel \"2/10\"", screens[1]);
        Assert.Contains("Stats/PopulationLabel \"1/10\"", screens[2]);
    }

    // A notification's icon opens its event's dialog.
    [Fact]
    public void NotificationOpensItsEvent()
    {
        var screens = Play("click NotificationsView/ContentObject/EventIcon(Clone)/button\nscreen\n");
        Assert.Contains("Header \"tutorial_food_title\"", screens[1]);
    }

    // With the tutorial on, its first step holds the turn until workers are placed (its food tip comes with the next
    // step, not as the tip for players without the tutorial); off, there is no step.
    [Fact]
    public void TutorialStepsOnlyWhenOn()
    {
        var on = Play("click Turn\nscreen\n", tutorial: "Yes")[1];
        Assert.Contains("Buttons/Turn [button, locked] \"ui_bottom_end_turn_place_group\"", on);
        Assert.Contains("tutorial_place_workers_here", on);
        Assert.DoesNotContain("tutorial_food_title", on);
        var off = Play("screen\n")[1];
        Assert.Contains("Buttons/Turn [button] \"End turn\"", off);
        Assert.DoesNotContain("tutorial_", off.Replace("tutorial_food_title", ""));
    }

    // A tutorial game's steps come in order as the player does what each asks, the workers dragged: a worker on the
    // start cell, the turn; the worker moved to the cell to explore (with no worker free, the hidden deck takes it back
    // too); a worker made (the population becomes 2) and set to work; on turn 4, no tribe has built yet, an improvement
    // begun on the explored cell.
    [Fact]
    public void TutorialStepsComeInOrder()
    {
        var game = Begin(tutorial: true);
        Frames(1500);
        CloseDialogs();
        var (start, explore) = (game.City.Cells[Global.StartCell], game.City.Cells[Global.GetExploringCellForTutorial()]);
        var deck = UnityEngine.Object.FindObjectOfType<PopulationViewController>().FixedWorkerCards;
        bool Runs(string step) => game.Events[step].State == EventState.Run;
        void Turn() { UnityEngine.Object.FindObjectOfType<GameController>().Turn(); Frames(300); CloseDialogs(); }
        void Drag(GameObject from, CellContext to) { Program.Drag(from, to == null ? deck : View(to).gameObject); Frames(30); }
        Assert.True(Runs("Tutorial1PlaceWorker"));
        Drag(deck, start);
        Assert.True(Runs("Tutorial1EndTurn"));
        Turn();
        Assert.True(Runs("Tutorial2StartExploring"));
        Drag(View(start).workerView.gameObject, null);
        Assert.True(deck.activeSelf && start.WorkersCount == 0);
        Drag(deck, start);
        Drag(View(start).workerView.gameObject, explore);
        Assert.Equal((0, 1), (start.WorkersCount, explore.WorkersCount));
        Turn();
        Assert.True(Runs("Tutorial3PlaceWorker"));
        Click("AddWorkerButton");
        Assert.Equal(2, game.Population);
        Drag(deck, start);
        Turn();
        Assert.True(Runs("Tutorial4CreateWorker"));
        Drag(deck, explore);
        Assert.True(Use(explore, ImprovementsTaskTemplate.TaskName, "ability_houses_name"));
        Assert.True(Runs("Tutorial4ImprovementHint"));
    }

    // Past the demo turn an unpaid game ends in the demo dialog. Its first choice opens the unlock window: the unpaid
    // store leaves it open, and its close hides it. The second choice locks the turn button.
    [Fact]
    public void DemoEndsAfterTheDemoTurn()
    {
        var game = TestGame.Start();
        for (int i = 0; i < 300; i++) EngineLoop.RunFrame();
        game.Turn = 52;
        UnityEngine.Object.FindObjectOfType<GameController>().Turn();
        EngineLoop.RunFrame();
        Assert.NotEqual(EventState.Off, game.Events["GeneralDemo"].State);
        ((Events.GeneralDemo)game.Events["GeneralDemo"]).Choice1();
        Click("Buy");
        Assert.True(Shown("UnlockFullVersion"));
        Click("Close");
        Assert.False(Shown("UnlockFullVersion"));
        ((Events.GeneralDemo)game.Events["GeneralDemo"]).Choice2();
        EngineLoop.RunFrame();
        Assert.False(UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == "Turn").interactable);
    }
}
