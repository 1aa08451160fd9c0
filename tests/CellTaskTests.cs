using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// Cell tasks as a person carries them out: a click on a task's card on the cell opens its ability icons, a
// first click on an icon shows its tooltip, a second one uses the ability.
public class CellTaskTests
{
    // A worker put on the cell (the start cell if none is given), explored first if it is not; one more is made if none is free.
    static CellContext Worked(CellContext cell = null)
    {
        cell ??= GameContext.Current.City.Cells[Global.StartCell];
        if (!cell.IsExplored) cell.Explore();
        if (GameContext.Current.BusyWorkers == GameContext.Current.Population) GameContext.Current.Population++;
        Frames(5);
        Assert.True(View(cell).AddWorker());
        Frames(5);
        return cell;
    }

    // Turns with the turn's random and society events held back, as the game holds them in a crisis: a test meets
    // only the events it starts.
    static void Turns(int n)
    {
        GameContext.Current.Events["Globals"].Set("RandomEventsBlocked", true);
        for (int i = 0; i < n; i++, Frames(200), CloseDialogs())
            Object.FindObjectOfType<GameController>().Turn();
    }

    static ResourceContext Resource(string id) => GameContext.Current.ResourcesContext[id];

    // Cursed lands, which the map may put on an Egypt cell, take the worker of a long task there: gone first.
    static CellContext Uncursed(CellContext cell)
    {
        var cursed = cell.FindTask("task_egypt_cursed_lands_name");
        if (cursed != null) cell.RemoveTask(cursed);
        return cell;
    }

    // Without a worker on the cell its cards show no ability icons. With one, houses cost 5 production a turn
    // for 2 turns; then 3 more people may live in the city. Demolished, the houses and their room go.
    [Fact]
    public void HousesAreBuiltFromTheImprovementsCardAndDemolished()
    {
        Play();
        Assert.Empty(View(GameContext.Current.City.Cells[Global.StartCell]).GetComponentsInChildren<AbilityIconView>(true));
        var cell = Worked();
        int limit = GameContext.Current.PopulationLimit;
        var production = Resource("production").Count;
        Assert.True(Use(cell, ImprovementsTaskTemplate.TaskName, "ability_houses_name"));
        Assert.Equal(0, cell.FindTask(ImprovementProgressTaskTemplate.TaskName).Progress);
        Turns(1);
        Assert.Equal(1, cell.FindTask(ImprovementProgressTaskTemplate.TaskName).Progress);
        Turns(1);
        Assert.True(cell.HasTask("houses"));
        Assert.True(Resource("production").Count < production - 10);
        Assert.Equal(limit + 3, GameContext.Current.PopulationLimit);

        Assert.True(Use(cell, "houses", "ability_demolish_houses_name"));
        Turns(1);
        Assert.False(cell.HasTask("houses"));
        Assert.Equal(limit, GameContext.Current.PopulationLimit);
    }

    // A lion: feeding costs food once and is then refused for a while, taming needs better relations, and a
    // hunt, whose chance grows each turn, ends it.
    [Fact]
    public void LionIsFedTamedOnlyWhenFriendlyAndHunted()
    {
        Play();
        var cell = Worked();
        TaskTemplate.CreateTaskFrom<LionTaskTemplate>(cell);
        Frames(5);
        var food = Resource("food").Count;
        Assert.True(Use(cell, LionTaskTemplate.TaskName, "ability_feed_animal_name"));
        Assert.Equal(food - 10, Resource("food").Count);
        Assert.False(cell.FindTask(LionTaskTemplate.TaskName).ActivatedAbilities.First(a => a.Name == "ability_feed_animal_name").CanShow());
        Assert.False(Use(cell, LionTaskTemplate.TaskName, "ability_domesticate_animal_name"));
        Assert.Equal(food - 10, Resource("food").Count);

        Assert.True(Use(cell, LionTaskTemplate.TaskName, "ability_attack_animal_name"));
        Assert.NotNull(cell.FindTask("task_attack_animal_name"));
        for (int i = 0; i < 12 && cell.HasTask(LionTaskTemplate.TaskName); i++) Turns(1);
        Assert.False(cell.HasTask(LionTaskTemplate.TaskName));
        Assert.False(cell.HasTask("task_attack_animal_name"));
    }

    // A sandstorm blows for a turn and buries the start hills under sand, which workers clear; the Sahara rains
    // fall at once.
    [Fact]
    public void SandstormBlowsForATurnAndLeavesSandToClearAndRainFalls()
    {
        Play();
        var cell = Worked();
        var storm = EffectController.Instance.GetComponentInChildren<ParticleSystem>();
        GameContext.Current.RunEvent("RandomSandstorm", cell);
        Frames(100);
        CloseDialogs();
        Assert.Equal(25, storm.emission.rateOverTime.constantMax);
        Assert.True(Use(cell, SandLandTaskTemplate.TaskName, "ability_sand_region_remove"));
        Assert.True(cell.HasTask("task_clear_sand_land_name"));
        Turns(1);
        Assert.Equal(0, storm.emission.rateOverTime.constantMax);

        GameContext.Current.RunEvent("RandomSaharaRains", cell);
        Frames(100);
        CloseDialogs();
        Assert.Equal(1, GameObject.FindGameObjectWithTag("WeatherEffects").GetComponentInChildren<DigitalRuby.RainMaker.RainScript2D>().RainIntensity);
    }

    // An earthquake shakes the camera for 6 seconds and ruins a built improvement; the cell's worker repairs it
    // in 2 turns.
    [Fact]
    public void EarthquakeRuinsAnImprovementThatTheWorkerRepairs()
    {
        Play();
        var cell = Worked();
        Use(cell, ImprovementsTaskTemplate.TaskName, "ability_cemetery_name");
        Turns(2);
        GameContext.Current.RunEvent("RandomEarthquake", cell);
        Frames(100);
        Assert.True(EffectController.Instance.earthquakeScript.enabled);
        CloseDialogs();
        Assert.False(EffectController.Instance.earthquakeScript.enabled);
        Assert.True(cell.HasTask("cemetery_ruined"));
        Assert.True(cell.HasTask("task_fix_ruined_improvement_name"));
        Resource("production").Count = 50;
        Turns(2);
        Assert.False(cell.HasTask("cemetery_ruined"));
        Assert.True(cell.HasTask("cemetery"));
    }

    // On the Egypt map an expedition to a strategic resource of a Delta society (the map places them at random), made
    // friendly, starts from its card; fed for its 10 turns, it brings the resource's yield and sets out again.
    [Fact]
    public void ExpeditionFromTheResourceCardBringsItsYield()
    {
        Play();
        Object.FindObjectOfType<GameController>().SwitchMap();
        Frames(400);
        CloseDialogs();
        var resource = Worked(Uncursed(Object.FindObjectsOfType<CellView>().Select(v => v.GetContext()).First(c => c != null && c.ID.StartsWith("ED")
            && c.ID.CompareTo("ED11") < 0 && c.HasTask(ExploreStrategicResourceTaskTemplate.TaskName) && !c.HasTask(UnrestTaskTemplate.TaskName))));
        resource.SocietyContext.PlayerRelationship().Level = 100;
        Frames(10);
        CloseDialogs(); // a first contact, if the cell was explored just now
        Assert.True(Use(resource, ExploreStrategicResourceTaskTemplate.TaskName, "ability_expedition_name"));
        Assert.True(resource.HasTask("StrategicResourcesExpedition"));
        var yield = GameContext.Current.GetResultForExpedition(resource);
        for (int i = 2; i < GameContext.Current.GetExpeditionDuration(); i++, Turns(1)) Resource("food").Count = 100;
        // What a plain turn and then the last turn add.
        var counts = new List<Dictionary<string, float>>();
        for (int i = 0; i < 3; i++)
        {
            if (i > 0) Turns(1);
            counts.Add(yield.ToDictionary(r => r.Key, r => Resource(r.Key).Count));
        }
        Assert.Contains(resource.ID, Global.GlobalsEvent.CompletedExpeditions);
        Assert.All(yield, r => Assert.True(counts[2][r.Key] - counts[1][r.Key] > counts[1][r.Key] - counts[0][r.Key] + r.Value / 2));
        Assert.Equal(0, resource.FindTask("StrategicResourcesExpedition").Progress);
    }

    // On the Egypt map the punt travel (its worker fed) takes 10 turns and its last brings 50 luxury; the Byblos travel opens only after it.
    [Fact]
    public void TravelPaysAndOpensTheNextOne()
    {
        Play();
        Object.FindObjectOfType<GameController>().SwitchMap();
        Frames(400);
        CloseDialogs();
        var punt = Worked(Uncursed(GameContext.Current.Egypt.Cells["EW07"]));
        var byblos = Worked(GameContext.Current.Egypt.Cells["EW04"]);
        Assert.False(Use(byblos, "task_travels_name", "ability_travel_name"));
        Assert.False(byblos.HasTask("task_travel_progress_name"));

        Assert.True(Use(punt, "task_travels_name", "ability_travel_name"));
        Assert.Equal(10, punt.FindTask("task_travel_progress_name").Complexity);
        float luxury = 0;
        for (int i = 0; i < 12 && punt.HasTask("task_travel_progress_name"); i++, Turns(1))
        {
            Resource("food").Count = 100;
            luxury = Resource("luxury").Count;
        }
        Assert.False(punt.HasTask("task_travel_progress_name"));
        Assert.True(GameContext.Current.Travels["punt"].Completed);
        Assert.True(Resource("luxury").Count > luxury + 20);
        Assert.True(byblos.FindTask("task_travels_name").ActivatedAbilities.Single().CanActivate());
    }

    static bool AnyCellHas(string task) => GameContext.Current.City.Cells.Values.Any(c => c.HasTask(task));

    // A lion worshipped: the worship grows relations by 3 a turn; with the best relations taming costs 10 food,
    // ends the worship and binds the lion for good (no feeding, no taming again), for more authority a turn.
    [Fact]
    public void LionIsWorshippedAndTamed()
    {
        Play();
        var cell = Worked();
        TaskTemplate.CreateTaskFrom<LionTaskTemplate>(cell);
        Frames(5);
        var lion = cell.FindTask(LionTaskTemplate.TaskName);
        var relation = lion.GetCharacteristic(CharacteristicType.Relationship);
        Assert.True(Use(cell, LionTaskTemplate.TaskName, "ability_worship_animal_name"));
        Turns(1);
        Assert.True(cell.HasTask("task_animal_worshipped_name"));
        Assert.Equal(System.Math.Min(100, relation + 3), lion.GetCharacteristic(CharacteristicType.Relationship));

        lion.SetCharacteristic(CharacteristicType.Relationship, 100);
        cell.NotifySubscribers();
        Frames(5);
        var food = Resource("food").Count;
        var authority = Resource("authority").Production;
        Assert.True(Use(cell, LionTaskTemplate.TaskName, "ability_domesticate_animal_name"));
        Assert.Equal(food - 10, Resource("food").Count);
        Assert.False(cell.HasTask("task_animal_worshipped_name"));
        Assert.True(lion.Endless && lion.Has().DomesticatedStateIn("domesticated_true"));
        Assert.Equal(new[] { "ability_attack_animal_name" }, lion.ActivatedAbilities.Where(a => a.CanShow()).Select(a => a.Name));
        Assert.True(Resource("authority").Production > authority);
    }

    // A fire on a built cell is fought by its worker, each turn with a chance to put it out; within the
    // firefighters' 30 turns at most every fire is out and the fight with it.
    [Fact]
    public void FireIsFoughtUntilItIsOut()
    {
        Play();
        var cell = Worked();
        Use(cell, ImprovementsTaskTemplate.TaskName, "ability_cemetery_name");
        Turns(2);
        GameContext.Current.RunEvent("RandomFire");
        Frames(100);
        CloseDialogs();
        var fire = GameContext.Current.City.Cells.Values.Single(c => c.HasTask(FireTaskTemplate.TaskName));
        if (fire != cell) Worked(fire);
        Assert.True(Use(fire, FireTaskTemplate.TaskName, "ability_fire_fight_name"));
        Assert.True(fire.HasTask("task_extinguish_fire_name"));
        for (int i = 0; i < 31 && AnyCellHas(FireTaskTemplate.TaskName); i++) Turns(1);
        Assert.False(AnyCellHas(FireTaskTemplate.TaskName));
        Assert.False(AnyCellHas("task_extinguish_fire_name"));
    }

    // An epidemic on a worked cell: a cure is set to work; quarantine costs the cell's worker and 2 people at once;
    // the epidemic then ends with no disease or cure left.
    [Fact]
    public void EpidemicIsCuredOrQuarantinedUntilItEnds()
    {
        Play();
        GameContext.Current.Population += 2; // the two lives the quarantine takes
        var cell = Worked();
        Use(cell, ImprovementsTaskTemplate.TaskName, "ability_cemetery_name");
        Turns(2);
        GameContext.Current.RunEvent("RandomEpidemic");
        Frames(100);
        CloseDialogs();
        var sick = GameContext.Current.City.Cells.Values.Single(c => c.HasTask("task_disease_name"));
        Assert.True(Use(sick, "task_disease_name", "ability_cure_epidemic"));
        Assert.True(sick.HasTask("task_cure_disease_name"));
        int population = GameContext.Current.Population;
        Assert.True(Use(sick, "task_disease_name", "ability_warrior_stand"));
        Assert.Equal(population - 2, GameContext.Current.Population);
        Assert.Equal(0, sick.WorkersCount);
        for (int i = 0; i < 20 && GameContext.Current.Events["RandomEpidemic"].IsRun; i++) Turns(1);
        Assert.False(AnyCellHas("task_disease_name"));
        Assert.False(AnyCellHas("task_cure_disease_name"));
    }

    // A cursed place is cleared by a worker in 4 turns; so is a swamp (where the map has one: it places them at
    // random), only once public works are known, leaving dry land.
    [Fact]
    public void SwampAndCursedPlaceAreClearedByWorkers()
    {
        Play();
        var swamp = GameContext.Current.City.Cells.Values.FirstOrDefault(c => c.HasTask(SwampTaskTemplate.TaskName));
        if (swamp != null)
        {
            Worked(swamp);
            Assert.False(Use(swamp, SwampTaskTemplate.TaskName, "ability_swamp_clear_name"));
            GameContext.Current.Techs["tech_public_works"].Explored = true;
            Frames(100);
            CloseDialogs();
            Assert.True(Use(swamp, SwampTaskTemplate.TaskName, "ability_swamp_clear_name"));
        }
        var cursed = Worked();
        TaskTemplate.CreateTaskFrom<CursedPlaceTaskTemplate>(cursed);
        Frames(5);
        Assert.True(Use(cursed, "task_cursedplace_name", "ability_clear_cursedplace_name"));
        Turns(3);
        Assert.True(cursed.HasTask("task_cursedplace_name") && swamp?.HasTask(SwampTaskTemplate.TaskName) != false);
        Turns(1);
        Assert.False(cursed.HasTask("task_cursedplace_name"));
        Assert.False(swamp?.HasTask(SwampTaskTemplate.TaskName) == true || swamp?.CellLandType.ID.Contains("swamp") == true);
    }

    // A drought cuts food production by 20 or 30% for 4 turns. Locusts, once a grain field is built, eat half the
    // food and (with little food) the field's worker.
    [Fact]
    public void DroughtCutsFoodForFourTurnsAndLocustsEatHalfTheFood()
    {
        Play();
        var food = Resource("food");
        var events = SourceType.GetByID("events");
        var buff = food.GetGlobalProdBuffForSource(events);
        GameContext.Current.RunEvent("RandomDrought");
        Frames(100);
        CloseDialogs();
        Assert.InRange(food.GetGlobalProdBuffForSource(events), buff * 0.69f, buff * 0.81f);
        Turns(4);
        Assert.Equal(buff, food.GetGlobalProdBuffForSource(events), 3);

        Assert.False(GameContext.Current.Events["RandomLocust"].CanWeStart());
        // A cell with no animal or cursed place on it, which would take the worker or ruin the field.
        var hazards = new[] { "lion", "hyenas", "hippo", "crocodile", "birds", "antelope", "urus", "fish", "cursedplace" }.Select(h => "task_" + h + "_name");
        var field = Worked(GameContext.Current.City.Cells.Values.First(c => !c.AssignedTasks.Any(t => hazards.Contains(t.Name))
            && c.FindTask(ImprovementsTaskTemplate.TaskName)?.ActivatedAbilities.Any(a => a.Name == "ability_field_grain_name" && a.CanShow()) == true));
        Assert.True(Use(field, ImprovementsTaskTemplate.TaskName, "ability_field_grain_name"));
        for (int i = 0; i < 8 && !field.HasTask("field_grain"); i++, Turns(1)) Resource("production").Count = food.Count = 50;
        Assert.True(field.HasTask("field_grain") && field.WorkersCount == 1);
        food.Count = 10;
        GameContext.Current.RunEvent("RandomLocust");
        Frames(100);
        CloseDialogs();
        Assert.Equal(5, food.Count);
        Assert.Equal(0, field.WorkersCount);
    }

    // The icon of a strategic improvement on the cell's building card clicked twice, as a player does.
    static void Upgrade(CellContext cell, StrategicImprovementContext improvement)
    {
        var card = View(cell).GetComponentsInChildren<EffectIconViewGui>().First(c => c.Icon.sprite?.name == "icon_building");
        Click(card.gameObject);
        if (!card.abilitiesRoot.GetComponentsInChildren<AbilityIconView>().Any()) Click(card.gameObject);
        var icon = card.abilitiesRoot.GetComponentsInChildren<AbilityIconView>()[cell.StrategicImprovements.ToList().IndexOf(improvement)];
        Click(icon.gameObject);
        Click(icon.gameObject);
    }

    // On the Egypt map settlements on a controlled society's strategic-resource cell (given the improvements'
    // group, which the map gives only some cells) take a worker 3 turns and production by the cell's land;
    // built, they raise every improvement of the cell a level and the population limit by 1.
    [Fact]
    public void SettlementsAreBuiltOnAControlledSocietysCell()
    {
        Play();
        Object.FindObjectOfType<GameController>().SwitchMap();
        Frames(400);
        CloseDialogs();
        var cell = GameContext.Current.Egypt.Cells.Values.First(c => c.HasSociety && c.HasTask(ExploreStrategicResourceTaskTemplate.TaskName)
            && !c.HasTask(UnrestTaskTemplate.TaskName) && c.StrategicImprovements.Any(i => i.Id == "settlements"));
        if (!cell.HasTask(EgyptImprovementGroup.TaskName)) TaskTemplate.CreateTaskFrom<EgyptImprovementGroup>(cell);
        cell.SocietyContext.ControlType = SocietyControlType.Controlled;
        Worked(cell);
        var settlements = cell.StrategicImprovements.First(i => i.Id == "settlements");
        int limit = GameContext.Current.PopulationLimit;
        var levels = cell.StrategicImprovements.Select(i => i.Level + 1).ToList();
        Upgrade(cell, settlements);
        var task = cell.FindTask("UpgradeStrategicImprovement");
        Assert.Equal(3, task.Complexity);
        Assert.True(task.Prices["production"] <= -10);
        for (int i = 0; i < 3; i++, Turns(1)) Resource("production").Count = 1000;
        Assert.False(cell.HasTask("UpgradeStrategicImprovement"));
        Assert.True(settlements.Builded);
        Assert.Equal(levels, cell.StrategicImprovements.Select(i => i.Level));
        Assert.Equal(limit + 1, GameContext.Current.PopulationLimit);
    }

    // In micromanagement construction the built houses' card offers the upgrades houses open: workshop waits for
    // its tech; advanced planning costs 10 production a turn for 4 turns and adds culture, the houses kept.
    [Fact]
    public void HousesAreUpgradedInMicromanagementConstruction()
    {
        Play();
        GameContext.Current.GameParams["micromanagement_construction"].Selected = true;
        foreach (var i in Config.LoadImprovements("_micromanagement_construction")) GameContext.Current.Improvements[i.Id] = i;
        var cell = Worked();
        Assert.True(Use(cell, ImprovementsTaskTemplate.TaskName, "ability_houses_name"));
        for (int i = 0; i < 2; i++, Turns(1)) Resource("production").Count = 100;
        Assert.False(Use(cell, "houses", "ability_workshop_name"));
        Assert.False(cell.HasTask(ImprovementProgressTaskTemplate.TaskName));
        var culture = Resource("culture").Production;
        Assert.True(Use(cell, "houses", "ability_advanced_planning_name"));
        var progress = cell.FindTask(ImprovementProgressTaskTemplate.TaskName);
        Assert.Equal(-10, progress.Prices["production"]);
        for (int i = 0; i < 3; i++, Turns(1)) Resource("production").Count = 100;
        Assert.Equal(3, progress.Progress);
        Turns(1);
        Assert.True(cell.HasTask("advanced_planning") && cell.HasTask("houses"));
        Assert.True(Resource("culture").Production > culture);
    }
}
