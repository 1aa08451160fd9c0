using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The jobs of the main menu, each run from the start in a process of its own with a fresh data folder.
public class MenuTests
{
    const string Close = "click Notification/ButtonsGroup/Button1\n";

    static string Run(string commands, string data = null, string heapLimit = null)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        };
        start.Environment["GAME_DATA_PATH"] = data ?? Directory.CreateTempSubdirectory().FullName;
        if (heapLimit != null) start.Environment["DOTNET_GCHeapHardLimit"] = heapLimit;
        using var process = Process.Start(start);
        process.StandardInput.Write(commands + "quit\n");
        process.StandardInput.Close();
        var errors = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(120000));
        return output + errors.Result;
    }

    // Game parameters, then bonuses (back returns to the parameters; an empty ruler's name keeps the dialog), the tutorial question,
    // then turn 1 with the chosen bonuses applied: one more worker, and the first quest names them.
    [Fact]
    public void NewGameStartsWithTheChosenBonuses()
    {
        var screens = Run(Close + "click NewGame\nclick PlayButton\nclick BackButton\nclick PlayButton\nclick firstColumn/BonusView(Clone)[2]\n" +
            "click secondColumn/BonusView(Clone)[2]\nset UsernameField\nclick PlayButton\nscreen\nset UsernameField Narmer\n" +
            "click PlayButton\nclick Continue\nclick Yes\nscreen\nwait 300\nclick Begin\nwait 600\nscreen\n").Split("> screen");
        Assert.Contains("bonusCanvas/UsernameField [input \"\"]", screens[1]);
        // The loading screen with a history hint; "begin" waits for the map.
        Assert.Contains("LoaderCanvas(Clone)/HintMessage \"", screens[2]);
        Assert.Contains("LoaderCanvas(Clone)/HorizontalCalsatroLayout/Begin [button, locked]", screens[2]);
        Assert.DoesNotContain("LoaderCanvas", screens[3]);
        Assert.Contains("NextTurn/TurnText \"Turn 1\"", screens[3]);
        Assert.Contains("Stats/PopulationLabel \"3/10\"", screens[3]);
        Assert.Contains("quest_new_society_settlement_surviving, quest_new_society_start_hell", screens[3]);
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        Assert.DoesNotContain("> quit", Run(Close + "click Exit\nscreen\n"));
    }

    // Values set in the settings are read back by a new run.
    [Fact]
    public void SettingsAreKeptForTheNextRun()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        Run(Close + "click Settings\nset MusicSlider 0.3\nset AutosaveSlider 3\nset CameraMouseSensitiveSlider 5\nset TutorialEnabled false\n", data);
        var screen = Run(Close + "click Settings\nclick Login\nscreen\n", data);
        Assert.Contains("Social platform auth: False", screen);
        Assert.Contains("Settings/MusicLabel \"ui_settings_music(30)\"", screen);
        Assert.Contains("Settings/AutosaveSlider [slider 3]", screen);
        Assert.Contains("Settings/CameraMouseSensitiveLabel \"ui_settings_camera_mouse_sensitive(1.5)\"", screen);
        Assert.Contains("Settings/TutorialEnabled [toggle off]", screen);
    }

    // The store stand-in answers unpaid: the unlock window stays and the menu still offers the full version.
    [Fact]
    public void BuyingUnpaidUnlocksNothing()
    {
        var output = Run(Close + "click Extras\nclick Buy\nscreen\n");
        Assert.Contains("Purchase of full_version failed: not paid", output);
        Assert.Contains("UnlockFullVersion/Buy [button]", output);
        Assert.Contains("MainMenuContent/Extras [button] \"Full version\"", output);
    }

    // With less memory than RequiredRam, closing the demo greeting shows the "not supported" notice.
    [Fact]
    public void LowMemoryIsNoticed()
    {
        var screens = Run("screen\n" + Close + "screen\n", heapLimit: "0x30000000").Split("> screen");
        Assert.Contains("Notification/Message \"This is the demo.", screens[1]);
        Assert.DoesNotContain("MainMenuContent", screens[2]);
        Assert.DoesNotContain("This is the demo.", screens[2]);
    }

    // The concepts are listed; a locked one, selected, cannot be opened.
    [Fact]
    public void GalleryKeepsLockedConceptsLocked()
    {
        var screen = Run(Close + "click Gallery\nclick GalleryConceptView(Clone)[0]\nscreen\n");
        Assert.Contains("Gallery/Content/GalleryConceptView(Clone)[8] [clickable]", screen);
        Assert.Contains("Gallery/OpenButton [button, locked]", screen);
    }

    // An achievement not in PlayerPrefs is shown locked.
    [Fact]
    public void AchievementsShowTheirState()
    {
        Assert.Contains("ui_achievements_locked</color> / <color=#60b0f4ff>trial_1_1_name", Run(Close + "click Achievements\npoint TRIAL_1_1\nscreen\n"));
    }

    // No DLC folder here: the store page opens instead.
    [Fact]
    public void DlcWithoutItsFolderOpensTheStorePage()
    {
        Assert.Contains("OpenURL: https://store.steampowered.com/app/646500/", Run(Close + "click Soundtrack\n"));
    }

    [Fact]
    public void SocialLinksOpenTheirAddresses()
    {
        var output = Run(Close + "click Twitter\nclick Troubleshooting\n");
        Assert.Contains("OpenURL: http://127.0.0.1/twitter", output);
        Assert.Contains("OpenURL: http://127.0.0.1/troubleshooting", output);
    }
}
