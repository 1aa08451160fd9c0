using System;
using System.Diagnostics;
using System.IO;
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
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        };
        using var process = Process.Start(start);
        process.StandardInput.Write("screen\nclick Notification/ButtonsGroup/Button1\nscreen\nquit\n");
        process.StandardInput.Close();
        var errors = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(60000));

        Assert.Equal("", errors.Result);
        Assert.Equal(0, process.ExitCode);
        var screens = output.Split("> screen");
        Assert.Contains("Notification/ButtonsGroup/Button1 [button] \"Close\"", screens[1]);
        Assert.DoesNotContain("MainMenuContent", screens[1]);
        Assert.Contains("MainMenu/Content/MainMenuContent/NewGame [button]", screens[2]);
    }
}
