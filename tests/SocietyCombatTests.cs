using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestGame;

// Jobs of societies and combat, played in-process through the start's console device: a new game past its
// opening dialogs, the first society of the city map in sight and a worker on its origin cell.
public class SocietyCombatTests
{
    static readonly MethodInfo Command = typeof(Scenes).Assembly.GetType("Program").GetMethod("Command", BindingFlags.NonPublic | BindingFlags.Static);

    static string Do(string line)
    {
        string printed = "";
        try { printed = (string)Command.Invoke(null, new object[] { line }); }
        catch (TargetInvocationException e) when (e.InnerException is ArgumentException) { } // nothing there to click
        Frames(5);
        return printed;
    }

    static (GameContext, SocietyContext, CellContext) Game()
    {
        var game = Play();
        var society = game.Societies.Values.First(s => s.IsOnCityMap && !s.PlayerSociety);
        var cell = society.GetSocietyOriginCell();
        cell.Explore();
        Frames(30);
        Do("click auto_close_button"); // the first contact
        cell.AddWorker();
        Frames(10);
        return (game, society, cell);
    }

    static void EndTurn()
    {
        Do("click auto_close_button");
        Do("click Turn");
        Do("click Turn");
        Frames(300);
    }

    // Turns end till the given one (a dialog that comes up may hold a turn back).
    static void TurnTo(int turn)
    {
        for (int i = 0; i < 20 && GameContext.Current.Turn < turn; i++, CloseDialogs()) EndTurn();
    }

    static string WaitFor(string text, int frames = 3000)
    {
        var screen = Do("screen");
        for (int i = 0; i < frames && !screen.Contains(text); i += 30) { Frames(25); screen = Do("screen"); }
        return screen;
    }

    // Improving relations puts a negotiator on the society's cell; each turn the relation grows.
    [Fact]
    public void ImprovingRelationsRaisesTheRelationEachTurn()
    {
        var (_, society, cell) = Game();
        Use(cell, CreateSocietyTaskTemplate.TaskName, "ability_improve_relation_society_name");
        Assert.Equal("task_improve_society_relation_name", cell.ActiveEffectTask.Name);
        var level = society.PlayerRelationship().Level;
        EndTurn();
        Assert.True(society.PlayerRelationship().Level > level);
    }

    // A raid by the player ends in a battle: the stance buttons swap, the fight ends in its choices, relations drop.
    [Fact]
    public void PlayersRaidEndsInABattleAndItsChoices()
    {
        var (_, society, cell) = Game();
        Use(cell, CreateSocietyTaskTemplate.TaskName, "ability_raid_society_name");
        Assert.Equal("task_raid_society_name", cell.ActiveEffectTask.Name);
        for (int turn = 0; turn < 5 && !Do("screen").Contains("ui_combat_action_start_fight_text"); turn++) EndTurn();
        var level = society.PlayerRelationship().Level;
        Do("click warLayout(Clone)/ButtonsGroup/ButtonPrefab(Clone)[0]");
        var stance = Do("screen").Contains("BattleActionButtonPrefab(Clone)[0] [button, locked]") ? 1 : 0;
        Do("click BattleActionButtonPrefab(Clone)[" + stance + "]");
        Assert.Contains("BattleActionButtonPrefab(Clone)[" + stance + "] [button, locked]", Do("screen"));
        var result = WaitFor("ButtonsGroup/ButtonPrefab(Clone)[1]");
        Assert.DoesNotContain("BattleActionButtonPrefab", result);
        Assert.Equal(Math.Max(level - 40, 0), society.PlayerRelationship().Level, 3);
        Do("click warLayout(Clone)/ButtonsGroup/ButtonPrefab(Clone)[0]");
        Assert.DoesNotContain("warLayout", Do("screen"));
    }

    // A society raids a player's cell: the attack waits its turns, then the player defends it in a battle.
    [Fact]
    public void SocietysRaidOnThePlayerEndsInADefence()
    {
        var (game, society, _) = Game();
        var target = game.City.Cells[Global.StartCell];
        target.AddWorker();
        society.PlayerRelationship().Level = 5;
        game.SocietyFirstContactedTurn = -20;
        var raid = (Events.SocietyRaidPlayer)game.Events["SocietyRaidPlayer"];
        raid.AttackingSociety = society;
        raid.TargetCell = target;
        game.RunEvent("SocietyRaidPlayer");
        Assert.Contains("task_cell_under_society_attack_dialog_header", WaitFor("task_cell_under_society_attack_dialog_header", 60));
        Assert.NotNull(target.FindTask(CellUnderSocietyAttack.TaskName));
        for (int turn = 0; turn < 7 && !Do("screen").Contains("ui_combat_action_start_fight_text"); turn++) EndTurn();
        Assert.Contains("EventDialog/CloseButton [button, locked]", Do("screen"));
        Do("click warLayout(Clone)/ButtonsGroup/ButtonPrefab(Clone)[0]");
        Assert.DoesNotContain("BattleActionButtonPrefab", WaitFor("ButtonsGroup/ButtonPrefab(Clone)[1]"));
        Assert.Null(target.FindTask(CellUnderSocietyAttack.TaskName));
    }

    // The rules of a battle the player starts: a far larger side wins and the loser's army falls (a won raid
    // can devastate the society); a retreat before the fight costs nothing.
    [Theory]
    [InlineData(500, 10, CombatResult.PlayerWin)]
    [InlineData(1, 500, CombatResult.PlayerLose)]
    [InlineData(20, 20, CombatResult.PlayerRetreatBeforeBattle)]
    public void BattleRules(int army, int enemy, CombatResult expected)
    {
        var (game, society, cell) = Game();
        game.ResourcesContext["army"].Count = army;
        society.Army = enemy;
        CombatResult? result = null;
        SocietyController.Instance.PlayerAttackSociety(cell, "raid", r => result = r);
        WaitFor("ui_combat_action_start_fight_text", 300);
        if (expected == CombatResult.PlayerRetreatBeforeBattle)
        {
            Do("click warLayout(Clone)/ButtonsGroup/ButtonPrefab(Clone)[2]");
            Assert.DoesNotContain("warLayout", Do("screen"));
            Assert.Equal((army, enemy), (game.Army, society.Army));
            return;
        }
        Do("click warLayout(Clone)/ButtonsGroup/ButtonPrefab(Clone)[0]");
        WaitFor("ButtonsGroup/ButtonPrefab(Clone)[1]");
        Assert.Equal(expected, result);
        Assert.True(expected == CombatResult.PlayerWin ? society.Army < enemy : game.Army < army);
        if (expected != CombatResult.PlayerWin) return;
        var modifier = society.PopulationModifier;
        Do("click warLayout(Clone)/ButtonsGroup/ButtonPrefab(Clone)[0]"); // devastate: the society's growth falls by a fifth
        Assert.Equal(modifier - 0.2f, society.PopulationModifier, 3);
    }

    // Once Memphis's nom is united the Egypt map's tribes count for a turn's society events. A ban by an explored
    // tribe that is not friendly cuts relations by 10 and refuses diplomacy till its 20 to 40 turns run out.
    [Fact]
    public void SocietyBanRefusesDiplomacyTillItRunsOut()
    {
        var game = Play();
        game.RunEvent("UniteHierakonpolis");
        var cell = game.Egypt.Cells.Values.First(c => c.HasSociety && !SocietyController.IsUniqueCult(c.SocietyContext.CultId) && !c.SocietyContext.NonColonized
            && c.SocietyContext.ControlType == SocietyControlType.Independent && c.SocietyContext.PlayerRelationship().RelationshipId != "friendly");
        cell.Explore();
        CloseDialogs();
        var society = cell.SocietyContext;
        var level = society.PlayerRelationship().Level;
        var improve = cell.FindTask(CreateSocietyTaskTemplate.TaskName).ActivatedAbilities.First(a => a.Name == "ability_improve_relation_society_name");
        Assert.True(game.Events["SocietyBan"].CanWeStart());
        game.RunEvent("SocietyBan"); // as the turn's society events run it once it can start
        Assert.Contains("event_society_ban_title", WaitFor("event_society_ban_title", 300));
        Assert.Equal(Math.Max(level - 10, 0), society.PlayerRelationship().Level, 3);
        Assert.False(improve.CanActivate());
        var ban = cell.FindTask(SocietyBanTaskTemplate.TaskName);
        ban.Progress = ban.Complexity - 1; // its last turn
        TurnTo(game.Turn + 1);
        Assert.Null(cell.FindTask(SocietyBanTaskTemplate.TaskName));
        Assert.True(improve.CanActivate());
        Assert.Contains("event_society_ban_ended", Do("screen"));
    }

    // With Memphis's nom united a worker colonises a tribe of the Egypt map that was never colonised (a map may have
    // none: a new game then): after 3 turns and the cell's threat level the tribe is the player's, at the best relation.
    [Fact]
    public void ColonisingMakesAnUncolonisedTribeThePlayers()
    {
        var game = Play();
        while (!game.Societies.Values.Any(s => s.NonColonized)) game = Play();
        game.RunEvent("UniteHierakonpolis");
        UnityEngine.Object.FindObjectOfType<GameController>().SwitchMap();
        Frames(400);
        CloseDialogs();
        var cell = game.Egypt.Cells.Values.First(c => c.HasSociety && c.SocietyContext.NonColonized);
        var society = cell.SocietyContext;
        cell.Explore();
        CloseDialogs();
        Assert.True(View(cell).AddWorker());
        Frames(10);
        Use(cell, CreateSocietyTaskTemplate.TaskName, "ability_society_colonize");
        var end = game.Turn + ColonizeSocietyTaskTemplate.GetDuration(cell);
        TurnTo(end - 1);
        Assert.True(society.NonColonized);
        TurnTo(end);
        Assert.Equal((false, SocietyControlType.Controlled, 100f), (society.NonColonized, society.ControlType, society.PlayerRelationship().Level));
    }
}
