using System.Linq;
using Xunit;

public class GameDataTests
{
    // A new game made from the shipped data starts, through the init event, on one of the code's
    // start cells with explore tasks on its neighbours, with the default start bonus paid, the three
    // Libyan tribes on the city map and Upper Egypt on the Egypt map.
    [Fact]
    public void NewGameStartsOnAStartCellWithItsBonusAndSocieties()
    {
        var game = TestGame.Start();
        Assert.Contains(Global.StartCell, new[] { "MH02", "MH04", "MH12", "MH14", "MH16" });
        Assert.True(game.City.Cells[Global.StartCell].IsExplored);
        Assert.All(game.CellConnections[Global.StartCell].ConnectedCellIds,
            id => Assert.True(game.City.Cells[id].HasTask(ExploreTaskTemplate.TaskName)));
        Assert.True(game.Bonuses["start_resettlement_organized"].Selected);
        Assert.Equal(GlobalConfig.Instance.Population + 1, game.Population);
        Assert.Equal(10 + 15, game.ResourcesContext["food"].Count);
        Assert.Equal(3, game.Societies.Values.Count(s => s.IsOnCityMap && !s.PlayerSociety));
        Assert.Contains(game.Societies.Values, s => s.CultId == "upper_egypt");
    }
}
