/*
 * Tests the wonder quest flow. A two-tomb quest on cell MS02 is built wonder by wonder, and the
 * second test leaves the real FirstDynastyPyramids quest unbuilt until its turns run out. The
 * first test cancels each wonder task silently and completes the wonder by hand. It checks that
 * the quest is not ended until every tomb is built, and that ending it pays the reward.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WonderQuestFlowTests
{
    class TwoTombs : Events.WonderQuest
    {
        public override void Begin()
        {
            // Both tombs are placed on cell MS02, the cell the test later reads tasks from.
            _pyramids = new Dictionary<string, string[]> { { "Tomb_Aha", new[] { "MS02", "" } }, { "Tomb_Djer", new[] { "MS02", "" } } };
            _reward = new[] { "event_wonder_reward_1", "10", "maat" };
            Duration = 10;
            // The fields must be set before CreatePyramidTask, which the test expects to leave a
            // wonder task on the cell.
            CreatePyramidTask();
        }
    }

    [Fact]
    public void QuestStartsEachWonderWhenTheLastIsBuiltAndPaysWhenAllAre()
    {
        TestGame.Start();
        var cell = GameContext.Current.City.Cells["MS02"];
        var maat = GameContext.Current.ResourcesContext[Consts.Resource.IconToResource["maat"]];
        var quest = new TwoTombs();
        quest.InitEvent();
        quest.DoBegin();

        void Build(string tomb)
        {
            Assert.Equal(tomb, quest.CurrentWonder.Id);
            Assert.NotNull(cell.FindTask(CreateWonderTaskTemplate.TaskName));
            // The wonder task is cancelled silently so no cancel event runs, and completion is
            // then called directly with the cell as its source.
            cell.CancelTask(cell.FindTask(CreateWonderTaskTemplate.TaskName), silentMode: true);
            quest.CompleteCurrentWonderBase(new Events.CellSource { Cell = cell });
            Assert.True(cell.HasTask(tomb));
            Assert.Equal(tomb, quest.FindCompletedWonder(tomb).Id);
        }

        Build("Tomb_Aha");
        Assert.False(quest.IsEnded());
        // Build asserts on CurrentWonder, so the quest must move on to Tomb_Djer before the second
        // build.
        quest.BeginNextWonder();
        var before = maat.Count;
        Build("Tomb_Djer");
        Assert.True(quest.IsEnded());
        quest.DoEnd();
        // The expected gain of 20 is the reward's 10 times the two tombs.
        Assert.Equal(before + 20, maat.Count);
    }

    // Left unbuilt, a quest fails when its turns run out: its wonder task on the cell goes.
    [Fact]
    public void UnbuiltQuestFailsWhenItsTurnsRunOut()
    {
        var game = TestGame.Play();
        game.RunEvent("FirstDynastyPyramids");
        TestGame.CloseDialogs();
        var quest = game.Events["FirstDynastyPyramids"];
        // Shortening the duration to 2 lets two turns use up the quest's time.
        quest.Duration = 2;
        // After each turn, the loop lets 200 frames pass and then closes any dialogs the turn
        // opened.
        for (int i = 0; i < 2; i++, TestGame.Frames(200), TestGame.CloseDialogs())
            Object.FindObjectOfType<GameController>().Turn();
        Assert.True(quest.Finished);
        Assert.Null(game.City.Cells["MS02"].FindTask(CreateWonderTaskTemplate.TaskName));
    }
}
