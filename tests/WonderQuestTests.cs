using System.Linq;
using Newtonsoft.Json;
using Xunit;

public class WonderQuestTests
{
    // The quest saves its wonder by id: after a load it is the wonder of the loaded game, not a copy.
    [Fact]
    public void QuestKeepsItsWonderAcrossASave()
    {
        var model = new GameModel { City = new Map(), Egypt = new Map() };
        GameModelProvider.IstantiateWith(JsonConvert.SerializeObject(model, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All }));
        model = GameModelProvider.GetGameModel();
        var wonder = new Wonder { Id = "Tomb_Aha" };
        model.UserWonders.Add(wonder);
        model.AllEvents.map["FirstDynastyPyramids"] = new Events.FirstDynastyPyramids { CurrentWonder = wonder };

        GameModelProvider.IstantiateWith(GameModelProvider.SerializeGameModel());
        var loaded = GameModelProvider.GetGameModel();

        Assert.Same(loaded.UserWonders.Single(), ((Events.WonderQuest)loaded.AllEvents.map["FirstDynastyPyramids"]).CurrentWonder);
    }
}
