using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// Cell tasks as a person carries them out: a click on a task's card on the cell opens its ability icons, a
// first click on an icon shows its tooltip, a second one uses the ability.
public class CellTaskTests
{
    // A worker put on the cell (the start cell if none is given), explored first if it is not.
    static CellContext Worked(CellContext cell = null)
    {
        cell ??= GameContext.Current.City.Cells[Global.StartCell];
        if (!cell.IsExplored) cell.Explore();
        Frames(5);
        Assert.True(View(cell).AddWorker());
        Frames(5);
        return cell;
    }

    static void Turns(int n)
    {
        for (int i = 0; i < n; i++, Frames(200), CloseDialogs())
            Object.FindObjectOfType<GameController>().Turn();
    }

    static ResourceContext Resource(string id) => GameContext.Current.ResourcesContext[id];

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

    // On the Egypt map an expedition to a strategic resource (the map places them at random) starts from its card,
    // which opens on a friendly society's cell.
    [Fact]
    public void ExpeditionStartsFromTheResourceCard()
    {
        Play();
        Object.FindObjectOfType<GameController>().SwitchMap();
        Frames(400);
        CloseDialogs();
        var resource = Worked(Object.FindObjectsOfType<CellView>().Select(v => v.GetContext()).First(c => c != null
            && c.HasTask(ExploreStrategicResourceTaskTemplate.TaskName) && c.SocietyContext.PlayerRelationship().RelationshipId == "friendly"));
        Assert.True(Use(resource, ExploreStrategicResourceTaskTemplate.TaskName, "ability_expedition_name"));
        Assert.True(resource.HasTask("StrategicResourcesExpedition"));
    }

    // On the Egypt map the punt travel takes 10 turns and brings 50 luxury; the Byblos travel opens only after it.
    [Fact]
    public void TravelPaysAndOpensTheNextOne()
    {
        Play();
        Object.FindObjectOfType<GameController>().SwitchMap();
        Frames(400);
        CloseDialogs();
        var punt = Worked(GameContext.Current.Egypt.Cells["EW07"]);
        var byblos = Worked(GameContext.Current.Egypt.Cells["EW04"]);
        Assert.False(Use(byblos, "task_travels_name", "ability_travel_name"));
        Assert.False(byblos.HasTask("task_travel_progress_name"));

        Assert.True(Use(punt, "task_travels_name", "ability_travel_name"));
        var luxury = Resource("luxury").Count;
        Turns(10);
        Assert.False(punt.HasTask("task_travel_progress_name"));
        Assert.True(GameContext.Current.Travels["punt"].Completed);
        Assert.True(Resource("luxury").Count > luxury + 20);
        Assert.True(byblos.FindTask("task_travels_name").ActivatedAbilities.Single().CanActivate());
    }
}
