using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// Jobs of technologies, gods, wonders and buildings, played in the start's "Game Scene" as a person clicks.
public class TechCultWonderTests
{
    // A tech is refused while its price is not there, then researched: the price paid, its event run.
    [Fact]
    public void TechIsResearchedWhenPaidFor()
    {
        var game = Play();
        var culture = game.ResourcesContext["culture"];
        var tech = game.Techs["tech_permanent_settlements"];
        culture.Count = 5;
        Click("Techs");
        var view = Object.FindObjectsOfType<TechView>().First(v => v.GetContext() == tech).gameObject;
        Click(view);
        Click("ResearchButton");
        Assert.False(tech.Explored);
        culture.Count = 25;
        Click(view);
        Click("ResearchButton");
        Assert.True(tech.Explored);
        Assert.Equal(15, culture.Count);
        Assert.NotEqual(EventState.Off, game.Events[tech.EventId].State);
    }

    // The tech screen opens on the first tech the player can pay for, far along the tree: its cards move with it to its column.
    [Fact]
    public void TechScreenOpensOnTheFirstTechThatCanBeResearched()
    {
        var game = Play();
        foreach (var tech in game.Techs.Values.Where(t => t.X < 23 && t.Level == 0)) tech.Explored = true;
        CloseDialogs();
        game.ResourcesContext["culture"].Count = 100000;
        Click("Techs");
        Frames(120);
        Assert.Contains(Object.FindObjectsOfType<TechView>(), v => v.GetContext().X == 23);
    }

    // A jump of the tree's scroll bar to its end, in one move, brings the cards to every column then in view.
    [Fact]
    public void ScrollBarJumpShowsACardInEveryColumnInView()
    {
        Play();
        CloseDialogs();
        Click("Techs");
        Frames(30);
        var scroll = Object.FindObjectOfType<TechController>().TechScrollRect;
        scroll.horizontalNormalizedPosition = 1;
        Frames(5);
        float left = -scroll.content.anchoredPosition.x, width = ((RectTransform)scroll.transform).rect.width;
        var cards = Object.FindObjectsOfType<TechView>().Select(v => (v.GetContext().X, v.RectTransformCache.anchoredPosition.x)).ToList();
        for (int x = (int)(left / 512) + 1; (x - 1) * 512 < left + width; x++) Assert.Contains((x, (x - 1) * 512f), cards);
    }

    // A levelled tech (of the last columns) is researched again and again, a level up each time: its own price rises 1.3
    // times a research, the other levelled ones' 1.1 times, rounded up to hundreds.
    [Fact]
    public void LevelledTechRaisesThePrices()
    {
        var game = Play();
        var culture = game.ResourcesContext["culture"];
        var (agriculture, war) = (game.Techs["tech_advanced_agriculture"], game.Techs["tech_art_of_war"]);
        game.Techs["tech_feudalization"].Explored = true;
        CloseDialogs();
        culture.Count = 1000;
        Click("Techs");
        Assert.Contains(" 300 <", Research(agriculture));
        Assert.Contains(" 300 <", Research(agriculture));
        Assert.Equal(3, agriculture.Level);
        Assert.Contains(" 300 <", Research(war)); // 240 * 1.1 * 1.1
        Assert.Equal(100, culture.Count);
        Assert.Contains(">500<", Research(agriculture)); // 230 * 1.3 * 1.3 * 1.1, in red
    }

    // A card of the tree bound to the tech, as scrolling to its column binds it, is clicked and the tech researched; returns the card's tooltip.
    static string Research(TechContext tech)
    {
        var card = Object.FindObjectOfType<TechView>();
        card.BindWith(tech);
        Click(card.gameObject);
        Click("ResearchButton");
        return card.Tooltip.text;
    }

    // A god is worshipped: the price paid, the blessing on.
    [Fact]
    public void GodIsWorshipped()
    {
        var game = Play();
        var authority = game.ResourcesContext["authority"];
        var horus = game.Cults["horus"];
        authority.Count = 30;
        Click("Cults");
        Click(Object.FindObjectsOfType<CultView>().First(v => v.GetContext() == horus).gameObject);
        Click("honorButton");
        Assert.Equal(20, authority.Count);
        CloseDialogs();
        Assert.True(horus.IsBlessingActive);
    }

    // The start's god (Horus) offers its action on the panel: paid in authority and run; then refused, for want of authority.
    [Fact]
    public void CultActionIsPaidAndRun()
    {
        var game = Play();
        var authority = game.ResourcesContext["authority"];
        authority.Count = 7;
        var button = Object.FindObjectOfType<CellActionsViewController>().GetComponentInChildren<Button>();
        Click(button.gameObject);
        Assert.Equal(2, authority.Count);
        Assert.True(Shown("Header") && Object.FindObjectsOfType<Text>().Any(t => t.text == "cult_action_buff_pharaoh_event_title"));
        Assert.False(button.interactable);
    }

    // The first dynasty's first tomb, on its cell: made high in the builder, begun, sped up, pushed four times, each at a
    // worker's life for four times its price (the fourth an achievement), built over the turns (logging nothing); its concept is then unlocked in the gallery.
    [Fact]
    public void TombIsCustomisedBuiltAndUnlocksItsConcept()
    {
        var game = Play();
        var cell = game.City.Cells["MS02"];
        var production = game.ResourcesContext["production"];
        cell.Explore();
        game.Population += 5; // the lives of the four pushes, and one to spare
        game.Techs["tech_stonework"].Explored = true;
        game.RunEvent("FirstDynastyPyramids");
        Frames(100);
        CloseDialogs();
        Assert.True(View(cell).AddWorker());
        Frames(10);
        Use(cell, CreateWonderTaskTemplate.TaskName, "ability_wonder_customize");
        Click("Size_high");
        Click(Object.FindObjectsOfType<Text>().Last(t => t.text == "ui_wonder_button_begin" && t.gameObject.activeInHierarchy).gameObject);
        production.Count = game.ResourcesContext["luxury"].Count = 5000;
        Use(cell, CreateWonderTaskTemplate.TaskName, "ability_build_wonder_pyramids");
        var task = cell.FindTask(WonderInProgressTaskTemplate.TaskName);
        Assert.Equal(7, task.Complexity); // 5 turns, 2 more for a high tomb
        Use(cell, CreateWonderTaskTemplate.TaskName, "ability_wonder_modify");
        Assert.Equal(2f, task.DurationModifier);
        PlayerPrefs.DeleteKey("BUILD_SPEEDUP");
        for (int i = 0; i < 4; i++, Assert.True(View(cell).AddWorker()), Frames(60)) Use(cell, CreateWonderTaskTemplate.TaskName, "ability_wonder_go_all_out");
        Assert.Equal(3, task.Complexity);
        Assert.Equal(4200, production.Count);
        Assert.Equal(1, PlayerPrefs.GetInt("BUILD_SPEEDUP"));
        // A worker that an event takes from the tomb is put back, as a player would. The tomb's completion logs nothing.
        Assert.Equal(0, Errors(() =>
        {
            for (int i = 0; i < 8 && !cell.HasTask("Tomb_Aha"); i++, Frames(200), CloseDialogs())
            {
                if (cell.WorkersCount == 0) View(cell).AddWorker();
                Object.FindObjectOfType<GameController>().Turn();
            }
        }));
        Assert.True(cell.HasTask("Tomb_Aha"));
        Assert.True(GlobalState.Instance.GetConcept("Tomb_Aha"));
    }

    // The buildings screen opens (no building is in the data) and closes.
    [Fact]
    public void BuildingsScreenOpensAndCloses()
    {
        Play();
        Click("Buildings");
        Assert.True(Shown("BuildButton"));
        Click(GameObject.Find("buildingCanvas").transform.Find("CloseButton").gameObject);
        Assert.False(Shown("buildingCanvas"));
    }
}
