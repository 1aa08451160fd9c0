using Xunit;

// The frame loop and the scenes are one engine per process: the tests that use it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    // The start, in a process of its own as a person runs it: its first scene wakes MainController and
    // the main menu, which greets an unpaid player with the demo notice; closing the notice shows the
    // menu, and quit ends the program. Nothing is logged as an error on the way.
    [Fact]
    public void MainSceneOpensTheMainMenu()
    {
        var output = TestGame.Run("screen\nclick Notification/ButtonsGroup/Button1\nscreen\n");

        Assert.DoesNotContain("Error: ", output);
        Assert.DoesNotContain("Exception", output);
        var screens = output.Split("> screen");
        Assert.Contains("Notification/ButtonsGroup/Button1 [button] \"Close\"", screens[1]);
        Assert.DoesNotContain("MainMenuContent", screens[1]);
        Assert.Contains("MainMenu/Content/MainMenuContent/NewGame [button]", screens[2]);
    }
}
