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

    // A society, long met and at a poor relation, attacks the player's cell through the event the turn's society events
    // start; the cell's warning comes up.
    static void SocietyAttacks(GameContext game, SocietyContext society, CellContext target, string eventId)
    {
        society.PlayerRelationship().Level = 5;
        game.SocietyFirstContactedTurn = -20;
        game.Events[eventId].Set("AttackingSocietyId", society.SocietyId);
        game.Events[eventId].Set("TargetCellId", target.ID);
        game.RunEvent(eventId);
        Assert.Contains("task_cell_under_society_attack_dialog_header", WaitFor("task_cell_under_society_attack_dialog_header", 60));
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

    // The other societies' warriors, on the card of a cell they raid, are shown with their own people's skeletons, and
    // libyan workers at each activity of the data with theirs.
    [Fact]
    public void OtherPeoplesWarriorsHaveTheirOwnSkeletons()
    {
        var game = TestGame.Start();
        Assert.Contains(game.Societies.Values, s => !s.PlayerSociety && s.RaceId == "egyptians");
        foreach (var society in game.Societies.Values.Where(s => !s.PlayerSociety))
            Assert.Equal("work_man_warrior_" + society.RaceId, society.WarrionAnimationId());
        Assert.All(game.SocietyActivities.Values, a => Assert.NotNull(WorkerAnimationController.GetSkeletonData(a.WorkerAnimationId + "_libyan")));
    }

    // A society raids a player's cell: the attack waits its turns, then the player defends it in a battle.
    [Fact]
    public void SocietysRaidOnThePlayerEndsInADefence()
    {
        var (game, society, _) = Game();
        var target = game.City.Cells[Global.StartCell];
        target.AddWorker();
        SocietyAttacks(game, society, target, "SocietyRaidPlayer");
        Assert.NotNull(target.FindTask(CellUnderSocietyAttack.TaskName));
        for (int turn = 0; turn < 7 && !Do("screen").Contains("ui_combat_action_start_fight_text"); turn++) EndTurn();
        Assert.Contains("EventDialog/CloseButton [button, locked]", Do("screen"));
        Do("click warLayout(Clone)/ButtonsGroup/ButtonPrefab(Clone)[0]");
        Assert.DoesNotContain("BattleActionButtonPrefab", WaitFor("ButtonsGroup/ButtonPrefab(Clone)[1]"));
        Assert.Null(target.FindTask(CellUnderSocietyAttack.TaskName));
    }

    // Seth's scare of a raid on the player's cell, as the attack's ability starts it, keeps its text across a load.
    [Fact]
    public void SethsScareOfARaidKeepsItsTextAcrossALoad()
    {
        var (game, society, _) = Game();
        var target = game.City.Cells[Global.StartCell];
        target.AddWorker();
        SocietyAttacks(game, society, target, "SocietyRaidPlayer");
        TaskTemplate.CreateTaskFrom(new ScareEnemyWithSethTaskTemplate(society, "raid", target), target);
        game.RestoreCellTasks();
        Assert.StartsWith("ability_scare_seth_society_active_text", target.FindTask(ScareEnemyWithSethTaskTemplate.TaskName).DynamicText);
    }

    // A toll war given up hands its payee to the tribute, which takes a tenth of food, production and luxury till its
    // turns run out, then stops, even when the payee is gone from the map by then.
    [Fact]
    public void TributeStopsWhenItsPayeeIsGone()
    {
        var (game, society, _) = Game();
        var tribute = (Events.TributePayment)game.Events["TributePayment"];
        tribute.PayToSociety = society;
        game.RunEvent("TributePayment");
        WaitFor("event_tributePayment_started_dialog_header");
        SocietyController.Instance.RemoveSociety(society.SocietyId);
        tribute.Duration = 1;
        EndTurn();
        Assert.All(new[] { "food", "production", "luxury" }, r => Assert.Null(game.ResourcesContext[r].GetSourceById(tribute.ModelID)));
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
        WaitFor("ui_combat_action_start_fight_text");
        if (expected == CombatResult.PlayerRetreatBeforeBattle)
        {
            Do("click warLayout(Clone)/ButtonsGroup/ButtonPrefab(Clone)[2]");
            Assert.DoesNotContain("warLayout", Do("screen"));
            Assert.Equal((army, enemy), (game.Army, society.Army));
            return;
        }
        Do("click warLayout(Clone)/ButtonsGroup/ButtonPrefab(Clone)[0]");
        WaitFor("EventDialog/CloseButton [button, locked]"); // the fight's end: its choices, or a close button
        Assert.Equal(expected, result);
        Assert.True(expected == CombatResult.PlayerWin ? society.Army < enemy : game.Army < army);
        if (expected != CombatResult.PlayerWin) return;
        var modifier = society.PopulationModifier;
        Do("click warLayout(Clone)/ButtonsGroup/ButtonPrefab(Clone)[0]"); // devastate: the society's growth falls by a fifth
        Assert.Equal(modifier - 0.2f, society.PopulationModifier, 3);
    }

    // Once Memphis's nom is united the Egypt map's tribes count for a turn's society events. A ban by an explored
    // tribe that is not friendly cuts relations by 10, bans each of its cells and refuses diplomacy till its 20 to 40
    // turns run out.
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
        Assert.Contains("event_society_ban_title", WaitFor("event_society_ban_title")); // each cell's hidden ban icon is waited for
        Assert.All(society.GetSocietyCells(), c => Assert.NotNull(c.FindTask(SocietyBanTaskTemplate.TaskName)));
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

    static float Income(string source) => new[] { "food", "production", "luxury" }.Sum(r => GameContext.Current.ResourcesContext[r].GetProductivityForSource(source));

    // Trade with a tribe that is not hostile: a share of its cell's yield comes in as trade and the relation grows each
    // turn. At the best relation patronage rolls each turn (its odds growing) till the tribe is dependent: the worker
    // comes home, a dialog tells of it and the tribe's cells pay a tribute share of their yield.
    [Fact]
    public void TradeThenPatronageMakesTheTribeDependent()
    {
        var (game, society, cell) = Game();
        society.PlayerRelationship().Level = 50;
        Frames(5);
        Use(cell, CreateSocietyTaskTemplate.TaskName, "ability_trade_society_name");
        Assert.Equal(TradeSocietyTaskTemplate.TaskName, cell.ActiveEffectTask.Name);
        Assert.True(Income("trading") > 0);
        EndTurn();
        Assert.True(society.PlayerRelationship().Level > 50);
        society.PlayerRelationship().Level = 100;
        Frames(5);
        Use(cell, CreateSocietyTaskTemplate.TaskName, "ability_patronize_society_name");
        Assert.Equal(PatronizeSocietyTaskTemplate.TaskName, cell.ActiveEffectTask.Name);
        for (int i = 0; i < 25 && society.ControlType == SocietyControlType.Independent; i++) EndTurn();
        Assert.Equal(SocietyControlType.Dependent, society.ControlType);
        Assert.Contains("ability_patronize_society_dialog_header", WaitFor("ability_patronize_society_dialog_header", 300));
        Assert.Equal((0, 0f, SocietyController.DependentSocietyDues), (cell.WorkersCount, Income("trading"), SocietyController.GetSocietyTaxesModifier(cell)));
    }

    // At the best relation, with chiefdoms known, a worker asks the tribe to join (the roll's odds made sure): next turn
    // the tribe is gone, its land is the player's and a new worker tends it.
    [Fact]
    public void JoiningMakesTheTribesLandThePlayers()
    {
        var (game, society, cell) = Game();
        game.Techs["tech_chiefdoms"].Explored = true;
        society.PlayerRelationship().Level = 100;
        var population = game.Population;
        Frames(5);
        Use(cell, CreateSocietyTaskTemplate.TaskName, "ability_join_society_name");
        cell.FindTask(JoinSocietyTaskTemplate.TaskName).Task.TemplateSourceState.Variables["_joinPossibilityIncrementTotal"] = 100f;
        EndTurn();
        Assert.Contains("dialogue_join_society_header", WaitFor("dialogue_join_society_header", 300));
        Assert.False(game.Societies.ContainsKey(society.SocietyId));
        Assert.Equal((false, population + 1, 1), (cell.HasSociety, game.Population, cell.WorkersCount));
    }

    // Annexing (with chiefdoms known) or subjugating a tribe's origin takes the task's turns, then a battle; a won one
    // costs 50 relation and takes the tribe: annexed, it is gone and its land is the player's; subjugated, it is
    // dependent and pays a tribute share.
    [Theory]
    [InlineData("ability_annexation_society_name")]
    [InlineData("ability_subjugation_society_name")]
    public void AWonAnnexationOrSubjugationTakesTheTribe(string ability)
    {
        var (game, society, cell) = Game();
        game.Techs["tech_chiefdoms"].Explored = true;
        game.ResourcesContext["army"].Count = 500;
        society.Army = 10;
        var level = society.PlayerRelationship().Level;
        Frames(5);
        Use(cell, CreateSocietyTaskTemplate.TaskName, ability);
        Assert.Equal(ability.Replace("ability_", "task_"), cell.ActiveEffectTask.Name);
        for (int turn = 0; turn < 6 && !Do("screen").Contains("ui_combat_action_start_fight_text"); turn++) EndTurn();
        Do("click warLayout(Clone)/ButtonsGroup/ButtonPrefab(Clone)[0]");
        WaitFor("ui_combat_action_release_text");
        Assert.Equal(Math.Max(level - 50, 0), society.PlayerRelationship().Level, 3);
        if (ability == "ability_annexation_society_name")
            Assert.Equal((false, false), (game.Societies.ContainsKey(society.SocietyId), cell.HasSociety));
        else
            Assert.Equal((SocietyControlType.Dependent, SocietyController.DependentSocietyDues), (society.ControlType, SocietyController.GetSocietyTaxesModifier(cell)));
    }

    // A society's annexation of a player's cell waits its turns, then a battle; lost, the worker is gone and the cell is
    // the society's.
    [Fact]
    public void SocietysAnnexationTakesTheCellWhenTheDefenceIsLost()
    {
        var (game, society, _) = Game();
        game.Population++;
        var target = game.GetConnectedCells(Global.StartCell, 1).Select(x => game.City.Cells[x.Key]).First(c => !c.HasSociety && c.ID != Global.StartCell && c.Capacity > 0);
        target.Explore();
        CloseDialogs();
        Assert.True(target.AddWorker());
        game.ResourcesContext["army"].Count = 1;
        society.Army = 500;
        SocietyAttacks(game, society, target, "SocietyAnnexationPlayer");
        for (int turn = 0; turn < 7 && !Do("screen").Contains("ui_combat_action_start_fight_text"); turn++) EndTurn();
        Do("click warLayout(Clone)/ButtonsGroup/ButtonPrefab(Clone)[0]");
        WaitFor("ui_combat_lose");
        Assert.Equal((society.SocietyId, 0), (target.SocietyId, target.WorkersCount));
    }

    // Enemy unions run from the cheat panel (the turn's society events draw none). With the Egypt map open and its
    // rival tribes brought in sight, a union forms of them, its task on each member's cells; it grows by the tribes seen later
    // while it is weaker than the player.
    [Fact]
    public void EnemyUnionFormsAndGrows()
    {
        var game = Play();
        game.RunEvent("UniteHierakonpolis");
        var tribes = game.Societies.Values.Where(s => !s.IsOnCityMap && !s.NonColonized && s.ControlType == SocietyControlType.Independent
            && !SocietyController.IsUniqueCult(s.CultId) && s.PlayerRelationship().RelationshipId != "friendly" && s.SocietyId != "horus"
            && !s.GetSocietyOriginCell().IsExplored).ToList();
        void Explore(System.Collections.Generic.IEnumerable<SocietyContext> some) { foreach (var tribe in some) tribe.GetSocietyOriginCell().Explore(); CloseDialogs(); }
        Explore(tribes.Take(2));
        var army = game.ResourcesContext["army"];
        army.Count = 100000;
        var controller = SocietyController.Instance;
        Do("hold MobileCheats 100");
        Do("click CheatPanel1/ButtonPrefab(Clone)[21]");
        var union = controller.GetEnemyUnion();
        Assert.True(union.Count > 1);
        Assert.All(union, s => Assert.True(s.GetSocietyOriginCell().HasTask(EnemyUnionTaskTemplate.TaskName)));
        CloseDialogs();
        Explore(tribes.Skip(2));
        Do("click CheatPanel1/ButtonPrefab(Clone)[22]");
        Assert.True(controller.GetEnemyUnion().Count > union.Count);
    }
}
